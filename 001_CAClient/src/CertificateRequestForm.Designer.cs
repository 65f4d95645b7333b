namespace CAClient
{
    partial class CertificateRequestForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CertificateRequestForm));
            this.SubjectDataGroupControl = new DevExpress.XtraEditors.GroupControl();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.PostNameTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.PowerAttorneyDateEndEdit = new DevExpress.XtraEditors.DateEdit();
            this.labelControl15 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl14 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl13 = new DevExpress.XtraEditors.LabelControl();
            this.SubjectSubTypeDocOtherTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.SubjectSubTypeDocDateDateEdit = new DevExpress.XtraEditors.DateEdit();
            this.labelControl11 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl12 = new DevExpress.XtraEditors.LabelControl();
            this.SubjectSubTypeDocNumberTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.SubjectSubTypesDocTypesRadioGroup = new DevExpress.XtraEditors.RadioGroup();
            this.SubjectSubTypesComboBoxEdit = new DevExpress.XtraEditors.ComboBoxEdit();
            this.ClearSubjectSubTypeComboBoxButton = new DevExpress.XtraEditors.SimpleButton();
            this.PowerAttorneyDateBeginEdit = new DevExpress.XtraEditors.DateEdit();
            this.labelControl7 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl6 = new DevExpress.XtraEditors.LabelControl();
            this.PowerAttorneyNumberTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.AuthorityTypesRadioGroup = new DevExpress.XtraEditors.RadioGroup();
            this.labelControl10 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl9 = new DevExpress.XtraEditors.LabelControl();
            this.PassportIssuedOnDateEdit = new DevExpress.XtraEditors.DateEdit();
            this.PassportIssuedByTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.EMailConfirmedLabel = new DevExpress.XtraEditors.LabelControl();
            this.ConfirmEMailButton = new DevExpress.XtraEditors.SimpleButton();
            this.PassportTypesComboBoxEdit = new DevExpress.XtraEditors.LookUpEdit();
            this.EMailTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.OrgNameLabel = new DevExpress.XtraEditors.LabelControl();
            this.OrgNameTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.OrgRegNumberLabel = new DevExpress.XtraEditors.LabelControl();
            this.OrgRegNumberTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.PassportTypeLabel = new DevExpress.XtraEditors.LabelControl();
            this.IsJuridicalSubjectTypeCheckBox = new System.Windows.Forms.CheckBox();
            this.PassportNumberTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.PassportSerialNumberLabel = new DevExpress.XtraEditors.LabelControl();
            this.PassportSerialTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.MiddleNameLabel = new DevExpress.XtraEditors.LabelControl();
            this.MiddleNameTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.FirstNameLabel = new DevExpress.XtraEditors.LabelControl();
            this.FirstNameTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.LastNameLabel = new DevExpress.XtraEditors.LabelControl();
            this.LastNameTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.SmartCardReadersGroupControl = new DevExpress.XtraEditors.GroupControl();
            this.TokenNameLabel = new DevExpress.XtraEditors.LabelControl();
            this.RefreshCardReadersButton = new DevExpress.XtraEditors.SimpleButton();
            this.ConnectedSmartCardReadersLabel = new DevExpress.XtraEditors.LabelControl();
            this.CardReadersComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
            this.OKSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.CancelSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl17 = new DevExpress.XtraEditors.LabelControl();
            this.FiscalCodeTextEdit = new DevExpress.XtraEditors.TextEdit();
            ((System.ComponentModel.ISupportInitialize)(this.SubjectDataGroupControl)).BeginInit();
            this.SubjectDataGroupControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PostNameTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PowerAttorneyDateEndEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PowerAttorneyDateEndEdit.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SubjectSubTypeDocOtherTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SubjectSubTypeDocDateDateEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SubjectSubTypeDocDateDateEdit.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SubjectSubTypeDocNumberTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SubjectSubTypesDocTypesRadioGroup.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SubjectSubTypesComboBoxEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PowerAttorneyDateBeginEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PowerAttorneyDateBeginEdit.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PowerAttorneyNumberTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.AuthorityTypesRadioGroup.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PassportIssuedOnDateEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PassportIssuedOnDateEdit.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PassportIssuedByTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PassportTypesComboBoxEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EMailTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.OrgNameTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.OrgRegNumberTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PassportNumberTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PassportSerialTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MiddleNameTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FirstNameTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LastNameTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SmartCardReadersGroupControl)).BeginInit();
            this.SmartCardReadersGroupControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CardReadersComboBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FiscalCodeTextEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // SubjectDataGroupControl
            // 
            this.SubjectDataGroupControl.Controls.Add(this.labelControl17);
            this.SubjectDataGroupControl.Controls.Add(this.FiscalCodeTextEdit);
            this.SubjectDataGroupControl.Controls.Add(this.labelControl3);
            this.SubjectDataGroupControl.Controls.Add(this.PostNameTextEdit);
            this.SubjectDataGroupControl.Controls.Add(this.PowerAttorneyDateEndEdit);
            this.SubjectDataGroupControl.Controls.Add(this.labelControl15);
            this.SubjectDataGroupControl.Controls.Add(this.labelControl14);
            this.SubjectDataGroupControl.Controls.Add(this.labelControl13);
            this.SubjectDataGroupControl.Controls.Add(this.SubjectSubTypeDocOtherTextEdit);
            this.SubjectDataGroupControl.Controls.Add(this.SubjectSubTypeDocDateDateEdit);
            this.SubjectDataGroupControl.Controls.Add(this.labelControl11);
            this.SubjectDataGroupControl.Controls.Add(this.labelControl12);
            this.SubjectDataGroupControl.Controls.Add(this.SubjectSubTypeDocNumberTextEdit);
            this.SubjectDataGroupControl.Controls.Add(this.SubjectSubTypesDocTypesRadioGroup);
            this.SubjectDataGroupControl.Controls.Add(this.SubjectSubTypesComboBoxEdit);
            this.SubjectDataGroupControl.Controls.Add(this.ClearSubjectSubTypeComboBoxButton);
            this.SubjectDataGroupControl.Controls.Add(this.PowerAttorneyDateBeginEdit);
            this.SubjectDataGroupControl.Controls.Add(this.labelControl7);
            this.SubjectDataGroupControl.Controls.Add(this.labelControl6);
            this.SubjectDataGroupControl.Controls.Add(this.PowerAttorneyNumberTextEdit);
            this.SubjectDataGroupControl.Controls.Add(this.AuthorityTypesRadioGroup);
            this.SubjectDataGroupControl.Controls.Add(this.labelControl10);
            this.SubjectDataGroupControl.Controls.Add(this.labelControl9);
            this.SubjectDataGroupControl.Controls.Add(this.PassportIssuedOnDateEdit);
            this.SubjectDataGroupControl.Controls.Add(this.PassportIssuedByTextEdit);
            this.SubjectDataGroupControl.Controls.Add(this.labelControl2);
            this.SubjectDataGroupControl.Controls.Add(this.EMailConfirmedLabel);
            this.SubjectDataGroupControl.Controls.Add(this.ConfirmEMailButton);
            this.SubjectDataGroupControl.Controls.Add(this.PassportTypesComboBoxEdit);
            this.SubjectDataGroupControl.Controls.Add(this.EMailTextEdit);
            this.SubjectDataGroupControl.Controls.Add(this.labelControl1);
            this.SubjectDataGroupControl.Controls.Add(this.OrgNameLabel);
            this.SubjectDataGroupControl.Controls.Add(this.OrgNameTextEdit);
            this.SubjectDataGroupControl.Controls.Add(this.OrgRegNumberLabel);
            this.SubjectDataGroupControl.Controls.Add(this.OrgRegNumberTextEdit);
            this.SubjectDataGroupControl.Controls.Add(this.PassportTypeLabel);
            this.SubjectDataGroupControl.Controls.Add(this.IsJuridicalSubjectTypeCheckBox);
            this.SubjectDataGroupControl.Controls.Add(this.PassportNumberTextEdit);
            this.SubjectDataGroupControl.Controls.Add(this.PassportSerialNumberLabel);
            this.SubjectDataGroupControl.Controls.Add(this.PassportSerialTextEdit);
            this.SubjectDataGroupControl.Controls.Add(this.MiddleNameLabel);
            this.SubjectDataGroupControl.Controls.Add(this.MiddleNameTextEdit);
            this.SubjectDataGroupControl.Controls.Add(this.FirstNameLabel);
            this.SubjectDataGroupControl.Controls.Add(this.FirstNameTextEdit);
            this.SubjectDataGroupControl.Controls.Add(this.LastNameLabel);
            this.SubjectDataGroupControl.Controls.Add(this.LastNameTextEdit);
            this.SubjectDataGroupControl.Location = new System.Drawing.Point(2, 4);
            this.SubjectDataGroupControl.Name = "SubjectDataGroupControl";
            this.SubjectDataGroupControl.Size = new System.Drawing.Size(751, 465);
            this.SubjectDataGroupControl.TabIndex = 26;
            this.SubjectDataGroupControl.Text = "Данные клиента";
            // 
            // labelControl3
            // 
            this.labelControl3.Location = new System.Drawing.Point(10, 268);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(61, 13);
            this.labelControl3.TabIndex = 78;
            this.labelControl3.Text = "Должность:";
            // 
            // PostNameTextEdit
            // 
            this.PostNameTextEdit.Location = new System.Drawing.Point(142, 265);
            this.PostNameTextEdit.Name = "PostNameTextEdit";
            this.PostNameTextEdit.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegularMaskManager));
            this.PostNameTextEdit.Properties.MaskSettings.Set("MaskManagerSignature", "ignoreMaskBlank=True");
            this.PostNameTextEdit.Properties.MaskSettings.Set("mask", "[a-zA-Zа-яА-Я\\-\\d\\s]+");
            this.PostNameTextEdit.Properties.MaskSettings.Set("placeholder", '\0');
            this.PostNameTextEdit.Properties.MaxLength = 100;
            this.PostNameTextEdit.Properties.ReadOnly = true;
            this.PostNameTextEdit.Properties.Tag = "";
            this.PostNameTextEdit.Size = new System.Drawing.Size(602, 20);
            this.PostNameTextEdit.TabIndex = 77;
            // 
            // PowerAttorneyDateEndEdit
            // 
            this.PowerAttorneyDateEndEdit.EditValue = null;
            this.PowerAttorneyDateEndEdit.Location = new System.Drawing.Point(608, 317);
            this.PowerAttorneyDateEndEdit.Name = "PowerAttorneyDateEndEdit";
            this.PowerAttorneyDateEndEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.PowerAttorneyDateEndEdit.Properties.ReadOnly = true;
            this.PowerAttorneyDateEndEdit.Size = new System.Drawing.Size(136, 20);
            this.PowerAttorneyDateEndEdit.TabIndex = 75;
            // 
            // labelControl15
            // 
            this.labelControl15.Location = new System.Drawing.Point(527, 320);
            this.labelControl15.Name = "labelControl15";
            this.labelControl15.Size = new System.Drawing.Size(65, 13);
            this.labelControl15.TabIndex = 76;
            this.labelControl15.Text = "По (включ.):";
            // 
            // labelControl14
            // 
            this.labelControl14.Location = new System.Drawing.Point(9, 387);
            this.labelControl14.Name = "labelControl14";
            this.labelControl14.Size = new System.Drawing.Size(302, 13);
            this.labelControl14.TabIndex = 74;
            this.labelControl14.Text = "Вид документа, подтверждающего спец.правовой статус:";
            // 
            // labelControl13
            // 
            this.labelControl13.Location = new System.Drawing.Point(169, 442);
            this.labelControl13.Name = "labelControl13";
            this.labelControl13.Size = new System.Drawing.Size(33, 13);
            this.labelControl13.TabIndex = 73;
            this.labelControl13.Text = "Текст:";
            // 
            // SubjectSubTypeDocOtherTextEdit
            // 
            this.SubjectSubTypeDocOtherTextEdit.Location = new System.Drawing.Point(206, 439);
            this.SubjectSubTypeDocOtherTextEdit.Name = "SubjectSubTypeDocOtherTextEdit";
            this.SubjectSubTypeDocOtherTextEdit.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegularMaskManager));
            this.SubjectSubTypeDocOtherTextEdit.Properties.MaskSettings.Set("MaskManagerSignature", "ignoreMaskBlank=True");
            this.SubjectSubTypeDocOtherTextEdit.Properties.MaskSettings.Set("placeholder", '\0');
            this.SubjectSubTypeDocOtherTextEdit.Properties.MaskSettings.Set("mask", "[a-zA-Zа-яА-Я\\-\\d\\s]+");
            this.SubjectSubTypeDocOtherTextEdit.Properties.MaxLength = 100;
            this.SubjectSubTypeDocOtherTextEdit.Properties.ReadOnly = true;
            this.SubjectSubTypeDocOtherTextEdit.Size = new System.Drawing.Size(454, 20);
            this.SubjectSubTypeDocOtherTextEdit.TabIndex = 70;
            // 
            // SubjectSubTypeDocDateDateEdit
            // 
            this.SubjectSubTypeDocDateDateEdit.EditValue = null;
            this.SubjectSubTypeDocDateDateEdit.Location = new System.Drawing.Point(467, 410);
            this.SubjectSubTypeDocDateDateEdit.Name = "SubjectSubTypeDocDateDateEdit";
            this.SubjectSubTypeDocDateDateEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, false, false, editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.SubjectSubTypeDocDateDateEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.SubjectSubTypeDocDateDateEdit.Properties.ReadOnly = true;
            this.SubjectSubTypeDocDateDateEdit.Size = new System.Drawing.Size(193, 20);
            this.SubjectSubTypeDocDateDateEdit.TabIndex = 69;
            // 
            // labelControl11
            // 
            this.labelControl11.Location = new System.Drawing.Point(389, 413);
            this.labelControl11.Name = "labelControl11";
            this.labelControl11.Size = new System.Drawing.Size(72, 13);
            this.labelControl11.TabIndex = 72;
            this.labelControl11.Text = "Дата выдачи:";
            // 
            // labelControl12
            // 
            this.labelControl12.Location = new System.Drawing.Point(169, 413);
            this.labelControl12.Name = "labelControl12";
            this.labelControl12.Size = new System.Drawing.Size(35, 13);
            this.labelControl12.TabIndex = 71;
            this.labelControl12.Text = "Номер:";
            // 
            // SubjectSubTypeDocNumberTextEdit
            // 
            this.SubjectSubTypeDocNumberTextEdit.Location = new System.Drawing.Point(206, 410);
            this.SubjectSubTypeDocNumberTextEdit.Name = "SubjectSubTypeDocNumberTextEdit";
            this.SubjectSubTypeDocNumberTextEdit.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegularMaskManager));
            this.SubjectSubTypeDocNumberTextEdit.Properties.MaskSettings.Set("MaskManagerSignature", "ignoreMaskBlank=True");
            this.SubjectSubTypeDocNumberTextEdit.Properties.MaskSettings.Set("placeholder", '\0');
            this.SubjectSubTypeDocNumberTextEdit.Properties.MaskSettings.Set("mask", "[a-zA-Zа-яА-Я\\-\\d\\s]+");
            this.SubjectSubTypeDocNumberTextEdit.Properties.MaxLength = 100;
            this.SubjectSubTypeDocNumberTextEdit.Properties.ReadOnly = true;
            this.SubjectSubTypeDocNumberTextEdit.Size = new System.Drawing.Size(163, 20);
            this.SubjectSubTypeDocNumberTextEdit.TabIndex = 68;
            // 
            // SubjectSubTypesDocTypesRadioGroup
            // 
            this.SubjectSubTypesDocTypesRadioGroup.Enabled = false;
            this.SubjectSubTypesDocTypesRadioGroup.Location = new System.Drawing.Point(9, 406);
            this.SubjectSubTypesDocTypesRadioGroup.Name = "SubjectSubTypesDocTypesRadioGroup";
            this.SubjectSubTypesDocTypesRadioGroup.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.SubjectSubTypesDocTypesRadioGroup.Properties.Appearance.Options.UseBackColor = true;
            this.SubjectSubTypesDocTypesRadioGroup.Properties.Columns = 1;
            this.SubjectSubTypesDocTypesRadioGroup.Properties.GlyphAlignment = DevExpress.Utils.HorzAlignment.Default;
            this.SubjectSubTypesDocTypesRadioGroup.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((short)(1)), "Удостоверение"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((short)(2)), "Иной документ")});
            this.SubjectSubTypesDocTypesRadioGroup.Size = new System.Drawing.Size(118, 53);
            this.SubjectSubTypesDocTypesRadioGroup.TabIndex = 67;
            // 
            // SubjectSubTypesComboBoxEdit
            // 
            this.SubjectSubTypesComboBoxEdit.Location = new System.Drawing.Point(169, 350);
            this.SubjectSubTypesComboBoxEdit.Name = "SubjectSubTypesComboBoxEdit";
            this.SubjectSubTypesComboBoxEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.SubjectSubTypesComboBoxEdit.Properties.ReadOnly = true;
            this.SubjectSubTypesComboBoxEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.SubjectSubTypesComboBoxEdit.Size = new System.Drawing.Size(464, 20);
            this.SubjectSubTypesComboBoxEdit.TabIndex = 17;
            // 
            // ClearSubjectSubTypeComboBoxButton
            // 
            this.ClearSubjectSubTypeComboBoxButton.Location = new System.Drawing.Point(635, 349);
            this.ClearSubjectSubTypeComboBoxButton.Name = "ClearSubjectSubTypeComboBoxButton";
            this.ClearSubjectSubTypeComboBoxButton.Size = new System.Drawing.Size(25, 22);
            this.ClearSubjectSubTypeComboBoxButton.TabIndex = 55;
            this.ClearSubjectSubTypeComboBoxButton.TabStop = false;
            this.ClearSubjectSubTypeComboBoxButton.Text = "X";
            this.ClearSubjectSubTypeComboBoxButton.Visible = false;
            this.ClearSubjectSubTypeComboBoxButton.Click += new System.EventHandler(this.ClearSubjectSubTypeComboBoxButton_Click);
            // 
            // PowerAttorneyDateBeginEdit
            // 
            this.PowerAttorneyDateBeginEdit.EditValue = null;
            this.PowerAttorneyDateBeginEdit.Location = new System.Drawing.Point(608, 291);
            this.PowerAttorneyDateBeginEdit.Name = "PowerAttorneyDateBeginEdit";
            this.PowerAttorneyDateBeginEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.PowerAttorneyDateBeginEdit.Properties.ReadOnly = true;
            this.PowerAttorneyDateBeginEdit.Size = new System.Drawing.Size(136, 20);
            this.PowerAttorneyDateBeginEdit.TabIndex = 16;
            // 
            // labelControl7
            // 
            this.labelControl7.Location = new System.Drawing.Point(529, 294);
            this.labelControl7.Name = "labelControl7";
            this.labelControl7.Size = new System.Drawing.Size(11, 13);
            this.labelControl7.TabIndex = 54;
            this.labelControl7.Text = "С:";
            // 
            // labelControl6
            // 
            this.labelControl6.Location = new System.Drawing.Point(173, 294);
            this.labelControl6.Name = "labelControl6";
            this.labelControl6.Size = new System.Drawing.Size(110, 13);
            this.labelControl6.TabIndex = 52;
            this.labelControl6.Text = "Номер доверенности:";
            // 
            // PowerAttorneyNumberTextEdit
            // 
            this.PowerAttorneyNumberTextEdit.Location = new System.Drawing.Point(289, 291);
            this.PowerAttorneyNumberTextEdit.Name = "PowerAttorneyNumberTextEdit";
            this.PowerAttorneyNumberTextEdit.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegularMaskManager));
            this.PowerAttorneyNumberTextEdit.Properties.MaskSettings.Set("MaskManagerSignature", "ignoreMaskBlank=True");
            this.PowerAttorneyNumberTextEdit.Properties.MaskSettings.Set("placeholder", '\0');
            this.PowerAttorneyNumberTextEdit.Properties.MaskSettings.Set("mask", "[a-zA-Zа-яА-Я\\-\\d\\s]+");
            this.PowerAttorneyNumberTextEdit.Properties.MaxLength = 100;
            this.PowerAttorneyNumberTextEdit.Properties.ReadOnly = true;
            this.PowerAttorneyNumberTextEdit.Size = new System.Drawing.Size(108, 20);
            this.PowerAttorneyNumberTextEdit.TabIndex = 15;
            // 
            // AuthorityTypesRadioGroup
            // 
            this.AuthorityTypesRadioGroup.Enabled = false;
            this.AuthorityTypesRadioGroup.Location = new System.Drawing.Point(9, 287);
            this.AuthorityTypesRadioGroup.Name = "AuthorityTypesRadioGroup";
            this.AuthorityTypesRadioGroup.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.AuthorityTypesRadioGroup.Properties.Appearance.Options.UseBackColor = true;
            this.AuthorityTypesRadioGroup.Properties.Columns = 1;
            this.AuthorityTypesRadioGroup.Properties.GlyphAlignment = DevExpress.Utils.HorzAlignment.Default;
            this.AuthorityTypesRadioGroup.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((short)(1)), "Устав"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((short)(2)), "Доверенность")});
            this.AuthorityTypesRadioGroup.Size = new System.Drawing.Size(115, 44);
            this.AuthorityTypesRadioGroup.TabIndex = 14;
            // 
            // labelControl10
            // 
            this.labelControl10.Location = new System.Drawing.Point(9, 134);
            this.labelControl10.Name = "labelControl10";
            this.labelControl10.Size = new System.Drawing.Size(71, 13);
            this.labelControl10.TabIndex = 39;
            this.labelControl10.Text = "Когда выдан:";
            // 
            // labelControl9
            // 
            this.labelControl9.Location = new System.Drawing.Point(9, 108);
            this.labelControl9.Name = "labelControl9";
            this.labelControl9.Size = new System.Drawing.Size(59, 13);
            this.labelControl9.TabIndex = 38;
            this.labelControl9.Text = "Кем выдан:";
            // 
            // PassportIssuedOnDateEdit
            // 
            this.PassportIssuedOnDateEdit.EditValue = null;
            this.PassportIssuedOnDateEdit.Location = new System.Drawing.Point(151, 131);
            this.PassportIssuedOnDateEdit.Name = "PassportIssuedOnDateEdit";
            this.PassportIssuedOnDateEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.PassportIssuedOnDateEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.PassportIssuedOnDateEdit.Properties.ReadOnly = true;
            this.PassportIssuedOnDateEdit.Size = new System.Drawing.Size(154, 20);
            this.PassportIssuedOnDateEdit.TabIndex = 7;
            // 
            // PassportIssuedByTextEdit
            // 
            this.PassportIssuedByTextEdit.Location = new System.Drawing.Point(151, 105);
            this.PassportIssuedByTextEdit.Name = "PassportIssuedByTextEdit";
            this.PassportIssuedByTextEdit.Properties.MaxLength = 200;
            this.PassportIssuedByTextEdit.Properties.ReadOnly = true;
            this.PassportIssuedByTextEdit.Size = new System.Drawing.Size(593, 20);
            this.PassportIssuedByTextEdit.TabIndex = 6;
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(9, 353);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(118, 13);
            this.labelControl2.TabIndex = 35;
            this.labelControl2.Text = "Спец.правовой статус:";
            // 
            // EMailConfirmedLabel
            // 
            this.EMailConfirmedLabel.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.EMailConfirmedLabel.Appearance.ForeColor = System.Drawing.Color.Green;
            this.EMailConfirmedLabel.Appearance.Options.UseFont = true;
            this.EMailConfirmedLabel.Appearance.Options.UseForeColor = true;
            this.EMailConfirmedLabel.Location = new System.Drawing.Point(391, 163);
            this.EMailConfirmedLabel.Name = "EMailConfirmedLabel";
            this.EMailConfirmedLabel.Size = new System.Drawing.Size(247, 13);
            this.EMailConfirmedLabel.TabIndex = 33;
            this.EMailConfirmedLabel.Text = "Адрес электронной почты подтвержден.";
            // 
            // ConfirmEMailButton
            // 
            this.ConfirmEMailButton.Location = new System.Drawing.Point(306, 158);
            this.ConfirmEMailButton.Name = "ConfirmEMailButton";
            this.ConfirmEMailButton.Size = new System.Drawing.Size(79, 23);
            this.ConfirmEMailButton.TabIndex = 9;
            this.ConfirmEMailButton.Text = "Подтвердить";
            this.ConfirmEMailButton.Click += new System.EventHandler(this.ConfirmEMailButton_Click);
            // 
            // PassportTypesComboBoxEdit
            // 
            this.PassportTypesComboBoxEdit.Location = new System.Drawing.Point(151, 53);
            this.PassportTypesComboBoxEdit.Name = "PassportTypesComboBoxEdit";
            this.PassportTypesComboBoxEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.PassportTypesComboBoxEdit.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Причина")});
            this.PassportTypesComboBoxEdit.Properties.DisplayMember = "Name";
            this.PassportTypesComboBoxEdit.Properties.DropDownRows = 3;
            this.PassportTypesComboBoxEdit.Properties.KeyMember = "Id";
            this.PassportTypesComboBoxEdit.Properties.NullText = "";
            this.PassportTypesComboBoxEdit.Properties.ReadOnly = true;
            this.PassportTypesComboBoxEdit.Properties.ShowFooter = false;
            this.PassportTypesComboBoxEdit.Properties.ShowHeader = false;
            this.PassportTypesComboBoxEdit.Properties.ShowLines = false;
            this.PassportTypesComboBoxEdit.Properties.ValueMember = "Id";
            this.PassportTypesComboBoxEdit.Size = new System.Drawing.Size(593, 20);
            this.PassportTypesComboBoxEdit.TabIndex = 3;
            // 
            // EMailTextEdit
            // 
            this.EMailTextEdit.Location = new System.Drawing.Point(151, 160);
            this.EMailTextEdit.Name = "EMailTextEdit";
            this.EMailTextEdit.Properties.MaxLength = 100;
            this.EMailTextEdit.Size = new System.Drawing.Size(154, 20);
            this.EMailTextEdit.TabIndex = 8;
            this.EMailTextEdit.EditValueChanged += new System.EventHandler(this.EMailTextEdit_EditValueChanged);
            this.EMailTextEdit.Validated += new System.EventHandler(this.EMailTextEdit_Validated);
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(9, 163);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(138, 13);
            this.labelControl1.TabIndex = 18;
            this.labelControl1.Text = "Адрес электронной почты:";
            // 
            // OrgNameLabel
            // 
            this.OrgNameLabel.Location = new System.Drawing.Point(9, 242);
            this.OrgNameLabel.Name = "OrgNameLabel";
            this.OrgNameLabel.Size = new System.Drawing.Size(70, 13);
            this.OrgNameLabel.TabIndex = 15;
            this.OrgNameLabel.Text = "Организация:";
            // 
            // OrgNameTextEdit
            // 
            this.OrgNameTextEdit.Location = new System.Drawing.Point(142, 239);
            this.OrgNameTextEdit.Name = "OrgNameTextEdit";
            this.OrgNameTextEdit.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegularMaskManager));
            this.OrgNameTextEdit.Properties.MaskSettings.Set("MaskManagerSignature", "ignoreMaskBlank=True");
            this.OrgNameTextEdit.Properties.MaskSettings.Set("mask", "[a-zA-Zа-яА-Я\\-\\d\\s]+");
            this.OrgNameTextEdit.Properties.MaskSettings.Set("placeholder", '\0');
            this.OrgNameTextEdit.Properties.MaxLength = 100;
            this.OrgNameTextEdit.Properties.ReadOnly = true;
            this.OrgNameTextEdit.Properties.Tag = "";
            this.OrgNameTextEdit.Size = new System.Drawing.Size(602, 20);
            this.OrgNameTextEdit.TabIndex = 12;
            // 
            // OrgRegNumberLabel
            // 
            this.OrgRegNumberLabel.Location = new System.Drawing.Point(9, 216);
            this.OrgRegNumberLabel.Name = "OrgRegNumberLabel";
            this.OrgRegNumberLabel.Size = new System.Drawing.Size(127, 13);
            this.OrgRegNumberLabel.TabIndex = 13;
            this.OrgRegNumberLabel.Text = "Регистрационный номер:";
            // 
            // OrgRegNumberTextEdit
            // 
            this.OrgRegNumberTextEdit.Location = new System.Drawing.Point(142, 213);
            this.OrgRegNumberTextEdit.Name = "OrgRegNumberTextEdit";
            this.OrgRegNumberTextEdit.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegularMaskManager));
            this.OrgRegNumberTextEdit.Properties.MaskSettings.Set("MaskManagerSignature", "ignoreMaskBlank=True");
            this.OrgRegNumberTextEdit.Properties.MaskSettings.Set("mask", "\\d{2}\\-\\d{3}\\-\\d{4}");
            this.OrgRegNumberTextEdit.Properties.MaskSettings.Set("placeholder", '\0');
            this.OrgRegNumberTextEdit.Properties.MaxLength = 30;
            this.OrgRegNumberTextEdit.Properties.ReadOnly = true;
            this.OrgRegNumberTextEdit.Size = new System.Drawing.Size(163, 20);
            this.OrgRegNumberTextEdit.TabIndex = 11;
            // 
            // PassportTypeLabel
            // 
            this.PassportTypeLabel.Location = new System.Drawing.Point(9, 56);
            this.PassportTypeLabel.Name = "PassportTypeLabel";
            this.PassportTypeLabel.Size = new System.Drawing.Size(81, 13);
            this.PassportTypeLabel.TabIndex = 11;
            this.PassportTypeLabel.Text = "Вид документа:";
            // 
            // IsJuridicalSubjectTypeCheckBox
            // 
            this.IsJuridicalSubjectTypeCheckBox.AutoSize = true;
            this.IsJuridicalSubjectTypeCheckBox.Enabled = false;
            this.IsJuridicalSubjectTypeCheckBox.Location = new System.Drawing.Point(9, 193);
            this.IsJuridicalSubjectTypeCheckBox.Name = "IsJuridicalSubjectTypeCheckBox";
            this.IsJuridicalSubjectTypeCheckBox.Size = new System.Drawing.Size(123, 17);
            this.IsJuridicalSubjectTypeCheckBox.TabIndex = 10;
            this.IsJuridicalSubjectTypeCheckBox.Text = "Юридическое лицо";
            this.IsJuridicalSubjectTypeCheckBox.UseVisualStyleBackColor = true;
            // 
            // PassportNumberTextEdit
            // 
            this.PassportNumberTextEdit.EditValue = "";
            this.PassportNumberTextEdit.Location = new System.Drawing.Point(324, 79);
            this.PassportNumberTextEdit.Name = "PassportNumberTextEdit";
            this.PassportNumberTextEdit.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegularMaskManager));
            this.PassportNumberTextEdit.Properties.MaskSettings.Set("MaskManagerSignature", "ignoreMaskBlank=True");
            this.PassportNumberTextEdit.Properties.MaskSettings.Set("placeholder", '\0');
            this.PassportNumberTextEdit.Properties.MaskSettings.Set("mask", "\\d+");
            this.PassportNumberTextEdit.Properties.MaxLength = 20;
            this.PassportNumberTextEdit.Properties.ReadOnly = true;
            this.PassportNumberTextEdit.Properties.Tag = "";
            this.PassportNumberTextEdit.Size = new System.Drawing.Size(420, 20);
            this.PassportNumberTextEdit.TabIndex = 5;
            // 
            // PassportSerialNumberLabel
            // 
            this.PassportSerialNumberLabel.Location = new System.Drawing.Point(9, 82);
            this.PassportSerialNumberLabel.Name = "PassportSerialNumberLabel";
            this.PassportSerialNumberLabel.Size = new System.Drawing.Size(118, 13);
            this.PassportSerialNumberLabel.TabIndex = 7;
            this.PassportSerialNumberLabel.Text = "Серия и № документа:";
            // 
            // PassportSerialTextEdit
            // 
            this.PassportSerialTextEdit.EditValue = "";
            this.PassportSerialTextEdit.Location = new System.Drawing.Point(151, 79);
            this.PassportSerialTextEdit.Name = "PassportSerialTextEdit";
            this.PassportSerialTextEdit.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegularMaskManager));
            this.PassportSerialTextEdit.Properties.MaskSettings.Set("MaskManagerSignature", "ignoreMaskBlank=True");
            this.PassportSerialTextEdit.Properties.MaskSettings.Set("placeholder", '\0');
            this.PassportSerialTextEdit.Properties.MaskSettings.Set("mask", "[A-ZА-Я\\-]+");
            this.PassportSerialTextEdit.Properties.MaxLength = 10;
            this.PassportSerialTextEdit.Properties.ReadOnly = true;
            this.PassportSerialTextEdit.Size = new System.Drawing.Size(163, 20);
            this.PassportSerialTextEdit.TabIndex = 4;
            // 
            // MiddleNameLabel
            // 
            this.MiddleNameLabel.Location = new System.Drawing.Point(545, 30);
            this.MiddleNameLabel.Name = "MiddleNameLabel";
            this.MiddleNameLabel.Size = new System.Drawing.Size(53, 13);
            this.MiddleNameLabel.TabIndex = 5;
            this.MiddleNameLabel.Text = "Отчество:";
            // 
            // MiddleNameTextEdit
            // 
            this.MiddleNameTextEdit.EditValue = "";
            this.MiddleNameTextEdit.Location = new System.Drawing.Point(604, 27);
            this.MiddleNameTextEdit.Name = "MiddleNameTextEdit";
            this.MiddleNameTextEdit.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegularMaskManager));
            this.MiddleNameTextEdit.Properties.MaskSettings.Set("MaskManagerSignature", "ignoreMaskBlank=True");
            this.MiddleNameTextEdit.Properties.MaskSettings.Set("mask", "[a-zA-Zа-яА-Я\\-]+");
            this.MiddleNameTextEdit.Properties.MaskSettings.Set("placeholder", '\0');
            this.MiddleNameTextEdit.Properties.MaxLength = 100;
            this.MiddleNameTextEdit.Properties.ReadOnly = true;
            this.MiddleNameTextEdit.Size = new System.Drawing.Size(140, 20);
            this.MiddleNameTextEdit.TabIndex = 2;
            // 
            // FirstNameLabel
            // 
            this.FirstNameLabel.Location = new System.Drawing.Point(332, 30);
            this.FirstNameLabel.Name = "FirstNameLabel";
            this.FirstNameLabel.Size = new System.Drawing.Size(23, 13);
            this.FirstNameLabel.TabIndex = 3;
            this.FirstNameLabel.Text = "Имя:";
            // 
            // FirstNameTextEdit
            // 
            this.FirstNameTextEdit.EditValue = "";
            this.FirstNameTextEdit.Location = new System.Drawing.Point(361, 27);
            this.FirstNameTextEdit.Name = "FirstNameTextEdit";
            this.FirstNameTextEdit.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegularMaskManager));
            this.FirstNameTextEdit.Properties.MaskSettings.Set("MaskManagerSignature", "ignoreMaskBlank=True");
            this.FirstNameTextEdit.Properties.MaskSettings.Set("mask", "[a-zA-Zа-яА-Я\\-]+");
            this.FirstNameTextEdit.Properties.MaskSettings.Set("placeholder", '\0');
            this.FirstNameTextEdit.Properties.MaxLength = 100;
            this.FirstNameTextEdit.Properties.ReadOnly = true;
            this.FirstNameTextEdit.Size = new System.Drawing.Size(140, 20);
            this.FirstNameTextEdit.TabIndex = 1;
            // 
            // LastNameLabel
            // 
            this.LastNameLabel.Location = new System.Drawing.Point(9, 30);
            this.LastNameLabel.Name = "LastNameLabel";
            this.LastNameLabel.Size = new System.Drawing.Size(48, 13);
            this.LastNameLabel.TabIndex = 1;
            this.LastNameLabel.Text = "Фамилия:";
            // 
            // LastNameTextEdit
            // 
            this.LastNameTextEdit.EditValue = "";
            this.LastNameTextEdit.Location = new System.Drawing.Point(151, 27);
            this.LastNameTextEdit.Name = "LastNameTextEdit";
            this.LastNameTextEdit.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegularMaskManager));
            this.LastNameTextEdit.Properties.MaskSettings.Set("MaskManagerSignature", "ignoreMaskBlank=True");
            this.LastNameTextEdit.Properties.MaskSettings.Set("mask", "[a-zA-Zа-яА-Я\\-]+");
            this.LastNameTextEdit.Properties.MaskSettings.Set("placeholder", '\0');
            this.LastNameTextEdit.Properties.MaxLength = 100;
            this.LastNameTextEdit.Properties.ReadOnly = true;
            this.LastNameTextEdit.Size = new System.Drawing.Size(140, 20);
            this.LastNameTextEdit.TabIndex = 0;
            // 
            // SmartCardReadersGroupControl
            // 
            this.SmartCardReadersGroupControl.Controls.Add(this.TokenNameLabel);
            this.SmartCardReadersGroupControl.Controls.Add(this.RefreshCardReadersButton);
            this.SmartCardReadersGroupControl.Controls.Add(this.ConnectedSmartCardReadersLabel);
            this.SmartCardReadersGroupControl.Controls.Add(this.CardReadersComboBox);
            this.SmartCardReadersGroupControl.Location = new System.Drawing.Point(2, 475);
            this.SmartCardReadersGroupControl.Name = "SmartCardReadersGroupControl";
            this.SmartCardReadersGroupControl.Size = new System.Drawing.Size(751, 79);
            this.SmartCardReadersGroupControl.TabIndex = 27;
            this.SmartCardReadersGroupControl.Text = "Устройство для записи ключей";
            // 
            // TokenNameLabel
            // 
            this.TokenNameLabel.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.TokenNameLabel.Appearance.ForeColor = System.Drawing.Color.ForestGreen;
            this.TokenNameLabel.Appearance.Options.UseFont = true;
            this.TokenNameLabel.Appearance.Options.UseForeColor = true;
            this.TokenNameLabel.Location = new System.Drawing.Point(169, 27);
            this.TokenNameLabel.Name = "TokenNameLabel";
            this.TokenNameLabel.Size = new System.Drawing.Size(3, 13);
            this.TokenNameLabel.TabIndex = 32;
            this.TokenNameLabel.Text = " ";
            // 
            // RefreshCardReadersButton
            // 
            this.RefreshCardReadersButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("RefreshCardReadersButton.ImageOptions.Image")));
            this.RefreshCardReadersButton.Location = new System.Drawing.Point(476, 45);
            this.RefreshCardReadersButton.Name = "RefreshCardReadersButton";
            this.RefreshCardReadersButton.Size = new System.Drawing.Size(25, 22);
            this.RefreshCardReadersButton.TabIndex = 19;
            this.RefreshCardReadersButton.TabStop = false;
            this.RefreshCardReadersButton.Click += new System.EventHandler(this.RefreshCardReadersButton_Click);
            // 
            // ConnectedSmartCardReadersLabel
            // 
            this.ConnectedSmartCardReadersLabel.Location = new System.Drawing.Point(9, 27);
            this.ConnectedSmartCardReadersLabel.Name = "ConnectedSmartCardReadersLabel";
            this.ConnectedSmartCardReadersLabel.Size = new System.Drawing.Size(154, 13);
            this.ConnectedSmartCardReadersLabel.TabIndex = 18;
            this.ConnectedSmartCardReadersLabel.Text = "Подключенные  смарт-карты:";
            // 
            // CardReadersComboBox
            // 
            this.CardReadersComboBox.Location = new System.Drawing.Point(9, 46);
            this.CardReadersComboBox.Name = "CardReadersComboBox";
            this.CardReadersComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.CardReadersComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.CardReadersComboBox.Size = new System.Drawing.Size(464, 20);
            this.CardReadersComboBox.TabIndex = 11;
            this.CardReadersComboBox.SelectedIndexChanged += new System.EventHandler(this.CardReadersComboBoxEdit_SelectedIndexChanged);
            // 
            // OKSimpleButton
            // 
            this.OKSimpleButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("OKSimpleButton.ImageOptions.Image")));
            this.OKSimpleButton.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.OKSimpleButton.Location = new System.Drawing.Point(240, 560);
            this.OKSimpleButton.Name = "OKSimpleButton";
            this.OKSimpleButton.Size = new System.Drawing.Size(118, 38);
            this.OKSimpleButton.TabIndex = 14;
            this.OKSimpleButton.Text = "Создать";
            this.OKSimpleButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // CancelSimpleButton
            // 
            this.CancelSimpleButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelSimpleButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("CancelSimpleButton.ImageOptions.Image")));
            this.CancelSimpleButton.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.CancelSimpleButton.Location = new System.Drawing.Point(364, 560);
            this.CancelSimpleButton.Name = "CancelSimpleButton";
            this.CancelSimpleButton.Size = new System.Drawing.Size(118, 38);
            this.CancelSimpleButton.TabIndex = 15;
            this.CancelSimpleButton.Text = "Отмена";
            // 
            // labelControl17
            // 
            this.labelControl17.Location = new System.Drawing.Point(518, 216);
            this.labelControl17.Name = "labelControl17";
            this.labelControl17.Size = new System.Drawing.Size(89, 13);
            this.labelControl17.TabIndex = 86;
            this.labelControl17.Text = "Фискальный код:";
            // 
            // FiscalCodeTextEdit
            // 
            this.FiscalCodeTextEdit.Location = new System.Drawing.Point(617, 213);
            this.FiscalCodeTextEdit.Name = "FiscalCodeTextEdit";
            this.FiscalCodeTextEdit.Properties.MaxLength = 30;
            this.FiscalCodeTextEdit.Properties.ReadOnly = true;
            this.FiscalCodeTextEdit.Size = new System.Drawing.Size(127, 20);
            this.FiscalCodeTextEdit.TabIndex = 85;
            // 
            // CertificateRequestForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(756, 601);
            this.Controls.Add(this.CancelSimpleButton);
            this.Controls.Add(this.OKSimpleButton);
            this.Controls.Add(this.SmartCardReadersGroupControl);
            this.Controls.Add(this.SubjectDataGroupControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "CertificateRequestForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Создание запроса на сертификат";
            this.Shown += new System.EventHandler(this.CertificateRequestForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.SubjectDataGroupControl)).EndInit();
            this.SubjectDataGroupControl.ResumeLayout(false);
            this.SubjectDataGroupControl.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PostNameTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PowerAttorneyDateEndEdit.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PowerAttorneyDateEndEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SubjectSubTypeDocOtherTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SubjectSubTypeDocDateDateEdit.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SubjectSubTypeDocDateDateEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SubjectSubTypeDocNumberTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SubjectSubTypesDocTypesRadioGroup.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SubjectSubTypesComboBoxEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PowerAttorneyDateBeginEdit.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PowerAttorneyDateBeginEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PowerAttorneyNumberTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.AuthorityTypesRadioGroup.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PassportIssuedOnDateEdit.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PassportIssuedOnDateEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PassportIssuedByTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PassportTypesComboBoxEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EMailTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.OrgNameTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.OrgRegNumberTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PassportNumberTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PassportSerialTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MiddleNameTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FirstNameTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LastNameTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SmartCardReadersGroupControl)).EndInit();
            this.SmartCardReadersGroupControl.ResumeLayout(false);
            this.SmartCardReadersGroupControl.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CardReadersComboBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FiscalCodeTextEdit.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.GroupControl SubjectDataGroupControl;
        private DevExpress.XtraEditors.LabelControl FirstNameLabel;
        private DevExpress.XtraEditors.TextEdit FirstNameTextEdit;
        private DevExpress.XtraEditors.LabelControl LastNameLabel;
        private DevExpress.XtraEditors.TextEdit LastNameTextEdit;
        private DevExpress.XtraEditors.LabelControl MiddleNameLabel;
        private DevExpress.XtraEditors.TextEdit MiddleNameTextEdit;
        private DevExpress.XtraEditors.TextEdit PassportNumberTextEdit;
        private DevExpress.XtraEditors.LabelControl PassportSerialNumberLabel;
        private DevExpress.XtraEditors.TextEdit PassportSerialTextEdit;
        private DevExpress.XtraEditors.LabelControl PassportTypeLabel;
        private System.Windows.Forms.CheckBox IsJuridicalSubjectTypeCheckBox;
        private DevExpress.XtraEditors.LabelControl OrgNameLabel;
        private DevExpress.XtraEditors.TextEdit OrgNameTextEdit;
        private DevExpress.XtraEditors.LabelControl OrgRegNumberLabel;
        private DevExpress.XtraEditors.TextEdit OrgRegNumberTextEdit;
        private DevExpress.XtraEditors.GroupControl SmartCardReadersGroupControl;
        private DevExpress.XtraEditors.LabelControl ConnectedSmartCardReadersLabel;
        private DevExpress.XtraEditors.ComboBoxEdit CardReadersComboBox;
        private DevExpress.XtraEditors.SimpleButton RefreshCardReadersButton;
        private DevExpress.XtraEditors.SimpleButton OKSimpleButton;
        private DevExpress.XtraEditors.SimpleButton CancelSimpleButton;
        private DevExpress.XtraEditors.TextEdit EMailTextEdit;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.SimpleButton ConfirmEMailButton;
        private DevExpress.XtraEditors.LabelControl EMailConfirmedLabel;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.DateEdit PassportIssuedOnDateEdit;
        private DevExpress.XtraEditors.TextEdit PassportIssuedByTextEdit;
        private DevExpress.XtraEditors.LabelControl labelControl10;
        private DevExpress.XtraEditors.LabelControl labelControl9;
        private DevExpress.XtraEditors.LookUpEdit PassportTypesComboBoxEdit;
        private DevExpress.XtraEditors.DateEdit PowerAttorneyDateBeginEdit;
        private DevExpress.XtraEditors.LabelControl labelControl7;
        private DevExpress.XtraEditors.LabelControl labelControl6;
        private DevExpress.XtraEditors.TextEdit PowerAttorneyNumberTextEdit;
        private DevExpress.XtraEditors.RadioGroup AuthorityTypesRadioGroup;
        private DevExpress.XtraEditors.SimpleButton ClearSubjectSubTypeComboBoxButton;
        private DevExpress.XtraEditors.ComboBoxEdit SubjectSubTypesComboBoxEdit;
        private DevExpress.XtraEditors.LabelControl labelControl14;
        private DevExpress.XtraEditors.LabelControl labelControl13;
        private DevExpress.XtraEditors.TextEdit SubjectSubTypeDocOtherTextEdit;
        private DevExpress.XtraEditors.DateEdit SubjectSubTypeDocDateDateEdit;
        private DevExpress.XtraEditors.LabelControl labelControl11;
        private DevExpress.XtraEditors.LabelControl labelControl12;
        private DevExpress.XtraEditors.TextEdit SubjectSubTypeDocNumberTextEdit;
        private DevExpress.XtraEditors.RadioGroup SubjectSubTypesDocTypesRadioGroup;
        private DevExpress.XtraEditors.DateEdit PowerAttorneyDateEndEdit;
        private DevExpress.XtraEditors.LabelControl labelControl15;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.TextEdit PostNameTextEdit;
        private DevExpress.XtraEditors.LabelControl TokenNameLabel;
        private DevExpress.XtraEditors.LabelControl labelControl17;
        private DevExpress.XtraEditors.TextEdit FiscalCodeTextEdit;
    }
}
