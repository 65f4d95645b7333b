/*
 * Runs the main window after sign-in. It loads the signed-in user's CA client record and
 * certificates from the server, marks which certificates sit on connected smart cards, and drives
 * requesting, writing, revoking, resuming and checking certificates. Every button handler goes
 * through RunAction, which locks the form, shows errors and closes the window once the session has
 * expired. Most actions end with RefreshData, which rebuilds the grid and _certificates together.
 * RefreshCardReaders must run before RefreshData because its token lookup reads the reader list.
 */
using CAClient.Helpers;
using CAClient.Properties;
using CommonLib;
using CommonLib.Common;
using CommonLib.Dto;
using CommonLib.Dto.Request;
using CommonLib.Dto.Result;
using CommonLib.Enums;
using CryptoAPILib;
using DevExpress.XtraEditors;
using KeycloakAuth;
using CardNative = SmartCardLib.CardNative;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CAClient
{
    /// <summary>
    /// Главное окно: данные клиента, его сертификаты и действия с ними и с токеном.
    /// </summary>
    public partial class MainForm : XtraForm
    {
        /// <summary>
        /// Set by RefreshData and null until the first successful load; passed to the request,
        /// revocation and signing forms.
        /// </summary>
        private ClientDto _clientDto;
        /// <summary>
        /// Kept in the same order as the grid rows so that a row index picks the matching entry.
        /// </summary>
        private List<CertificateDto> _certificates = new List<CertificateDto>();

        public MainForm(AuthResult authResult)
        {
            InitializeComponent();
            Text = Const.APP_CAPTION;
            IconOptions.Icon = Resources.AppIcon;
            Utils.AppCaption = Const.APP_CAPTION;
            // Library logging is routed here before the Shown handler makes card and server calls
            // that pass CommonObject.WriteLog on.
            CommonObject.WriteLog = WriteLog;
            RestUtils.AuthResult = authResult;
            // RestUtils holds the auth result and this form in static members; the session caption
            // method reads RestUtils.AuthResult.
            RestUtils.MainForm = this;
            UserStatusLabel.Text = authResult.GetUserEmail();
            UpdateSessionEndTimeStatusBarItemCaption();
            // Runs on every start; the thumbprint check inside keeps repeated starts from adding
            // duplicate copies.
            InstallCACertificates();
        }

        /// <summary>
        /// Время окончания сессии в строке состояния
        /// </summary>
        public void UpdateSessionEndTimeStatusBarItemCaption()
        {
            // Shows the expiry message instead of a time once the session has ended; RunAction
            // calls this when the server reports an expired session.
            SessionEndTimeStatusLabel.Text = RestUtils.AuthResult.IsSessionExpired
                ? SessionExpiredException.MESSAGE_DEFAULT
                : $"Сессия до {RestUtils.AuthResult.SessionEndTime:dd.MM.yyyy HH:mm:ss}";
        }

        private static void WriteLog(string msg, bool isImportant = false, bool isClosingApp = false)
        {
            // Appends one timestamped line to a log file in the application's base directory.
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Const.APP_NAME + ".log"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {msg}{Environment.NewLine}");
        }

        /// <summary>
        /// Корневой и издающий сертификаты УЦ в хранилища пользователя, чтобы строились цепочки сертификатов клиента.
        /// </summary>
        private static void InstallCACertificates()
        {
            // The first resource certificate goes to the current user's trusted root store and the
            // second to the intermediate CA store, so chains of client certificates can be built.
            foreach (var pair in new[] { Tuple.Create(StoreName.Root, Resources.ROOT_PMR_CA), Tuple.Create(StoreName.CertificateAuthority, Resources.RALMETEC_ISSUER_CA) })
            {
                var store = new X509Store(pair.Item1, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                var certificate = new X509Certificate2(pair.Item2);
                // Matching by thumbprint leaves an already installed copy alone, so each store
                // holds at most one copy.
                if (store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false).Count == 0)
                    store.Add(certificate);
                store.Close();
            }
        }

        private async void MainForm_Shown(object sender, EventArgs e)
        {
            await RunAction(async () =>
            {
                // Readers are listed first because RefreshData looks for certificates on every
                // listed reader; the version check runs last, so a failed load skips it.
                RefreshCardReaders();
                await RefreshData();
                await CheckSoftVersion();
            });
        }

        /// <summary>
        /// Runs a user action; errors are shown, and an expired session closes the program.
        /// </summary>
        private async Task RunAction(Func<Task> action)
        {
            // Only a SessionExpiredException sets this flag; other errors are logged and shown,
            // and the window stays open.
            bool isSessionExpired = false;
            try
            {
                // The form is locked for the whole awaited action and unlocked in finally even
                // when the action throws.
                Utils.LockForm(this, true);
                await action();
            }
            catch (SessionExpiredException ex)
            {
                UpdateSessionEndTimeStatusBarItemCaption();
                Utils.MessageBoxWarning(ex.Message);
                isSessionExpired = true;
            }
            catch (Exception ex)
            {
                WriteLog(ex.GetAllErrorMessages());
                Utils.MessageBoxError(ex.GetAllErrorMessages());
            }
            finally
            {
                Utils.LockForm(this, false);
            }
            // Closing happens after finally has unlocked the form, and only after the user has
            // dismissed the expiry warning.
            if (isSessionExpired)
                Close();
        }

        private async Task CheckSoftVersion()
        {
            SoftVersionDto softVersion = await RestUtils.GetSoftVersion(Const.APP_NAME);
            Version current = Assembly.GetExecutingAssembly().GetName().Version;
            if (softVersion != null && Version.TryParse(softVersion.Version, out Version available) && available > current)
                Utils.MessageBoxInformation($"Доступна новая версия программы {available} (установлена {current}).\r\nСкачать: {Const.APP_LINK_URL}");
        }

        private async Task RefreshData()
        {
            // A missing client throws, and RunAction reports it. In that case _clientDto becomes
            // null while the grid and _certificates keep their previous contents.
            _clientDto = await RestUtils.GetClientByUserId(RestUtils.AuthResult.GetUserId());
            if (_clientDto == null)
                throw new Exception("Клиент УЦ для данного пользователя не найден.");
            ClientLabelControl.Text = $"{_clientDto.FIO}    {_clientDto.Email}";
            _certificates = (await RestUtils.GetCertificates(_clientDto.Id)).ToList();
            // The CA does not say where a certificate is kept: it counts as written when a connected token holds it.
            var onTokens = new HashSet<string>(CardReadersComboBoxEdit.Properties.Items.Cast<string>()
                .SelectMany(reader => CryptoAPI.GetCertificates(reader, CommonObject.WriteLog))
                .Select(certificate => Utils.NormalizeHexString(certificate.SerialNumber)));
            // The grid is rebuilt from scratch in the order of _certificates, which keeps row
            // indexes aligned with that list.
            CertificatesGridView.Rows.Clear();
            foreach (CertificateDto certificate in _certificates)
            {
                // A certificate without a serial number is always shown as not written. Otherwise
                // both serials pass through Utils.NormalizeHexString, so both sides are compared
                // in the same normalized form.
                certificate.IsCertificateWrittenToSmartCard = certificate.SerialNumber != null && onTokens.Contains(Utils.NormalizeHexString(certificate.SerialNumber));
                CertificatesGridView.Rows.Add(certificate.RequestId, certificate.SerialNumber, certificate.CommonName,
                    CertificateHelper.GetCertificateClientStatusSimpleName(certificate.CertificateClientStatus),
                    certificate.NotBefore?.ToString("dd.MM.yyyy"), certificate.NotAfter?.ToString("dd.MM.yyyy"),
                    certificate.IsCertificateWrittenToSmartCard ? "Да" : "Нет");
            }
        }

        private void RefreshCardReaders()
        {
            // CardNative is disposed as soon as the reader names are copied into the combo box.
            using (var cardNative = new CardNative())
            {
                CardReadersComboBoxEdit.Properties.Items.Clear();
                foreach (string reader in cardNative.ListReaders())
                    CardReadersComboBoxEdit.Properties.Items.Add(reader);
            }
            // The first reader is preselected; with no readers the selection stays empty and
            // SelectedCardReader throws.
            if (CardReadersComboBoxEdit.Properties.Items.Count > 0)
                CardReadersComboBoxEdit.SelectedIndex = 0;
        }

        private CertificateDto SelectedCertificate
        {
            get
            {
                // No current row gives -1. An index outside _certificates throws a message that
                // RunAction shows, so handlers need no check of their own.
                int index = CertificatesGridView.CurrentRow?.Index ?? -1;
                if (index < 0 || index >= _certificates.Count)
                    throw new Exception("Выберите сертификат в списке.");
                return _certificates[index];
            }
        }

        private string SelectedCardReader
        {
            get
            {
                // The combo box text is the selected reader name; empty means no reader was listed
                // or chosen.
                if (string.IsNullOrEmpty(CardReadersComboBoxEdit.Text))
                    throw new Exception("Выберите смарт-карту.");
                return CardReadersComboBoxEdit.Text;
            }
        }

        private async void RefreshSimpleButton_Click(object sender, EventArgs e)
        {
            await RunAction(async () =>
            {
                RefreshCardReaders();
                await RefreshData();
            });
        }

        private async void RequestCertificateSimpleButton_Click(object sender, EventArgs e)
        {
            await RunAction(async () =>
            {
                // SelectedCardReader is read before the dialog opens, so with no reader the action
                // stops at the error message. The list is reloaded after the dialog closes,
                // whatever its result.
                new CertificateRequestForm(CreateKeyPairAndCSR, _clientDto, SelectedCardReader).ShowDialog();
                await RefreshData();
            });
        }

        /// <summary>
        /// Passed to CertificateRequestForm as its callback. It builds the key pair and request on
        /// the given reader, sends them through RestUtils.AddCertificateRequestToCA, and returns
        /// false when no request number above zero comes back.
        /// </summary>
        private async Task<bool> CreateKeyPairAndCSR(SubjectDto subjectDto, string cardReader)
        {
            var certificateDto = new CertificateDto { CommonName = subjectDto.CommonName, EMail = subjectDto.EMail, SubjectDN = subjectDto.SubjectName };
            AddCertificateRequestToCAResultDto result = await CryptoAPI.CreateKeyPairAndCSR(cardReader, subjectDto, certificateDto, CommonObject.WriteLog, RestUtils.AddCertificateRequestToCA);
            if (result == null || result.RequestId <= 0)
                return false;
            Utils.MessageBoxInformation($"Запрос на сертификат отправлен в УЦ, номер запроса {result.RequestId}.");
            return true;
        }

        private async void WriteToTokenSimpleButton_Click(object sender, EventArgs e)
        {
            await RunAction(async () =>
            {
                // Both selections are read first, so a missing row or reader fails before any
                // server call.
                CertificateDto certificate = SelectedCertificate;
                string cardReader = SelectedCardReader;
                // The CA issues a pending request when it is pushed to the client.
                if (certificate.IsCertificateWrittenToSmartCard ||
                    certificate.CertificateClientStatus != CertificateClientStatuses.Issued && certificate.CertificateClientStatus != CertificateClientStatuses.UnderSubmission)
                    throw new Exception("Записать на смарт-карту можно только выданный и еще не записанный сертификат.");

                // Reaching this point means the certificate is not yet on a token and its status
                // is Issued or UnderSubmission. The server answer carries the certificate as
                // Base64.
                PushCertificateRequestResultDto pushed = await RestUtils.PushCertificateRequest(certificate.RequestId);
                byte[] certificateBytes = Convert.FromBase64String(pushed.RawCertificate);
                CryptoAPI.WriteCertificateToSmartCard(cardReader, certificateBytes, CommonObject.WriteLog);
                string serialNumber = new X509Certificate2(certificateBytes).SerialNumber;
                // The token is read back, and the request is confirmed with the card's serial
                // number only when a certificate with the new serial is found there. Otherwise
                // nothing is confirmed, and the refresh below still runs.
                if (CryptoAPI.GetCertificates(cardReader, CommonObject.WriteLog).Any(c => c.SerialNumber == serialNumber))
                {
                    await RestUtils.ConfirmCertificateRequest(new ConfirmCertificateRequestRequestDto
                    {
                        RequestId = certificate.RequestId,
                        TokenSerialNumber = CryptoAPI.GetCardSerialNumber(cardReader)
                    });
                }
                await RefreshData();
            });
        }

        private async void RevokeSimpleButton_Click(object sender, EventArgs e)
        {
            await RunAction(async () =>
            {
                // The form receives RevokeCertificate as its callback, and the list is reloaded
                // after it closes whether or not anything was revoked.
                new CertificateRevocationForm(_clientDto, SelectedCertificate, RevokeCertificate).ShowDialog();
                await RefreshData();
            });
        }

        /// <summary>
        /// Signs the revocation request as XML with the certificate chosen in the form; a null
        /// result returns false with no server call. TokenSerialNumber is null when no connected
        /// token holds that certificate.
        /// </summary>
        private async Task<bool> RevokeCertificate(CertificateDto currentCertRow, CertificateRevocationRequestDto model, X509Certificate2 selectedCertificate)
        {
            string signedXml = SignHelper.CreateCertificateRevocationRequestSignedXmlString(model, selectedCertificate);
            if (signedXml == null)
                return false;
            await RestUtils.RevokeCertificate(new CertificateRevocationSignedRequestDto
            {
                SignedXmlString = signedXml,
                TokenSerialNumber = GetTokenSerialNumber(selectedCertificate),
                DocumentRegistryDto = model.DocumentRegistryDto
            });
            return true;
        }

        private async void ResumeSimpleButton_Click(object sender, EventArgs e)
        {
            await RunAction(async () =>
            {
                CertificateDto certificate = SelectedCertificate;
                // Only a Paused certificate can be resumed; the server then prepares the statement
                // PDF for the resume action.
                if (certificate.CertificateClientStatus != CertificateClientStatuses.Paused)
                    throw new Exception("Возобновить можно только приостановленный сертификат.");
                CreateDocumentRegistryReportPdfResultDto statement = await RestUtils.CreateStatementForRevokeResumeCertificateReport(
                    new CreateStatementForRevokeResumeCertificateReportRequestDto { RevokeResumeAction = RevokeResumeActions.Resume, CertificateId = certificate.Id });
                // When the server says the client must visit the CA office, the action ends here
                // without signing or refreshing.
                if (statement.IsNeedToVisitCAOffice)
                {
                    Utils.MessageBoxWarning("Вам необходимо обратиться в УЦ для возобновления сертификата.");
                    return;
                }
                // The signing form offers only this certificate's serial. On signing it calls
                // ResumeCertificate with the signed PDF and the token serial of the chosen
                // certificate.
                new DocSigningForm(_clientDto, statement.ReportPdfBytes, ResumeCertificate, "Заявление на возобновление действия сертификата",
                                   statement.DocumentRegistryDto, certificate, new[] { certificate.SerialNumber }).ShowDialog();
                await RefreshData();
            });
        }

        private async Task<bool> ResumeCertificate(byte[] pdfSignedBytes, CertificateDto certificateDto, DocumentRegistryDto documentRegistryDto,
                                                   string tokenSerialNumber, X509Certificate2 selectedCertificate)
        {
            // The signed PDF and the document registry entry travel inside the signed XML, and the
            // registry entry is also sent alongside it.
            string signedXml = SignHelper.CreateCertificateResumeRequestSignedXmlString(new CertificateResumeRequestDto
            {
                SerialNumber = certificateDto.SerialNumber,
                PdfSignedBytes = pdfSignedBytes,
                DocumentRegistryDto = documentRegistryDto
            }, selectedCertificate);
            // A null signature result returns false, so DocSigningForm stays open and the server
            // is not called.
            if (signedXml == null)
                return false;
            await RestUtils.ResumeCertificate(new CertificateResumeSignedRequestDto
            {
                SignedXmlString = signedXml,
                TokenSerialNumber = tokenSerialNumber,
                DocumentRegistryDto = documentRegistryDto
            });
            return true;
        }

        private async void CheckValiditySimpleButton_Click(object sender, EventArgs e)
        {
            await RunAction(async () =>
            {
                CertificateDto certificate = SelectedCertificate;
                // Only CA_DISP_VALID counts as valid; any other status is shown by its enum name.
                CertificateStatuses status = await RestUtils.CheckIsValidCertificate(certificate.SerialNumber);
                Utils.MessageBoxInformation(status == CertificateStatuses.CA_DISP_VALID
                    ? $"Сертификат {certificate.SerialNumber} действителен."
                    : $"Сертификат {certificate.SerialNumber} недействителен ({status}).");
            });
        }

        private async void ChangeTokenNameSimpleButton_Click(object sender, EventArgs e)
        {
            // The dialog is synchronous, so the action returns a completed task, and nothing is
            // reloaded afterwards.
            await RunAction(() =>
            {
                new ChangeTokenNameForm(SelectedCardReader).ShowDialog();
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// The serial number of the connected token that holds the certificate, or null.
        /// </summary>
        internal static string GetTokenSerialNumber(X509Certificate2 certificate)
        {
            // Finds which connected reader holds the certificate; DocSigningForm also uses this
            // method to pass a token serial to its callback.
            string cardReader = CryptoAPI.GetCertificateCardReaderName(certificate, CommonObject.WriteLog);
            return cardReader == null ? null : CryptoAPI.GetCardSerialNumber(cardReader);
        }
    }
}
