/*
 * Shows a document name and lets the user pick a certificate. It then stamps the PDF with a
 * visible signature description and hands the signed bytes to the caller's PostSignedAction. The
 * form closes with OK only when that callback returns true; a false result leaves it open, and
 * errors are shown as messages.
 */
using CAClient.Helpers;
using CommonLib.Common;
using CommonLib.Dto;
using DevExpress.XtraEditors;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace CAClient
{
    /// <summary>
    /// Подписание документа (PDF) сертификатом пользователя; подписанный документ передается в PostSignedAction.
    /// </summary>
    public partial class DocSigningForm : XtraForm
    {
        private readonly byte[] _pdfBytes;
        private readonly PostSignedAction _postSignedAction;
        private readonly DocumentRegistryDto _documentRegistryDto;
        private readonly CertificateDto _certificateDto;
        /// <summary>
        /// Limits which certificates the picker offers; MainForm passes just the serial of the
        /// certificate being acted on.
        /// </summary>
        private readonly string[] _serialNumbers;

        public DocSigningForm(ClientDto clientDto, byte[] pdfBytes, PostSignedAction postSignedAction, string docName,
                              DocumentRegistryDto documentRegistryDto, CertificateDto certificateDto, string[] serialNumbers)
        {
            InitializeComponent();
            _pdfBytes = pdfBytes;
            _postSignedAction = postSignedAction;
            _documentRegistryDto = documentRegistryDto;
            _certificateDto = certificateDto;
            _serialNumbers = serialNumbers;
            DocNameLabelControl.Text = docName;
        }

        private async void OKSimpleButton_Click(object sender, EventArgs e)
        {
            try
            {
                X509Certificate2 certificate = SignHelper.LetUserChooseCertificate(_serialNumbers);
                if (certificate == null)
                {
                    Utils.MessageBoxWarning("Вы не выбрали сертификат. Действие отменено.");
                    return;
                }

                // Built from the chosen certificate: subject simple name, serial number and
                // validity dates as dd.MM.yyyy, one item per line.
                string description = $"Документ подписан электронной подписью\n{certificate.GetNameInfo(X509NameType.SimpleName, false)}\n" +
                                     $"Сертификат {certificate.SerialNumber}\nДействителен с {certificate.NotBefore:dd.MM.yyyy} по {certificate.NotAfter:dd.MM.yyyy}";
                byte[] pdfSignedBytes = PdfSignerHelper.Sign(_pdfBytes, certificate, description);

                // The callback also gets the serial of the token holding the chosen certificate,
                // which is null when no connected reader holds it.
                if (await _postSignedAction(pdfSignedBytes, _certificateDto, _documentRegistryDto, MainForm.GetTokenSerialNumber(certificate), certificate))
                    DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                Utils.MessageBoxError(ex.GetAllErrorMessages());
            }
        }
    }
}
