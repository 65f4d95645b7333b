namespace KeycloakAuth
{
    partial class LogForm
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
            this.LogMemoEdit = new DevExpress.XtraEditors.MemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.LogMemoEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // LogMemoEdit
            // 
            this.LogMemoEdit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LogMemoEdit.Location = new System.Drawing.Point(0, 0);
            this.LogMemoEdit.Name = "LogMemoEdit";
            this.LogMemoEdit.Size = new System.Drawing.Size(617, 727);
            this.LogMemoEdit.TabIndex = 0;
            // 
            // LogForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(617, 727);
            this.Controls.Add(this.LogMemoEdit);
            this.KeyPreview = true;
            this.Name = "LogForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Просмотр лога";
            ((System.ComponentModel.ISupportInitialize)(this.LogMemoEdit.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.MemoEdit LogMemoEdit;
    }
}
