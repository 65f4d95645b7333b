/*
 * Shows a dialog where the user picks a reason to revoke or suspend one certificate, checks the
 * input and then builds a statement request for the server. The constructor loads the reason list.
 * The reason handler switches the button caption and the days field. The OK handler sends the
 * request, gets back a PDF and opens DocSigningForm on it. After the document is signed,
 * DocSigningForm calls PostSignedAction, which builds the revocation request from the values
 * stored by the OK handler. It then hands that request to the action the caller supplied.
 */
using CAClient.Properties;
using CommonLib;
using CommonLib.Common;
using CommonLib.Dto;
using CommonLib.Dto.Request;
using CommonLib.Dto.Result;
using CommonLib.Enums;
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows.Forms;




namespace CAClient
{
    public partial class CertificateRevocationForm : XtraForm
    {
        /// <summary>
        /// Supplied by the caller and invoked only from PostSignedAction, so the form itself never
        /// performs the revocation.
        /// </summary>
        private RevokeCertificateAction _revokeCertificateAction;
        private readonly ClientDto _clientDto;
        private CertificateDto _currentCertRow;
        /// <summary>
        /// Written by OKButton_Click before DocSigningForm opens and read back in PostSignedAction,
        /// so both steps share the same reason, comment and day count.
        /// </summary>
        private CreateStatementForRevokeResumeCertificateReportRequestDto _reportRequestDto;

        public CertificateRevocationForm(ClientDto clientDto, CertificateDto currentCertRow,
                                         RevokeCertificateAction revokeCertificateAction)
        {
            InitializeComponent();
            IconOptions.Icon = Resources.AppIcon;

            try
            {
                _clientDto = clientDto;
                _currentCertRow = currentCertRow;
                _revokeCertificateAction = revokeCertificateAction;
                SerialNumberTextEdit.Text = currentCertRow.SerialNumber;
                // The days field stays disabled until the suspension reason is chosen in the
                // reason handler.
                PausedDaysTextEdit.Enabled = false;
                
                FillRevocationCausesComboBoxEdit();
            }
            catch (Exception ex)
            {
                // A failure here is only reported; the form is still built and can be shown.
                Utils.MessageBoxError(ex.GetAllErrorMessages());
            }
        }

        /// <summary>
        /// Offers exactly four reasons, each keyed by its enum value cast to int and labelled by
        /// its description attribute. The lookup's ValueMember "Id" therefore makes EditValue that
        /// int.
        /// </summary>
        private void FillRevocationCausesComboBoxEdit()
        {
            List<LookupComboBoxItem> itemSource = new List<LookupComboBoxItem>();

            RevocationReasons[] revocationReasonsForShowValues = new RevocationReasons[]
            {
                RevocationReasons.PVNotSaveTokenPassword,
                RevocationReasons.LostTokenWithDeletablePIN,
                RevocationReasons.InaccurateDataInCertificate,
                RevocationReasons.CertificateSuspension
            };
            foreach (RevocationReasons enumValue in revocationReasonsForShowValues)
            {
                LookupComboBoxItem itemValue = new LookupComboBoxItem((int)enumValue, enumValue.DescriptionAttr());
                itemSource.Add(itemValue);
            }
            RevocationReasonsComboBoxEdit.Properties.DataSource = itemSource;
        }

        /// <summary>
        /// Runs as async void, so the outer catch is the only place that reports errors from the
        /// server call or the signing dialog.
        /// </summary>
        private async void OKButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (!_currentCertRow.IsCertificateWrittenToSmartCard)
                {
                    Utils.MessageBoxWarning("Сертификат не записан на смарт-карту(токен). Приостановка/отзыв данного сертификата невозможна.");
                    return;
                }

                if (RevocationReasonsComboBoxEdit.EditValue is null)
                {
                    Utils.MessageBoxWarning("Выберите причину отзыва/приостановки сертификата.");
                    return;
                }

                // Suspension needs a day count. Every other reason needs the user to confirm,
                // because revocation cannot be undone.
                RevocationReasons revocationReason = (RevocationReasons)RevocationReasonsComboBoxEdit.EditValue;
                int? pausedDays = null;
                if (revocationReason == RevocationReasons.CertificateSuspension)
                {
                    if (string.IsNullOrWhiteSpace(PausedDaysTextEdit.Text))
                    {
                        Utils.MessageBoxWarning("Введите кол-во дней, на которые приостанавливается сертификат.");
                        return;
                    }
                    // The field mask allows one to three digits, so a value that parses is at most
                    // 999. For example, "9" is rejected below, while "15" gives pausedDays = 15.
                    if (!int.TryParse(PausedDaysTextEdit.Text, out int pausedDaysTemp))
                    {
                        Utils.MessageBoxWarning("Введите кол-во дней, на которые приостанавливается сертификат.");
                        return;
                    }
                    pausedDays = pausedDaysTemp;
                    if (pausedDays < 10)
                    {
                        Utils.MessageBoxWarning("Приостановление сертификата возможно не менее чем на 10 дней.");
                        return;
                    }
                }
                else
                {
                    if (!Utils.MessageBoxConfirmation("ВНИМАНИЕ: Процедуру отзыва сертификата нельзя обратить!" + "\r\nПосле отзыва сертификат перестанет быть действительным."))
                        return;
                }

                try
                {
                    // The form stays locked while waiting for the server and while the signing
                    // dialog is open. The finally block unlocks it on every path, including the
                    // early return for an office visit.
                    Utils.LockForm(this, true);
                    _reportRequestDto = new CreateStatementForRevokeResumeCertificateReportRequestDto()
                    {
                        RevokeResumeAction = RevokeResumeActions.RevokeCertificate,
                        Reason = revocationReason,
                        Cause = RevocationReasonCommentMemoEdit.Text,
                        PausedDays = pausedDays,
                        CertificateId = _currentCertRow.Id
                    };
                    CreateDocumentRegistryReportPdfResultDto result = await RestUtils.CreateStatementForRevokeResumeCertificateReport(_reportRequestDto);
                    if (result.IsNeedToVisitCAOffice)
                    {
                        Utils.MessageBoxWarning("Вам необходимо обратиться в УЦ для приостановки/отзыва сертификата.");
                        return;
                    }

                    string docName = "Заявление на ";
                    // The document title gets a suspension or an annulment suffix, chosen by the
                    // same reason check used above.
                    docName += revocationReason == RevocationReasons.CertificateSuspension ? "приостановление действия сертификата" : "аннулирование сертификата";
                    string[] serialNumbers = { _currentCertRow.SerialNumber };
                    using (DocSigningForm docSigningForm = new DocSigningForm(_clientDto, result.ReportPdfBytes, PostSignedAction, docName, result.DocumentRegistryDto,
                                                                              _currentCertRow, serialNumbers))
                    {
                        // This dialog closes only when signing ends with OK; otherwise it stays
                        // open so the user can try again.
                        if (docSigningForm.ShowDialog() == DialogResult.OK)
                        {
                            Close();
                        }
                    }

                }
                finally
                {
                    Utils.LockForm(this, false);
                }
            }
            catch (Exception ex)
            {
                Utils.MessageBoxError(ex.GetAllErrorMessages());
            }
        }

        /// <summary>
        /// Callback that DocSigningForm invokes with the signed PDF. It relies on
        /// _reportRequestDto, which OKButton_Click set before opening that dialog. The request uses
        /// the local time at the moment of signing as its date.
        /// </summary>
        private Task<bool> PostSignedAction(byte[] pdfSignedBytes, CertificateDto certificateDto,
                                            DocumentRegistryDto documentRegistryDto, string tokenSerialNumber,
                                            X509Certificate2 selectedCertificate)
        {
            CertificateRevocationRequestDto certRevocationDto = new CertificateRevocationRequestDto()
            {
                RevocationDate = DateTime.Now,
                RevocationReason = _reportRequestDto.Reason,
                RevocationReasonComment = _reportRequestDto.Cause,
                SerialNumber = _currentCertRow.SerialNumber,
                PausedDays = _reportRequestDto.PausedDays,
                PdfSignedBytes = pdfSignedBytes,
                DocumentRegistryDto = documentRegistryDto
            };

            return _revokeCertificateAction.Invoke(_currentCertRow, certRevocationDto, selectedCertificate);
        }

        /// <summary>
        /// A null selection only resets the caption and returns, leaving the days field as it was.
        /// </summary>
        private void RevocationReasonsComboBoxEdit_Properties_EditValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (RevocationReasonsComboBoxEdit.EditValue is null)
                {
                    OKSimpleButton.Text = "Отозвать";
                    return;
                }
                
                RevocationReasons revocationReason = (RevocationReasons)RevocationReasonsComboBoxEdit.EditValue;
                OKSimpleButton.Text = revocationReason == RevocationReasons.CertificateSuspension ? "Приостановить" : "Отозвать";
                PausedDaysTextEdit.Enabled = revocationReason == RevocationReasons.CertificateSuspension;
                // Leaving suspension clears the day count. Entering it with an empty field
                // pre-fills 10, the minimum that OKButton_Click accepts.
                if (!PausedDaysTextEdit.Enabled)
                    PausedDaysTextEdit.Clear();
                else if (string.IsNullOrWhiteSpace(PausedDaysTextEdit.Text))
                    PausedDaysTextEdit.Text = "10";
            }
            catch (Exception ex)
            {
                Utils.MessageBoxError(ex.GetAllErrorMessages());
            }
        }
    }
}
