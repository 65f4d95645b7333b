using DevExpress.XtraEditors;
using KeycloakAuth;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace CAClient.Tests
{
    public class LoginFormTests
    {
        public static KeycloakSettings Settings = new KeycloakSettings
        {
            BaseUrl = StandInServer.BaseUrl,
            Realm = "ca",
            Client = "caclient",
            SuccessPageUrl = StandInServer.BaseUrl + "/success"
        };

        public LoginFormTests()
        {
            StandInServer.EnsureStarted();
        }

        /// <summary>
        /// An async method cannot have out parameters, so the ShowDialog task comes back through
        /// the one-element array for the caller to await at the end. Typing starts only once
        /// LoginButton is enabled.
        /// </summary>
        private static async Task<LoginForm> Open(Task<DialogResult>[] dialog)
        {
            var form = new LoginForm(Settings, "Аутентификация");
            dialog[0] = FormDriver.ShowDialog(form);
            await FormDriver.Until(() => form.Visible && FormDriver.Control<SimpleButton>(form, "LoginButton").Enabled);
            return form;
        }

        private static async Task EnterPassword(LoginForm form, string username, string password)
        {
            FormDriver.Control<TextEdit>(form, "UsernameTextBox").Text = username;
            FormDriver.Control<TextEdit>(form, "PasswordTextBox").Text = password;
            FormDriver.Click(form, "LoginButton");
            // Reaching the code panel means the password step was accepted.
            await FormDriver.Until(() => FormDriver.Control<PanelControl>(form, "ConfirmOTPCodePanel").Visible);
        }

        private static void EnterCode(LoginForm form, string username)
        {
            // LastCode gives the latest code recorded for the user, so it must be read after the
            // code was sent. After a resend, it gives the new code.
            FormDriver.Control<TextEdit>(form, "OTPCodeTextBox").Text = StandInServer.LastCode("One-time code", username);
            FormDriver.Click(form, "LoginButton");
        }

        [Fact]
        public void SignInWithPasswordAndCode()
        {
            FormDriver.Run(async () =>
            {
                var dialog = new Task<DialogResult>[1];
                LoginForm form = await Open(dialog);
                await EnterPassword(form, "ivanov", "Passw0rd!");
                Assert.Equal("Отправлено на Вашу электронную почту.", FormDriver.Control<LabelControl>(form, "StatusLabel").Text);
                EnterCode(form, "ivanov");
                Assert.Equal(DialogResult.OK, await dialog[0]);
                Assert.Equal("ivanov@example.md", form.AuthResult.GetUserEmail());
                Assert.Equal("ivanov", form.Username);
            });
        }

        [Fact]
        public void SignInWithRequiredPasswordChange()
        {
            FormDriver.Run(async () =>
            {
                var dialog = new Task<DialogResult>[1];
                LoginForm form = await Open(dialog);
                // For this account, entering the code is not the end: the flow goes on to
                // UpdatePasswordForm, which is found by name once it opens.
                await EnterPassword(form, "petrov", "Start123!");
                EnterCode(form, "petrov");
                await FormDriver.Until(() => FormDriver.OpenForm("UpdatePasswordForm") != null);
                Form update = FormDriver.OpenForm("UpdatePasswordForm");
                // Reusing the current password is refused with a message, and the update form
                // stays open for another try.
                FormDriver.Control<TextEdit>(update, "NewPasswordTextEdit").Text = "Start123!";
                FormDriver.Control<TextEdit>(update, "ConfirmPasswordTextEdit").Text = "Start123!";
                FormDriver.Click(update, "OKSimpleButton");
                await FormDriver.UntilMessage("Вы не можете использовать текущий пароль");
                Assert.True(update.Visible);
                FormDriver.Control<TextEdit>(update, "NewPasswordTextEdit").Text = "Changed456!";
                FormDriver.Control<TextEdit>(update, "ConfirmPasswordTextEdit").Text = "Changed456!";
                FormDriver.Click(update, "OKSimpleButton");
                // The login dialog ends with OK only after the password change succeeds.
                Assert.Equal(DialogResult.OK, await dialog[0]);
                Assert.Equal("petrov@example.md", form.AuthResult.GetUserEmail());
            });
        }

        [Fact]
        public void SignInErrorPaths()
        {
            FormDriver.Run(async () =>
            {
                var dialog = new Task<DialogResult>[1];
                LoginForm form = await Open(dialog);
                var status = FormDriver.Control<LabelControl>(form, "StatusLabel");

                // Empty fields are reported in order, login first and then password.
                FormDriver.Click(form, "LoginButton");
                await FormDriver.UntilMessage("Введите логин!");
                FormDriver.Control<TextEdit>(form, "UsernameTextBox").Text = "ivanov";
                FormDriver.Click(form, "LoginButton");
                await FormDriver.UntilMessage("Введите пароль!");

                FormDriver.Control<TextEdit>(form, "PasswordTextBox").Text = "wrong";
                FormDriver.Click(form, "LoginButton");
                // A wrong password and a disabled account show their text in the status label, not
                // in a message box, and the form stays at the password step.
                await FormDriver.Until(() => status.Text == "Неверный логин/email или пароль");

                FormDriver.Control<TextEdit>(form, "UsernameTextBox").Text = "sidorov";
                FormDriver.Control<TextEdit>(form, "PasswordTextBox").Text = "Passw0rd!";
                FormDriver.Click(form, "LoginButton");
                await FormDriver.Until(() => status.Text == "Ваша учетная запись отключена, обратитесь к администратору УЦ.");

                await EnterPassword(form, "ivanov", "Passw0rd!");
                string firstCode = StandInServer.LastCode("One-time code", "ivanov");
                // Picks a code certain to be wrong: "000000", or "111111" if the real code happens
                // to be "000000".
                FormDriver.Control<TextEdit>(form, "OTPCodeTextBox").Text = "000000" == firstCode ? "111111" : "000000";
                FormDriver.Click(form, "LoginButton");
                await FormDriver.Until(() => status.Text == "Неверный код OTP");

                FormDriver.Click(form, "ResendOTPCodeButton");
                // Resend must produce a different code. The wait is on the server's record
                // changing, not on anything in the form.
                await FormDriver.Until(() => StandInServer.LastCode("One-time code", "ivanov") != firstCode);

                // OnKeyDown is protected, so Ctrl+L is sent through reflection. It opens LogForm,
                // whose first control must show the server's error text for the wrong code.
                form.GetType().GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(form, new object[] { new KeyEventArgs(Keys.Control | Keys.L) });
                await FormDriver.Until(() => FormDriver.OpenForm("LogForm") != null);
                Assert.Contains("Invalid access code.", FormDriver.OpenForm("LogForm").Controls[0].Text);
                FormDriver.OpenForm("LogForm").Close();

                // After the resend, the newest code still signs in.
                EnterCode(form, "ivanov");
                Assert.Equal(DialogResult.OK, await dialog[0]);
            });
        }
    }
}
