namespace CAClient
{
    partial class MainForm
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
            this.ClientLabelControl = new DevExpress.XtraEditors.LabelControl();
            this.CardReaderLabelControl = new DevExpress.XtraEditors.LabelControl();
            this.CardReadersComboBoxEdit = new DevExpress.XtraEditors.ComboBoxEdit();
            this.CertificatesGridView = new System.Windows.Forms.DataGridView();
            this.RequestIdColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SerialNumberColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CommonNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StatusColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NotBeforeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NotAfterColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.WrittenColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RefreshSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.RequestCertificateSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.WriteToTokenSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.RevokeSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.ResumeSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.CheckValiditySimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.ChangeTokenNameSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.StatusStrip = new System.Windows.Forms.StatusStrip();
            this.UserStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.SessionEndTimeStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            ((System.ComponentModel.ISupportInitialize)(this.CardReadersComboBoxEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CertificatesGridView)).BeginInit();
            this.StatusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // ClientLabelControl
            // 
            this.ClientLabelControl.Location = new System.Drawing.Point(12, 12);
            this.ClientLabelControl.Name = "ClientLabelControl";
            this.ClientLabelControl.TabIndex = 0;
            // 
            // CardReaderLabelControl
            // 
            this.CardReaderLabelControl.Location = new System.Drawing.Point(12, 41);
            this.CardReaderLabelControl.Name = "CardReaderLabelControl";
            this.CardReaderLabelControl.TabIndex = 1;
            this.CardReaderLabelControl.Text = "Смарт-карта:";
            // 
            // CardReadersComboBoxEdit
            // 
            this.CardReadersComboBoxEdit.Location = new System.Drawing.Point(110, 38);
            this.CardReadersComboBoxEdit.Name = "CardReadersComboBoxEdit";
            this.CardReadersComboBoxEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.CardReadersComboBoxEdit.Size = new System.Drawing.Size(300, 20);
            this.CardReadersComboBoxEdit.TabIndex = 2;
            // 
            // CertificatesGridView
            // 
            this.CertificatesGridView.AllowUserToAddRows = false;
            this.CertificatesGridView.AllowUserToDeleteRows = false;
            this.CertificatesGridView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.CertificatesGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.RequestIdColumn, this.SerialNumberColumn, this.CommonNameColumn, this.StatusColumn, this.NotBeforeColumn, this.NotAfterColumn, this.WrittenColumn});
            this.CertificatesGridView.Location = new System.Drawing.Point(12, 70);
            this.CertificatesGridView.MultiSelect = false;
            this.CertificatesGridView.Name = "CertificatesGridView";
            this.CertificatesGridView.ReadOnly = true;
            this.CertificatesGridView.RowHeadersVisible = false;
            this.CertificatesGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.CertificatesGridView.Size = new System.Drawing.Size(876, 300);
            this.CertificatesGridView.TabIndex = 3;
            this.RequestIdColumn.HeaderText = "Запрос";
            this.RequestIdColumn.Width = 60;
            this.SerialNumberColumn.HeaderText = "Серийный номер";
            this.SerialNumberColumn.Width = 130;
            this.CommonNameColumn.HeaderText = "Владелец";
            this.CommonNameColumn.Width = 200;
            this.StatusColumn.HeaderText = "Статус";
            this.StatusColumn.Width = 150;
            this.NotBeforeColumn.HeaderText = "С";
            this.NotBeforeColumn.Width = 75;
            this.NotAfterColumn.HeaderText = "По";
            this.NotAfterColumn.Width = 75;
            this.WrittenColumn.HeaderText = "На токене";
            this.WrittenColumn.Width = 65;
            // 
            // Buttons
            // 
            this.RefreshSimpleButton.Location = new System.Drawing.Point(420, 36);
            this.RefreshSimpleButton.Name = "RefreshSimpleButton";
            this.RefreshSimpleButton.Size = new System.Drawing.Size(90, 25);
            this.RefreshSimpleButton.TabIndex = 4;
            this.RefreshSimpleButton.Text = "Обновить";
            this.RefreshSimpleButton.Click += new System.EventHandler(this.RefreshSimpleButton_Click);
            this.RequestCertificateSimpleButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.RequestCertificateSimpleButton.Location = new System.Drawing.Point(12, 380);
            this.RequestCertificateSimpleButton.Name = "RequestCertificateSimpleButton";
            this.RequestCertificateSimpleButton.Size = new System.Drawing.Size(100, 25);
            this.RequestCertificateSimpleButton.TabIndex = 5;
            this.RequestCertificateSimpleButton.Text = "Запросить";
            this.RequestCertificateSimpleButton.Click += new System.EventHandler(this.RequestCertificateSimpleButton_Click);
            this.WriteToTokenSimpleButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.WriteToTokenSimpleButton.Location = new System.Drawing.Point(118, 380);
            this.WriteToTokenSimpleButton.Name = "WriteToTokenSimpleButton";
            this.WriteToTokenSimpleButton.Size = new System.Drawing.Size(140, 25);
            this.WriteToTokenSimpleButton.TabIndex = 6;
            this.WriteToTokenSimpleButton.Text = "Записать на токен";
            this.WriteToTokenSimpleButton.Click += new System.EventHandler(this.WriteToTokenSimpleButton_Click);
            this.RevokeSimpleButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.RevokeSimpleButton.Location = new System.Drawing.Point(264, 380);
            this.RevokeSimpleButton.Name = "RevokeSimpleButton";
            this.RevokeSimpleButton.Size = new System.Drawing.Size(190, 25);
            this.RevokeSimpleButton.TabIndex = 7;
            this.RevokeSimpleButton.Text = "Отозвать/приостановить";
            this.RevokeSimpleButton.Click += new System.EventHandler(this.RevokeSimpleButton_Click);
            this.ResumeSimpleButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.ResumeSimpleButton.Location = new System.Drawing.Point(460, 380);
            this.ResumeSimpleButton.Name = "ResumeSimpleButton";
            this.ResumeSimpleButton.Size = new System.Drawing.Size(110, 25);
            this.ResumeSimpleButton.TabIndex = 8;
            this.ResumeSimpleButton.Text = "Возобновить";
            this.ResumeSimpleButton.Click += new System.EventHandler(this.ResumeSimpleButton_Click);
            this.CheckValiditySimpleButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.CheckValiditySimpleButton.Location = new System.Drawing.Point(576, 380);
            this.CheckValiditySimpleButton.Name = "CheckValiditySimpleButton";
            this.CheckValiditySimpleButton.Size = new System.Drawing.Size(100, 25);
            this.CheckValiditySimpleButton.TabIndex = 9;
            this.CheckValiditySimpleButton.Text = "Проверить";
            this.CheckValiditySimpleButton.Click += new System.EventHandler(this.CheckValiditySimpleButton_Click);
            this.ChangeTokenNameSimpleButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.ChangeTokenNameSimpleButton.Location = new System.Drawing.Point(682, 380);
            this.ChangeTokenNameSimpleButton.Name = "ChangeTokenNameSimpleButton";
            this.ChangeTokenNameSimpleButton.Size = new System.Drawing.Size(206, 25);
            this.ChangeTokenNameSimpleButton.TabIndex = 10;
            this.ChangeTokenNameSimpleButton.Text = "Переименовать токен";
            this.ChangeTokenNameSimpleButton.Click += new System.EventHandler(this.ChangeTokenNameSimpleButton_Click);
            // 
            // StatusStrip
            // 
            this.StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.UserStatusLabel, this.SessionEndTimeStatusLabel });
            this.StatusStrip.Name = "StatusStrip";
            this.UserStatusLabel.Name = "UserStatusLabel";
            this.SessionEndTimeStatusLabel.Name = "SessionEndTimeStatusLabel";
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(900, 440);
            this.Controls.Add(this.ClientLabelControl);
            this.Controls.Add(this.CardReaderLabelControl);
            this.Controls.Add(this.CardReadersComboBoxEdit);
            this.Controls.Add(this.CertificatesGridView);
            this.Controls.Add(this.RefreshSimpleButton);
            this.Controls.Add(this.RequestCertificateSimpleButton);
            this.Controls.Add(this.WriteToTokenSimpleButton);
            this.Controls.Add(this.RevokeSimpleButton);
            this.Controls.Add(this.ResumeSimpleButton);
            this.Controls.Add(this.CheckValiditySimpleButton);
            this.Controls.Add(this.ChangeTokenNameSimpleButton);
            this.Controls.Add(this.StatusStrip);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.CardReadersComboBoxEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CertificatesGridView)).EndInit();
            this.StatusStrip.ResumeLayout(false);
            this.StatusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraEditors.LabelControl ClientLabelControl;
        private DevExpress.XtraEditors.LabelControl CardReaderLabelControl;
        private DevExpress.XtraEditors.ComboBoxEdit CardReadersComboBoxEdit;
        private System.Windows.Forms.DataGridView CertificatesGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn RequestIdColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SerialNumberColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn CommonNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn StatusColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn NotBeforeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn NotAfterColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn WrittenColumn;
        private DevExpress.XtraEditors.SimpleButton RefreshSimpleButton;
        private DevExpress.XtraEditors.SimpleButton RequestCertificateSimpleButton;
        private DevExpress.XtraEditors.SimpleButton WriteToTokenSimpleButton;
        private DevExpress.XtraEditors.SimpleButton RevokeSimpleButton;
        private DevExpress.XtraEditors.SimpleButton ResumeSimpleButton;
        private DevExpress.XtraEditors.SimpleButton CheckValiditySimpleButton;
        private DevExpress.XtraEditors.SimpleButton ChangeTokenNameSimpleButton;
        private System.Windows.Forms.StatusStrip StatusStrip;
        private System.Windows.Forms.ToolStripStatusLabel UserStatusLabel;
        private System.Windows.Forms.ToolStripStatusLabel SessionEndTimeStatusLabel;
    }
}
