/*
 * Shows a client's data from a ClientDto in editors that are mostly read-only. The user picks a
 * smart-card reader, can confirm the email address, and then the form builds a SubjectDto and
 * passes it with the reader name to the injected delegate. The constructor fills the lookup lists
 * and then loads the fields. The Shown handler lists the readers and preselects the one it was
 * given. Email edits reset the confirmation flag, and leaving the email field asks the server
 * whether the address is already confirmed. The IsEMailConfirmed property is shared state: it
 * drives the confirmed label, the confirm button and the final check in OKButton_Click.
 */
using CAClient.Properties;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using CommonLib;
using System.Threading.Tasks;
using CommonLib.Common;
using SmartCardLib;
using CryptoAPILib;
using CommonLib.Dto;
using CommonLib.Enums;

namespace CAClient
{
    public partial class CertificateRequestForm : XtraForm
    {
        #region Fields

        /// <summary>
        /// Awaited by OKButton_Click with the built SubjectDto and the chosen reader name. Only a
        /// true result sets DialogResult to OK and closes the dialog.
        /// </summary>
        private CreateKeyPairAndCSRAction _createKeyPairAndCSRAction;

        /// <summary>
        /// Backing field only. Assign through IsEMailConfirmed so the label and the confirm button
        /// stay in step.
        /// </summary>
        private bool _isEMailConfirmed;

        /// <summary>
        /// Source of the initial field values. OKButton_Click also reads OrgSubdivision and
        /// SubjectSubTypeId from it directly, since no editor holds them.
        /// </summary>
        private ClientDto _clientDto;

        /// <summary>
        /// Reader name the Shown handler tries to preselect. If it is missing from the listed
        /// readers, the user gets a warning and nothing is selected.
        /// </summary>
        private string _mainCardReader;

        #endregion

        #region Constructors

        /// <summary>
        /// InitializeComponent must run first because every later call touches controls.
        /// FillSubjectSubTypesComboBoxEdit must run before LoadFieldsFromClientDto, which selects
        /// index 0 only when the combo already holds an item.
        /// </summary>
        public CertificateRequestForm(CreateKeyPairAndCSRAction createKeyPairAndCSRAction, 
            ClientDto clientDto, string cardReader)
        {
            this.InitializeComponent();

            _clientDto = clientDto;

            _createKeyPairAndCSRAction = createKeyPairAndCSRAction;

            _mainCardReader = cardReader;

            this.IconOptions.Icon = Resources.AppIcon;            

            // Hides the confirmed label and recomputes the confirm button. While the email text is
            // still empty, the button ends up disabled.
            this.IsEMailConfirmed = false;

            this.FillPassportTypesComboBoxEdit();

            this.FillSubjectSubTypesComboBoxEdit();

            this.LoadFieldsFromClientDto();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Every assignment, even of the same value, updates the label visibility and re-evaluates
        /// whether the confirm button is enabled.
        /// </summary>
        private bool IsEMailConfirmed
        {
            get
            {
                return _isEMailConfirmed;
            }

            set
            {
                _isEMailConfirmed = value;

                EMailConfirmedLabel.Visible = _isEMailConfirmed;

                ValidateConfirmEMailButton();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The Id of each item is the enum's int value, which matches the lookup's ValueMember
        /// "Id". This lets LoadFieldsFromClientDto select an entry by assigning
        /// (int)PassportTypeId.
        /// </summary>
        private void FillPassportTypesComboBoxEdit()
        {
            var passportTypesLookupItems = new List<LookupComboBoxItem>();

            foreach (PassportTypes value in Enum.GetValues(typeof(PassportTypes)))
            {
                if (value == PassportTypes.None)
                {
                    continue;
                }

                passportTypesLookupItems.Add(
                    new LookupComboBoxItem()
                    {
                        Id = (int)value,

                        Name = value.DescriptionAttr()
                    });
            }

            this.PassportTypesComboBoxEdit.Properties.DataSource = passportTypesLookupItems;
        }

        /// <summary>
        /// At most one item is ever added: the description of the client's own sub-type. With None
        /// the list stays empty, and the editor is locked with its drop-down button hidden.
        /// </summary>
        private void FillSubjectSubTypesComboBoxEdit()
        {
            if (_clientDto.SubjectSubTypeId != SubjectSubTypes.None)
            {
                this.SubjectSubTypesComboBoxEdit.Properties.Items.Add(_clientDto.SubjectSubTypeId.DescriptionAttr());

                return;
            }

            this.SubjectSubTypesComboBoxEdit.Properties.ReadOnly = true;

            this.SubjectSubTypesComboBoxEdit.Properties.Buttons[0].Visible = !this.SubjectSubTypesComboBoxEdit.Properties.ReadOnly;
        }

        /// <summary>
        /// Clearing the items before refilling keeps repeated refreshes free of duplicates. A null
        /// reader list leaves the combo empty, and the CardNative instance is disposed after
        /// listing.
        /// </summary>
        private void RefreshCardReaders()
        {
            using (CardNative cardNative = new CardNative())
            {
                string[] readers = cardNative.ListReaders();

                this.CardReadersComboBox.Properties.Items.Clear();

                if (readers != null)
                {
                    foreach (string reader in readers)
                    {
                        this.CardReadersComboBox.Properties.Items.Add(reader);
                    }
                }
            }
        }

        /// <summary>
        /// With no selection or blank text the label is emptied. If GetTokenName fails, the error
        /// is logged and shown, and the label keeps its previous text.
        /// </summary>
        private void RefreshTokenNameLabel()
        {
            try
            {
                if (this.CardReadersComboBox.SelectedIndex == -1 || string.IsNullOrWhiteSpace(this.CardReadersComboBox.Text))
                {
                    this.TokenNameLabel.Text = string.Empty;

                    return;
                }

                var cardReaderName = this.CardReadersComboBox.Text;

                this.TokenNameLabel.Text = CryptoAPILib.CryptoAPI.GetTokenName(cardReaderName);
            }
            catch (Exception ex)
            {
                var errorMsg = $"Ошибка обращения к устройству чтения смарт-карты(токена): " + ex.GetAllErrorMessages();

                CommonObject.WriteLog(errorMsg);

                Utils.MessageBoxError(errorMsg);
            }
        }

        private void LoadFieldsFromClientDto()
        {
            this.LastNameTextEdit.Text = _clientDto.LastName;

            this.FirstNameTextEdit.Text = _clientDto.FirstName;

            this.MiddleNameTextEdit.Text = _clientDto.MiddleName;            

            this.PassportSerialTextEdit.Text = _clientDto.PassportSerial;

            this.PassportNumberTextEdit.Text = _clientDto.PassportNumber;

            // Cast to int so the value matches the int Id of the lookup items.
            this.PassportTypesComboBoxEdit.EditValue = (int)_clientDto.PassportTypeId;

            this.PassportIssuedByTextEdit.Text = _clientDto.PassportIssuedBy;

            this.PassportIssuedOnDateEdit.EditValue = _clientDto.PassportIssuedOn;

            // The email comes from the current authentication result, not from the ClientDto.
            this.EMailTextEdit.Text = RestUtils.AuthResult.GetUserEmail();            

            this.IsJuridicalSubjectTypeCheckBox.Checked = _clientDto.SubjectTypeId == SubjectTypes.Juridical;

            if (this.IsJuridicalSubjectTypeCheckBox.Checked)
            {
                this.OrgRegNumberTextEdit.Text = _clientDto.OrgRegNumber;

                this.FiscalCodeTextEdit.Text = _clientDto.FiscalCode;

                this.OrgNameTextEdit.Text = _clientDto.OrgName;

                this.PostNameTextEdit.Text = _clientDto.Post?.Name;

                // The index is the enum value minus one, so value 1 selects the first item and
                // value 2 the second; a value of 0 gives -1, which means no selection.
                // OKButton_Click reverses this with +1.
                this.AuthorityTypesRadioGroup.SelectedIndex = (int)_clientDto.AuthorityTypeId - 1;

                // Power-of-attorney details are loaded only for that authority type; otherwise
                // those editors stay empty.
                if (_clientDto.AuthorityTypeId == AuthorityTypes.PowerAttorney)
                {
                    this.PowerAttorneyNumberTextEdit.Text = _clientDto.PowerAttorneyNumber;

                    this.PowerAttorneyDateBeginEdit.EditValue = _clientDto.PowerAttorneyDateBegin;

                    this.PowerAttorneyDateEndEdit.EditValue = _clientDto.PowerAttorneyDateEnd;
                }

                // Juridical clients cannot change or clear the special legal status.
                this.SubjectSubTypesComboBoxEdit.Properties.ReadOnly = true;

                this.SubjectSubTypesComboBoxEdit.Properties.Buttons[0].Visible = !this.SubjectSubTypesComboBoxEdit.Properties.ReadOnly;

                this.ClearSubjectSubTypeComboBoxButton.Enabled = false;
            }
            else
            {
                // Selects the single item added by FillSubjectSubTypesComboBoxEdit, if one exists.
                if (_clientDto.SubjectSubTypeId != SubjectSubTypes.None && this.SubjectSubTypesComboBoxEdit.Properties.Items.Count > 0)
                {
                    this.SubjectSubTypesComboBoxEdit.SelectedIndex = 0;
                }

                // Same minus-one mapping as the authority radio group: document type 1 gives index
                // 0.
                this.SubjectSubTypesDocTypesRadioGroup.SelectedIndex = (int)_clientDto.SubjectSubTypeDocTypeId - 1;

                this.SubjectSubTypeDocNumberTextEdit.Text = _clientDto.SubjectSubTypeDocNumber;

                this.SubjectSubTypeDocDateDateEdit.EditValue = _clientDto.SubjectSubTypeDocDate;

                this.SubjectSubTypeDocOtherTextEdit.Text = _clientDto.SubjectSubTypeDocOtherText;
            }
        }

        private void RefreshCardReadersButton_Click(object sender, EventArgs e)
        {
            this.RefreshCardReaders();

            this.RefreshTokenNameLabel();
        }

        private async void OKButton_Click(object sender, EventArgs e)
        {
            // Text values are trimmed. SubjectSubTypeId comes from the ClientDto unless the combo
            // was cleared with the X button, which yields None. AuthorityTypeId adds one to the
            // radio index, so no selection (-1) becomes 0. The power-of-attorney values are taken
            // as the editors hold them, whatever the subject type.
            var subjectDto = new SubjectDto()
            {
                LastName = this.LastNameTextEdit.Text.Trim(),

                FirstName = this.FirstNameTextEdit.Text.Trim(),

                MiddleName = this.MiddleNameTextEdit.Text.Trim(),

                PassportSerial = this.PassportSerialTextEdit.Text.Trim(),

                PassportNumber = this.PassportNumberTextEdit.Text.Trim(),

                PassportTypeId = this.PassportTypesComboBoxEdit.EditValue == null ? PassportTypes.None : (PassportTypes)this.PassportTypesComboBoxEdit.EditValue,

                PassportIssuedBy = this.PassportIssuedByTextEdit.Text.Trim(),

                PassportIssuedOn = this.PassportIssuedOnDateEdit.DateTime,

                EMail = this.EMailTextEdit.Text.Trim(),

                SubjectTypeId = this.IsJuridicalSubjectTypeCheckBox.Checked ? SubjectTypes.Juridical : SubjectTypes.Physical,

                // юр. лицо
                OrgRegNumber = this.IsJuridicalSubjectTypeCheckBox.Checked ? this.OrgRegNumberTextEdit.Text.Trim() : null,

                OrgName = this.IsJuridicalSubjectTypeCheckBox.Checked ? this.OrgNameTextEdit.Text.Trim() : null,

                OrgSubdivision = this.IsJuridicalSubjectTypeCheckBox.Checked ? _clientDto.OrgSubdivision : null,

                // спец.правовые статусы
                SubjectSubTypeId = this.SubjectSubTypesComboBoxEdit.EditValue == null ? SubjectSubTypes.None : _clientDto.SubjectSubTypeId,

                AuthorityTypeId = (AuthorityTypes)(this.AuthorityTypesRadioGroup.SelectedIndex + 1),

                PowerAttorneyNumber = this.PowerAttorneyNumberTextEdit.Text,

                PowerAttorneyDateBegin = (DateTime?)this.PowerAttorneyDateBeginEdit.EditValue,

                PowerAttorneyDateEnd = (DateTime?)this.PowerAttorneyDateEndEdit.EditValue
            };

            // An empty email is allowed only after the user agrees; a non-empty one must be
            // well-formed and confirmed. Because of this order, cancelling the prompt skips the
            // later checks.
            if (string.IsNullOrEmpty(subjectDto.EMail) && 
                !Utils.MessageBoxConfirmation("Оставив контактный адрес электронной почты незаполненным, Вы не сможете получать уведомления об истечении срока сертификата. Продолжить?"))
            {
                return;
            }

            if (!string.IsNullOrEmpty(subjectDto.EMail) && !Utils.IsEMailAddressValid(subjectDto.EMail))
            {
                Utils.MessageBoxWarning("Введите корректный адрес электронной почты!");

                return;
            }

            if (!string.IsNullOrEmpty(subjectDto.EMail) && !this.IsEMailConfirmed)
            {
                Utils.MessageBoxWarning("Подтвердите адрес электронной почты!");

                return;
            }

            // The combo text is used as the reader name, so an empty selection stops here.
            string cardReader = this.CardReadersComboBox.Text;

            if (string.IsNullOrEmpty(cardReader))
            {
                Utils.MessageBoxWarning("Выберите смарт-карту.");

                return;
            }

            try
            {
                // The form stays locked while the delegate runs. The finally block unlocks it
                // whether the delegate returns true, false or throws.
                Utils.LockForm(this, true);

                // A false result leaves the dialog open so the user can retry.
                if (await _createKeyPairAndCSRAction(subjectDto, cardReader))
                {
                    this.DialogResult = DialogResult.OK;
                }
            }
            finally
            {
                Utils.LockForm(this, false);
            }
        }

        /// <summary>
        /// An empty reader list selects nothing and shows no warning. Only a non-empty list without
        /// the expected reader triggers the warning.
        /// </summary>
        private void CertificateRequestForm_Shown(object sender, EventArgs e)
        {
            try
            {
                this.RefreshCardReaders();

                if (this.CardReadersComboBox.Properties.Items.Count > 0)
                {
                    var mainCardReaderIndex = this.CardReadersComboBox.Properties.Items.IndexOf(_mainCardReader);

                    if (mainCardReaderIndex >= 0)
                    {
                        this.CardReadersComboBox.SelectedIndex = mainCardReaderIndex;
                    }
                    else
                    {
                        Utils.MessageBoxWarning($"В списке смарт-карт не найдено устройство \"{_mainCardReader}\". Обновите список смарт-карт.");
                    
                        this.CardReadersComboBox.SelectedIndex = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.MessageBoxError(ex.GetAllErrorMessages());
            }
        }

        private void ConfirmEMailButton_Click(object sender, EventArgs e)
        {
            ConfirmEMail();
        }

        /// <summary>
        /// The email is trimmed and lowercased, the same normalisation CheckIsEmailValidated uses.
        /// The word for "correct" is added to the warning only when some text was entered. The
        /// server returns a confirmation id, and the email counts as confirmed only if
        /// ConfirmationForm closes with OK.
        /// </summary>
        private async void ConfirmEMail()
        {
            try
            {
                string email = this.EMailTextEdit.Text.Trim().ToLower();

                if (!Utils.IsEMailAddressValid(email))
                {
                    Utils.MessageBoxWarning($"Введите {(string.IsNullOrEmpty(email) ? "" : "корректный ")}адрес электронной почты!");

                    return;
                }

                // Already confirmed addresses skip the server request.
                if (this.IsEMailConfirmed)
                {
                    return;
                }

                Guid confirmationId = await RestUtils.AddConfirmation(email);

                using (var confirmationForm = new ConfirmationForm(email, confirmationId))
                {
                    this.IsEMailConfirmed = confirmationForm.ShowDialog() == DialogResult.OK;
                }
            }
            catch (Exception exc)
            {
                Utils.MessageBoxError($"Ошибка запроса на подтверждение email клиента: {exc.GetAllErrorMessages()}");
            }
        }        

        /// <summary>
        /// Any edit, including the text set during loading, drops the confirmation, so a changed
        /// address must be confirmed again.
        /// </summary>
        private void EMailTextEdit_EditValueChanged(object sender, EventArgs e)
        {
            this.IsEMailConfirmed = false;

            ValidateConfirmEMailButton();
        }        

        /// <summary>
        /// After the user leaves the field, the server is asked whether this address is already
        /// confirmed. This can turn IsEMailConfirmed on without running the confirmation dialog.
        /// </summary>
        private async void EMailTextEdit_Validated(object sender, EventArgs e)
        {
            await CheckIsEmailValidated();
        }

        private async Task CheckIsEmailValidated()
        {
            try
            {
                var isEMailConfirmed = await RestUtils.GetIsEmailConfirmed(this.EMailTextEdit.Text.Trim().ToLower());

                this.IsEMailConfirmed = isEMailConfirmed;

                ValidateConfirmEMailButton();
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the confirmation state keeps its current value.
                CommonObject.WriteLog($"Ошибка проверки подтверждения email пользователя: {ex.GetAllErrorMessages()}");
            }
        }

        /// <summary>
        /// The button is enabled only for a non-empty, well-formed address that is not yet
        /// confirmed.
        /// </summary>
        private void ValidateConfirmEMailButton()
        {
            var email = this.EMailTextEdit.Text.Trim();

            var isEMailValid = !string.IsNullOrEmpty(email) && Utils.IsEMailAddressValid(email);

            this.ConfirmEMailButton.Enabled = isEMailValid && !this.IsEMailConfirmed;
        }

        private void ClearSubjectSubTypeComboBoxButton_Click(object sender, EventArgs e)
        {
            // A null EditValue makes OKButton_Click send SubjectSubTypes.None.
            this.SubjectSubTypesComboBoxEdit.EditValue = null;
        }

        private void CardReadersComboBoxEdit_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each reader change queries the new device for its token name.
            this.RefreshTokenNameLabel();
        }

        #endregion
    }
}
