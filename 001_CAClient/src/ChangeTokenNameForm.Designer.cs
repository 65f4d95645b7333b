using DevExpress.XtraEditors;
using System.ComponentModel;
using System.Windows.Forms;




namespace CAClient
{
    partial class ChangeTokenNameForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.TokenNameTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.CancelSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.OKSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.TokenNameTextEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(12, 15);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(91, 13);
            this.labelControl1.TabIndex = 0;
            this.labelControl1.Text = "Название токена:";
            // 
            // TokenNameTextEdit
            // 
            this.TokenNameTextEdit.Location = new System.Drawing.Point(12, 34);
            this.TokenNameTextEdit.Name = "TokenNameTextEdit";
            this.TokenNameTextEdit.Properties.MaxLength = 30;
            this.TokenNameTextEdit.Size = new System.Drawing.Size(339, 20);
            this.TokenNameTextEdit.TabIndex = 1;
            this.TokenNameTextEdit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TokenNameTextEdit_KeyDown);
            // 
            // CancelSimpleButton
            // 
            this.CancelSimpleButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelSimpleButton.Location = new System.Drawing.Point(177, 70);
            this.CancelSimpleButton.Name = "CancelSimpleButton";
            this.CancelSimpleButton.Size = new System.Drawing.Size(126, 34);
            this.CancelSimpleButton.TabIndex = 9;
            this.CancelSimpleButton.Text = "Отмена";
            // 
            // OKSimpleButton
            // 
            this.OKSimpleButton.Location = new System.Drawing.Point(40, 70);
            this.OKSimpleButton.Name = "OKSimpleButton";
            this.OKSimpleButton.Size = new System.Drawing.Size(119, 34);
            this.OKSimpleButton.TabIndex = 8;
            this.OKSimpleButton.Text = "OK";
            this.OKSimpleButton.Click += new System.EventHandler(this.OKSimpleButton_Click);
            // 
            // ChangeTokenNameForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(363, 116);
            this.Controls.Add(this.CancelSimpleButton);
            this.Controls.Add(this.OKSimpleButton);
            this.Controls.Add(this.TokenNameTextEdit);
            this.Controls.Add(this.labelControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChangeTokenNameForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Смена названия токена";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ChangeTokenNameForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.TokenNameTextEdit.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private LabelControl labelControl1;
        private TextEdit TokenNameTextEdit;
        private SimpleButton CancelSimpleButton;
        private SimpleButton OKSimpleButton;
    }
}
