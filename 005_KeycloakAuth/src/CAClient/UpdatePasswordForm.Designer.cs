namespace CAClient
{
    partial class UpdatePasswordForm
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
            this.NewPasswordLabelControl = new DevExpress.XtraEditors.LabelControl();
            this.NewPasswordTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.ConfirmPasswordLabelControl = new DevExpress.XtraEditors.LabelControl();
            this.ConfirmPasswordTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.OKSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.CancelSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // NewPasswordLabelControl
            // 
            this.NewPasswordLabelControl.Location = new System.Drawing.Point(12, 15);
            this.NewPasswordLabelControl.Name = "NewPasswordLabelControl";
            this.NewPasswordLabelControl.TabIndex = 0;
            this.NewPasswordLabelControl.Text = "Новый пароль:";
            // 
            // NewPasswordTextEdit
            // 
            this.NewPasswordTextEdit.Location = new System.Drawing.Point(150, 12);
            this.NewPasswordTextEdit.Name = "NewPasswordTextEdit";
            this.NewPasswordTextEdit.Properties.MaxLength = 50;
            this.NewPasswordTextEdit.Properties.PasswordChar = '*';
            this.NewPasswordTextEdit.Size = new System.Drawing.Size(200, 20);
            this.NewPasswordTextEdit.TabIndex = 1;
            // 
            // ConfirmPasswordLabelControl
            // 
            this.ConfirmPasswordLabelControl.Location = new System.Drawing.Point(12, 45);
            this.ConfirmPasswordLabelControl.Name = "ConfirmPasswordLabelControl";
            this.ConfirmPasswordLabelControl.TabIndex = 2;
            this.ConfirmPasswordLabelControl.Text = "Повторите пароль:";
            // 
            // ConfirmPasswordTextEdit
            // 
            this.ConfirmPasswordTextEdit.Location = new System.Drawing.Point(150, 42);
            this.ConfirmPasswordTextEdit.Name = "ConfirmPasswordTextEdit";
            this.ConfirmPasswordTextEdit.Properties.MaxLength = 50;
            this.ConfirmPasswordTextEdit.Properties.PasswordChar = '*';
            this.ConfirmPasswordTextEdit.Size = new System.Drawing.Size(200, 20);
            this.ConfirmPasswordTextEdit.TabIndex = 3;
            // 
            // OKSimpleButton
            // 
            this.OKSimpleButton.Location = new System.Drawing.Point(170, 80);
            this.OKSimpleButton.Name = "OKSimpleButton";
            this.OKSimpleButton.Size = new System.Drawing.Size(85, 25);
            this.OKSimpleButton.TabIndex = 4;
            this.OKSimpleButton.Text = "Сменить";
            this.OKSimpleButton.Click += new System.EventHandler(this.OKSimpleButton_Click);
            // 
            // CancelSimpleButton
            // 
            this.CancelSimpleButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelSimpleButton.Location = new System.Drawing.Point(265, 80);
            this.CancelSimpleButton.Name = "CancelSimpleButton";
            this.CancelSimpleButton.Size = new System.Drawing.Size(85, 25);
            this.CancelSimpleButton.TabIndex = 5;
            this.CancelSimpleButton.Text = "Отмена";
            // 
            // UpdatePasswordForm
            // 
            this.AcceptButton = this.OKSimpleButton;
            this.CancelButton = this.CancelSimpleButton;
            this.ClientSize = new System.Drawing.Size(364, 117);
            this.Controls.Add(this.NewPasswordLabelControl);
            this.Controls.Add(this.NewPasswordTextEdit);
            this.Controls.Add(this.ConfirmPasswordLabelControl);
            this.Controls.Add(this.ConfirmPasswordTextEdit);
            this.Controls.Add(this.OKSimpleButton);
            this.Controls.Add(this.CancelSimpleButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdatePasswordForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Смена пароля";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraEditors.LabelControl NewPasswordLabelControl;
        private DevExpress.XtraEditors.TextEdit NewPasswordTextEdit;
        private DevExpress.XtraEditors.LabelControl ConfirmPasswordLabelControl;
        private DevExpress.XtraEditors.TextEdit ConfirmPasswordTextEdit;
        private DevExpress.XtraEditors.SimpleButton OKSimpleButton;
        private DevExpress.XtraEditors.SimpleButton CancelSimpleButton;
    }
}
