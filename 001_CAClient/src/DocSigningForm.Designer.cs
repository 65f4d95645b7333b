namespace CAClient
{
    partial class DocSigningForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.DocNameLabelControl = new DevExpress.XtraEditors.LabelControl();
            this.OKSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.CancelSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // DocNameLabelControl
            // 
            this.DocNameLabelControl.Location = new System.Drawing.Point(12, 12);
            this.DocNameLabelControl.Name = "DocNameLabelControl";
            this.DocNameLabelControl.TabIndex = 0;
            // 
            // OKSimpleButton
            // 
            this.OKSimpleButton.Location = new System.Drawing.Point(192, 45);
            this.OKSimpleButton.Name = "OKSimpleButton";
            this.OKSimpleButton.Size = new System.Drawing.Size(85, 25);
            this.OKSimpleButton.TabIndex = 1;
            this.OKSimpleButton.Text = "Подписать";
            this.OKSimpleButton.Click += new System.EventHandler(this.OKSimpleButton_Click);
            // 
            // CancelSimpleButton
            // 
            this.CancelSimpleButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelSimpleButton.Location = new System.Drawing.Point(287, 45);
            this.CancelSimpleButton.Name = "CancelSimpleButton";
            this.CancelSimpleButton.Size = new System.Drawing.Size(85, 25);
            this.CancelSimpleButton.TabIndex = 2;
            this.CancelSimpleButton.Text = "Отмена";
            // 
            // DocSigningForm
            // 
            this.AcceptButton = this.OKSimpleButton;
            this.CancelButton = this.CancelSimpleButton;
            this.ClientSize = new System.Drawing.Size(384, 82);
            this.Controls.Add(this.DocNameLabelControl);
            this.Controls.Add(this.OKSimpleButton);
            this.Controls.Add(this.CancelSimpleButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DocSigningForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Подписание документа";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraEditors.LabelControl DocNameLabelControl;
        private DevExpress.XtraEditors.SimpleButton OKSimpleButton;
        private DevExpress.XtraEditors.SimpleButton CancelSimpleButton;
    }
}
