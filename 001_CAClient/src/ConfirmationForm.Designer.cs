namespace CAClient
{
    partial class ConfirmationForm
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
            this.InfoLabelControl = new DevExpress.XtraEditors.LabelControl();
            this.CodeTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.OKSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.CancelSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // InfoLabelControl
            // 
            this.InfoLabelControl.Location = new System.Drawing.Point(12, 12);
            this.InfoLabelControl.Name = "InfoLabelControl";
            this.InfoLabelControl.TabIndex = 0;
            // 
            // CodeTextEdit
            // 
            this.CodeTextEdit.Location = new System.Drawing.Point(12, 40);
            this.CodeTextEdit.Name = "CodeTextEdit";
            this.CodeTextEdit.Properties.MaxLength = 20;
            this.CodeTextEdit.Size = new System.Drawing.Size(360, 20);
            this.CodeTextEdit.TabIndex = 1;
            // 
            // OKSimpleButton
            // 
            this.OKSimpleButton.Location = new System.Drawing.Point(192, 75);
            this.OKSimpleButton.Name = "OKSimpleButton";
            this.OKSimpleButton.Size = new System.Drawing.Size(85, 25);
            this.OKSimpleButton.TabIndex = 2;
            this.OKSimpleButton.Text = "Подтвердить";
            this.OKSimpleButton.Click += new System.EventHandler(this.OKSimpleButton_Click);
            // 
            // CancelSimpleButton
            // 
            this.CancelSimpleButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelSimpleButton.Location = new System.Drawing.Point(287, 75);
            this.CancelSimpleButton.Name = "CancelSimpleButton";
            this.CancelSimpleButton.Size = new System.Drawing.Size(85, 25);
            this.CancelSimpleButton.TabIndex = 3;
            this.CancelSimpleButton.Text = "Отмена";
            // 
            // ConfirmationForm
            // 
            this.AcceptButton = this.OKSimpleButton;
            this.CancelButton = this.CancelSimpleButton;
            this.ClientSize = new System.Drawing.Size(384, 112);
            this.Controls.Add(this.InfoLabelControl);
            this.Controls.Add(this.CodeTextEdit);
            this.Controls.Add(this.OKSimpleButton);
            this.Controls.Add(this.CancelSimpleButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfirmationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Подтверждение адреса электронной почты";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraEditors.LabelControl InfoLabelControl;
        private DevExpress.XtraEditors.TextEdit CodeTextEdit;
        private DevExpress.XtraEditors.SimpleButton OKSimpleButton;
        private DevExpress.XtraEditors.SimpleButton CancelSimpleButton;
    }
}
