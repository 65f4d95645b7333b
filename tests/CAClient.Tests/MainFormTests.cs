/*
 * End-to-end tests of the main window. Each test signs in through OpenMainForm, waits for loading
 * to finish, then presses buttons and answers the dialogs that open, finding forms and controls by
 * name through FormDriver. RequestAndWriteCertificate is the shared setup: it requests a
 * certificate with a freshly confirmed e-mail, writes it to the token and returns its grid row.
 * After a button is clicked, a test waits on a condition rather than assuming the result, such as
 * main.Enabled, a row's status text or a message FormDriver captured. Grid column 1 holds the
 * serial, 3 the status text, and 6 whether the certificate is on the token.
 */
using CommonLib.Common;
using DevExpress.XtraEditors;
using KeycloakAuth;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace CAClient.Tests
{
    /// <summary>
    /// The program's jobs from its main window, as a user does them: against the stand-in server
    /// and the token stand-in.
    /// </summary>
    public class MainFormTests
    {
        public MainFormTests()
        {
            StandInServer.EnsureStarted();
        }

        /// <summary>
        /// Signs in through LoginForm, as Program does, and opens the main window with the result.
        /// </summary>
        public static async Task<MainForm> OpenMainForm(string username = "ivanov", string password = "Passw0rd!")
        {
            // This constructor prefills username and password, so one click leads straight to the
            // code step.
            var login = new LoginForm(LoginFormTests.Settings, "Аутентификация", username, password);
            Task<DialogResult> dialog = FormDriver.ShowDialog(login);
            await FormDriver.Until(() => login.Visible && FormDriver.Control<SimpleButton>(login, "LoginButton").Enabled);
            FormDriver.Click(login, "LoginButton");
            await FormDriver.Until(() => FormDriver.Control<PanelControl>(login, "ConfirmOTPCodePanel").Visible);
            FormDriver.Control<TextEdit>(login, "OTPCodeTextBox").Text = StandInServer.LastCode("One-time code", username);
            FormDriver.Click(login, "LoginButton");
            Assert.Equal(DialogResult.OK, await dialog);

            StandInServer.ApplySettings();
            var main = new MainForm(login.AuthResult);
            main.Show();
            // Loading counts as finished when the grid and the window are enabled and the client
            // label has been filled.
            await FormDriver.Until(() => Grid(main).Enabled && main.Enabled && FormDriver.Control<LabelControl>(main, "ClientLabelControl").Text != "");
            return main;
        }

        private static DataGridView Grid(MainForm main) => FormDriver.Control<DataGridView>(main, "CertificatesGridView");

        private static string Status(MainForm main, int row) => (string)Grid(main).Rows[row].Cells[3].Value;

        private static async Task Action(MainForm main, string button)
        {
            FormDriver.Click(main, button);
            // The pause lets the click's handler start, disabling the window or opening a dialog.
            // Without it, a following wait on main.Enabled could pass on the state from before the
            // click.
            await Task.Delay(100);
        }

        /// <summary>
        /// Waits until a form with this name is open, then looks it up again to return it.
        /// </summary>
        private static async Task<T> Dialog<T>(string name) where T : Form
        {
            await FormDriver.Until(() => FormDriver.OpenForm(name) != null);
            return (T)FormDriver.OpenForm(name);
        }

        /// <summary>
        /// Requests a certificate from the main window (with a confirmed e-mail) and writes it to the token.
        /// </summary>
        public static async Task<int> RequestAndWriteCertificate(MainForm main)
        {
            int rows = Grid(main).Rows.Count;
            await Action(main, "RequestCertificateSimpleButton");
            var request = await Dialog<Form>("CertificateRequestForm");
            // The reader list fills after the request form opens; first-entry selection means a
            // reader was found.
            await FormDriver.Until(() => FormDriver.Control<ComboBoxEdit>(request, "CardReadersComboBox").SelectedIndex == 0);
            // "i" plus the first 11 hex digits of a GUID gives a new 12-character name each run,
            // so confirmation always starts from an address not confirmed before.
            string email = $"i{Guid.NewGuid():N}".Substring(0, 12) + "@example.md";
            FormDriver.Control<TextEdit>(request, "EMailTextEdit").Text = email;
            FormDriver.Click(request, "ConfirmEMailButton");
            var confirmation = await Dialog<Form>("ConfirmationForm");
            // A wrong code first: it must be refused with a message, leaving the confirmation form
            // open for the real code.
            FormDriver.Control<TextEdit>(confirmation, "CodeTextEdit").Text = "000000";
            FormDriver.Click(confirmation, "OKSimpleButton");
            await FormDriver.UntilMessage("Неверный код подтверждения!");
            FormDriver.Control<TextEdit>(confirmation, "CodeTextEdit").Text = StandInServer.LastCode("E-mail confirmation code", email);
            FormDriver.Click(confirmation, "OKSimpleButton");
            await FormDriver.Until(() => FormDriver.Control<LabelControl>(request, "EMailConfirmedLabel").Visible);
            FormDriver.Click(request, "OKSimpleButton");
            await FormDriver.UntilMessage("Запрос на сертификат отправлен в УЦ");
            // The new request is appended, so its index equals the row count taken before the
            // request.
            await FormDriver.Until(() => Grid(main).Rows.Count == rows + 1 && main.Enabled);
            Assert.Equal("Запрос", Status(main, rows));

            // Writing acts on the current row, so the new row is selected first.
            Grid(main).CurrentCell = Grid(main).Rows[rows].Cells[0];
            await Action(main, "WriteToTokenSimpleButton");
            await FormDriver.UntilMessage("Сертификат успешно загружен на смарт-карту.");
            // A finished write shows the issued status and "Да" in column 6.
            await FormDriver.Until(() => main.Enabled && Status(main, rows) == "Сертификат выдан" && (string)Grid(main).Rows[rows].Cells[6].Value == "Да");
            return rows;
        }

        /// <summary>
        /// Each revoke, suspend and resume ends with a signed statement. This confirms the signing
        /// dialog, then answers the certificate picker, a form named just "Form", by setting its
        /// DialogResult.
        /// </summary>
        private static async Task SignStatement()
        {
            var signing = await Dialog<Form>("DocSigningForm");
            FormDriver.Click(signing, "OKSimpleButton");
            var picker = await Dialog<Form>("Form");
            Assert.Equal("RALMETEC: Управление ключами", picker.Text);
            picker.DialogResult = DialogResult.OK;
        }

        [Fact]
        public void MainWindowShowsClientVersionAndSession()
        {
            FormDriver.Run(async () =>
            {
                MainForm main = await OpenMainForm();
                Assert.Contains("Иванов Иван Иванович", FormDriver.Control<LabelControl>(main, "ClientLabelControl").Text);
                // The version message may arrive after loading, so it is awaited; it must also
                // contain the download link.
                await FormDriver.UntilMessage("Доступна новая версия программы 1.1.0");
                Assert.Contains(Const.APP_LINK_URL, FormDriver.Messages.First(m => m.Contains("Доступна новая версия")));
                var statusStrip = FormDriver.Control<StatusStrip>(main, "StatusStrip");
                Assert.Equal("ivanov@example.md", statusStrip.Items[0].Text);
                // The session end lies about 30 minutes ahead. Only the first 14 characters,
                // "dd.MM.yyyy HH:", are compared, leaving the minutes free.
                Assert.StartsWith("Сессия до " + DateTime.Now.AddMinutes(30).ToString("dd.MM.yyyy HH:mm").Substring(0, 14), statusStrip.Items[1].Text);
                // Exactly one card reader is listed.
                Assert.Single(FormDriver.Control<ComboBoxEdit>(main, "CardReadersComboBoxEdit").Properties.Items);
                main.Close();
            });
        }

        [Fact]
        public void RequestCertificateAndWriteItToToken()
        {
            FormDriver.Run(async () =>
            {
                MainForm main = await OpenMainForm();
                int row = await RequestAndWriteCertificate(main);
                string serial = (string)Grid(main).Rows[row].Cells[1].Value;
                var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
                // The written certificate must be in the current user's personal store. The true
                // flag limits the serial search to valid certificates, and the one found must have
                // its private key.
                X509Certificate2 certificate = store.Certificates.Find(X509FindType.FindBySerialNumber, serial, true).Cast<X509Certificate2>().Single();
                Assert.True(certificate.HasPrivateKey);
                Assert.False(CryptoAPILib.CryptoAPI.IsCertificateValid(new X509Certificate2(TokenTests.Issue(CreateCSRTests.Csr())).RawData, out string error));
                Assert.NotEmpty(error);

                // The user picks the certificate in the picker; the request is signed with it.
                SynchronizationContext.Current.Post(async _ => (await Dialog<Form>("Form")).DialogResult = DialogResult.OK, null);
                string authRequest = Helpers.SignHelper.CreateCertificateAuthRequestSignedXmlString(new[] { serial });
                var xml = new System.Xml.XmlDocument { PreserveWhitespace = true };
                xml.LoadXml(authRequest);
                // The signed request must name the chosen serial and carry a time-stamp token.
                Assert.Equal(serial, xml.DocumentElement.GetAttribute("CertificateSerialNumber"));
                Assert.Contains("EncapsulatedTimeStamp", authRequest);

                Grid(main).CurrentCell = Grid(main).Rows[row].Cells[0];
                await Action(main, "CheckValiditySimpleButton");
                await FormDriver.UntilMessage($"Сертификат {serial} действителен.");
                main.Close();
            });
        }

        [Fact]
        public void SuspendResumeAndRevoke()
        {
            // Run is given 300 here, unlike the other tests, which take three signed statements in
            // one run.
            FormDriver.Run(async () =>
            {
                MainForm main = await OpenMainForm();
                int row = await RequestAndWriteCertificate(main);

                await Action(main, "RevokeSimpleButton");
                var revocation = await Dialog<Form>("CertificateRevocationForm");
                var reasons = FormDriver.Control<LookUpEdit>(revocation, "RevocationReasonsComboBoxEdit");
                // Choosing suspension shows a days field prefilled with 10. A value of 9 is
                // refused with the minimum-days message before anything is signed.
                reasons.EditValue = (int)CommonLib.Enums.RevocationReasons.CertificateSuspension;
                Assert.Equal("10", FormDriver.Control<TextEdit>(revocation, "PausedDaysTextEdit").Text);
                FormDriver.Control<TextEdit>(revocation, "PausedDaysTextEdit").Text = "9";
                FormDriver.Click(revocation, "OKSimpleButton");
                await FormDriver.UntilMessage("Приостановление сертификата возможно не менее чем на 10 дней.");
                FormDriver.Control<TextEdit>(revocation, "PausedDaysTextEdit").Text = "10";
                FormDriver.Click(revocation, "OKSimpleButton");
                await SignStatement();
                await FormDriver.Until(() => main.Enabled && Status(main, row) == "Сертификат приостановлен");

                Grid(main).CurrentCell = Grid(main).Rows[row].Cells[0];
                await Action(main, "ResumeSimpleButton");
                await SignStatement();
                await FormDriver.Until(() => main.Enabled && Status(main, row) == "Сертификат выдан");

                Grid(main).CurrentCell = Grid(main).Rows[row].Cells[0];
                await Action(main, "RevokeSimpleButton");
                revocation = await Dialog<Form>("CertificateRevocationForm");
                FormDriver.Control<LookUpEdit>(revocation, "RevocationReasonsComboBoxEdit").EditValue = (int)CommonLib.Enums.RevocationReasons.PVNotSaveTokenPassword;
                FormDriver.Click(revocation, "OKSimpleButton");
                await SignStatement();
                await FormDriver.Until(() => main.Enabled && Status(main, row) == "Сертификат отозван");
                // The irreversibility warning is searched among all captured messages rather than
                // awaited.
                Assert.Contains(FormDriver.Messages, m => m.StartsWith("ВНИМАНИЕ: Процедуру отзыва сертификата нельзя обратить!"));

                Grid(main).CurrentCell = Grid(main).Rows[row].Cells[0];
                await Action(main, "CheckValiditySimpleButton");
                // After revocation, the validity check names the CA disposition in its message.
                await FormDriver.UntilMessage("недействителен (CA_DISP_REVOKED)");
                main.Close();
            }, 300);
        }

        [Fact]
        public void ExpiredAccessTokenIsRenewedAndAnExpiredSessionReported()
        {
            FormDriver.Run(async () =>
            {
                MainForm main = await OpenMainForm();
                // A made-up access token fails authorization. GetSoftVersion must renew with the
                // refresh token and still return the version, which replaces both tokens.
                string refreshToken = RestUtils.AuthResult.RefreshToken;
                RestUtils.AuthResult.AccessToken = "expired.access.token";
                Assert.Equal("1.1.0", (await RestUtils.GetSoftVersion(Const.APP_NAME)).Version);
                Assert.NotEqual(refreshToken, RestUtils.AuthResult.RefreshToken);
                Assert.NotEqual("expired.access.token", RestUtils.AuthResult.AccessToken);

                // The first refresh token is used again after it was exchanged. It must be
                // refused, so the call throws SessionExpiredException and the session counts as
                // expired.
                RestUtils.AuthResult.AccessToken = "expired.access.token";
                RestUtils.AuthResult.RefreshToken = refreshToken;
                await Assert.ThrowsAsync<SessionExpiredException>(() => RestUtils.GetSoftVersion(Const.APP_NAME));
                Assert.True(RestUtils.AuthResult.IsSessionExpired);
                // The caption is refreshed by hand here and must show the expired-session text
                // instead of an end time.
                main.UpdateSessionEndTimeStatusBarItemCaption();
                Assert.Equal(SessionExpiredException.MESSAGE_DEFAULT, FormDriver.Control<StatusStrip>(main, "StatusStrip").Items[1].Text);
                main.Close();
            });
        }

        [Fact]
        public void RenameToken()
        {
            FormDriver.Run(async () =>
            {
                MainForm main = await OpenMainForm();
                await Action(main, "ChangeTokenNameSimpleButton");
                var rename = await Dialog<Form>("ChangeTokenNameForm");
                // The token's current name is prefilled. The test restores "Token 1" at the end
                // because the name stays on the token across tests.
                Assert.Equal("Token 1", FormDriver.Control<TextEdit>(rename, "TokenNameTextEdit").Text);
                FormDriver.Control<TextEdit>(rename, "TokenNameTextEdit").Text = "Мой токен";
                FormDriver.Click(rename, "OKSimpleButton");
                await FormDriver.Until(() => FormDriver.OpenForm("ChangeTokenNameForm") == null && main.Enabled);
                // Reading the name back through CryptoAPILib from the same reader shows the rename
                // reached the token itself.
                Assert.Equal("Мой токен", CryptoAPILib.CryptoAPI.GetTokenName(TokenTests.Reader));
                CryptoAPILib.CryptoAPI.SetTokenName(TokenTests.Reader, "Token 1");
                main.Close();
            });
        }
    }
}
