using DevExpress.XtraEditors;
using System.ComponentModel;
using System.Windows.Forms;




namespace CAClient
{
    partial class CertificateRevocationForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CertificateRevocationForm));
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.SerialNumberTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.labelControl6 = new DevExpress.XtraEditors.LabelControl();
            this.RevocationReasonCommentMemoEdit = new DevExpress.XtraEditors.MemoEdit();
            this.OKSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.CancelSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.RevocationReasonsComboBoxEdit = new DevExpress.XtraEditors.LookUpEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.PausedDaysTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.labelControl9 = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.SerialNumberTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RevocationReasonCommentMemoEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RevocationReasonsComboBoxEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PausedDaysTextEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Options.UseTextOptions = true;
            this.labelControl1.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControl1.Location = new System.Drawing.Point(21, 12);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(442, 26);
            this.labelControl1.TabIndex = 0;
            this.labelControl1.Text = "Для того, чтобы отозвать/приостановить сертификат, введите данные сертификата\r\nи" +
    " нажмите кнопку \"Отозвать сертификат\"";
            // 
            // labelControl4
            // 
            this.labelControl4.Location = new System.Drawing.Point(20, 55);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(88, 13);
            this.labelControl4.TabIndex = 3;
            this.labelControl4.Text = "Серийный номер:";
            // 
            // labelControl5
            // 
            this.labelControl5.Location = new System.Drawing.Point(20, 83);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(162, 13);
            this.labelControl5.TabIndex = 4;
            this.labelControl5.Text = "Причина отзыва/приостановки:";
            // 
            // SerialNumberTextEdit
            // 
            this.SerialNumberTextEdit.Enabled = false;
            this.SerialNumberTextEdit.Location = new System.Drawing.Point(184, 52);
            this.SerialNumberTextEdit.Name = "SerialNumberTextEdit";
            this.SerialNumberTextEdit.Properties.MaxLength = 100;
            this.SerialNumberTextEdit.Size = new System.Drawing.Size(277, 20);
            this.SerialNumberTextEdit.TabIndex = 1;
            // 
            // labelControl6
            // 
            this.labelControl6.Location = new System.Drawing.Point(21, 157);
            this.labelControl6.Name = "labelControl6";
            this.labelControl6.Size = new System.Drawing.Size(71, 13);
            this.labelControl6.TabIndex = 8;
            this.labelControl6.Text = "Комментарий:";
            // 
            // RevocationReasonCommentMemoEdit
            // 
            this.RevocationReasonCommentMemoEdit.Location = new System.Drawing.Point(20, 176);
            this.RevocationReasonCommentMemoEdit.Name = "RevocationReasonCommentMemoEdit";
            this.RevocationReasonCommentMemoEdit.Size = new System.Drawing.Size(443, 129);
            this.RevocationReasonCommentMemoEdit.TabIndex = 3;
            // 
            // OKSimpleButton
            // 
            this.OKSimpleButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("OKSimpleButton.ImageOptions.Image")));
            this.OKSimpleButton.Location = new System.Drawing.Point(184, 321);
            this.OKSimpleButton.Name = "OKSimpleButton";
            this.OKSimpleButton.Size = new System.Drawing.Size(164, 34);
            this.OKSimpleButton.TabIndex = 4;
            this.OKSimpleButton.Text = "Отозвать";
            this.OKSimpleButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // CancelSimpleButton
            // 
            this.CancelSimpleButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelSimpleButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("CancelSimpleButton.ImageOptions.Image")));
            this.CancelSimpleButton.Location = new System.Drawing.Point(355, 321);
            this.CancelSimpleButton.Name = "CancelSimpleButton";
            this.CancelSimpleButton.Size = new System.Drawing.Size(117, 34);
            this.CancelSimpleButton.TabIndex = 5;
            this.CancelSimpleButton.Text = "Отмена";
            // 
            // RevocationReasonsComboBoxEdit
            // 
            this.RevocationReasonsComboBoxEdit.Location = new System.Drawing.Point(184, 80);
            this.RevocationReasonsComboBoxEdit.Name = "RevocationReasonsComboBoxEdit";
            this.RevocationReasonsComboBoxEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.RevocationReasonsComboBoxEdit.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Причина")});
            this.RevocationReasonsComboBoxEdit.Properties.DisplayMember = "Name";
            this.RevocationReasonsComboBoxEdit.Properties.DropDownRows = 4;
            this.RevocationReasonsComboBoxEdit.Properties.KeyMember = "Id";
            this.RevocationReasonsComboBoxEdit.Properties.NullText = "";
            this.RevocationReasonsComboBoxEdit.Properties.ShowFooter = false;
            this.RevocationReasonsComboBoxEdit.Properties.ShowHeader = false;
            this.RevocationReasonsComboBoxEdit.Properties.ShowLines = false;
            this.RevocationReasonsComboBoxEdit.Properties.ValueMember = "Id";
            this.RevocationReasonsComboBoxEdit.Properties.EditValueChanged += new System.EventHandler(this.RevocationReasonsComboBoxEdit_Properties_EditValueChanged);
            this.RevocationReasonsComboBoxEdit.Size = new System.Drawing.Size(277, 20);
            this.RevocationReasonsComboBoxEdit.TabIndex = 2;
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(20, 113);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(91, 13);
            this.labelControl2.TabIndex = 15;
            this.labelControl2.Text = "Приостановка на:";
            // 
            // PausedDaysTextEdit
            // 
            this.PausedDaysTextEdit.Location = new System.Drawing.Point(184, 110);
            this.PausedDaysTextEdit.Name = "PausedDaysTextEdit";
            this.PausedDaysTextEdit.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegularMaskManager));
            this.PausedDaysTextEdit.Properties.MaskSettings.Set("mask", "\\d{1,3}");
            this.PausedDaysTextEdit.Properties.MaskSettings.Set("placeholder", '\0');
            this.PausedDaysTextEdit.Properties.MaxLength = 3;
            this.PausedDaysTextEdit.Size = new System.Drawing.Size(70, 20);
            this.PausedDaysTextEdit.TabIndex = 16;
            // 
            // labelControl9
            // 
            this.labelControl9.Location = new System.Drawing.Point(260, 113);
            this.labelControl9.Name = "labelControl9";
            this.labelControl9.Size = new System.Drawing.Size(25, 13);
            this.labelControl9.TabIndex = 17;
            this.labelControl9.Text = "дней";
            // 
            // CertificateRevocationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(475, 365);
            this.Controls.Add(this.labelControl9);
            this.Controls.Add(this.PausedDaysTextEdit);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.RevocationReasonsComboBoxEdit);
            this.Controls.Add(this.CancelSimpleButton);
            this.Controls.Add(this.OKSimpleButton);
            this.Controls.Add(this.RevocationReasonCommentMemoEdit);
            this.Controls.Add(this.labelControl6);
            this.Controls.Add(this.SerialNumberTextEdit);
            this.Controls.Add(this.labelControl5);
            this.Controls.Add(this.labelControl4);
            this.Controls.Add(this.labelControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "CertificateRevocationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Отозвать/приостановить сертификат";
            ((System.ComponentModel.ISupportInitialize)(this.SerialNumberTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RevocationReasonCommentMemoEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RevocationReasonsComboBoxEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PausedDaysTextEdit.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private LabelControl labelControl1;
        private LabelControl labelControl4;
        private LabelControl labelControl5;
        private TextEdit SerialNumberTextEdit;
        private LabelControl labelControl6;
        private MemoEdit RevocationReasonCommentMemoEdit;
        private SimpleButton OKSimpleButton;
        private SimpleButton CancelSimpleButton;
        private LookUpEdit RevocationReasonsComboBoxEdit;
        private LabelControl labelControl2;
        private TextEdit PausedDaysTextEdit;
        private LabelControl labelControl9;
    }
}
