/*
 * Tests the KeycloakAuth pieces that need no server: reading user data and lifetimes from a token
 * response, and the field checks of UpdatePasswordForm. The token is assembled by hand, with a
 * dummy header and signature around a real payload. The form runs on FormDriver's UI loop, with a
 * callback in place of the server call.
 */
using CAClient;
using KeycloakAuth;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace CAClient.Tests
{
    public class KeycloakAuthTests
    {
        [Fact]
        public void AuthResultFromTokenJson()
        {
            Guid userId = Guid.NewGuid();
            // JWT parts are base64url: padding stripped, and '+' and '/' replaced by '-' and '_'.
            // Only the middle part carries data; the header and the "c2ln" signature are fixed
            // dummies, yet the reads below still succeed.
            string payload = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"sub\":\"" + userId + "\",\"email\":\"ivanov@example.md\",\"n\":\"ф\"}"))
                .TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var authResult = JsonConvert.DeserializeObject<AuthResult>(
                "{\"access_token\":\"eyWuuKaoJkTMEjF1JxO8." + payload + ".c2ln\",\"expires_in\":300,\"refresh_expires_in\":1800,\"refresh_token\":\"r\"}");

            Assert.Equal("ivanov@example.md", authResult.GetUserEmail());
            Assert.Equal(userId, authResult.GetUserId());
            Assert.Equal("r", authResult.RefreshToken);
            // SessionEndTime follows refresh_expires_in (1800 s), not expires_in (300 s), counted
            // from about the time of deserialization. The ten-second window absorbs test run time.
            Assert.InRange((authResult.SessionEndTime - DateTime.Now).TotalSeconds, 1790, 1800);
            Assert.False(authResult.IsSessionExpired);
        }

        [Fact]
        public void UpdatePasswordFormChecksItsFields()
        {
            string sent = null;
            FormDriver.Run(async () =>
            {
                // The callback records the password it received and reports success only for
                // "NewPass1". Any other password makes the change fail while the form stays open.
                var form = new UpdatePasswordForm(p => { sent = p; return Task.FromResult(p == "NewPass1"); });
                Task<DialogResult> dialog = FormDriver.ShowDialog(form);
                await FormDriver.Until(() => form.Visible);
                // OK with both fields empty must show the empty-password message and must not
                // reach the callback.
                FormDriver.Click(form, "OKSimpleButton");
                await FormDriver.UntilMessage("Введите новый пароль!");

                FormDriver.Control<TextBox>(form, "NewPasswordTextEdit").Text = "NewPass1";
                FormDriver.Control<TextBox>(form, "ConfirmPasswordTextEdit").Text = "NewPass2";
                FormDriver.Click(form, "OKSimpleButton");
                await FormDriver.UntilMessage("Пароли не совпадают!");
                // Mismatched fields are caught in the form itself, so the callback has still not
                // been called.
                Assert.Null(sent);

                                FormDriver.Control<TextBox>(form, "NewPasswordTextEdit").Text = "Other";
                FormDriver.Control<TextBox>(form, "ConfirmPasswordTextEdit").Text = "Other";
                FormDriver.Click(form, "OKSimpleButton");
                // Matching fields do reach the callback. Because it returns false for "Other", the
                // form must remain visible.
                await FormDriver.Until(() => sent == "Other");
                Assert.True(form.Visible);

                FormDriver.Control<TextBox>(form, "NewPasswordTextEdit").Text = "NewPass1";
                FormDriver.Control<TextBox>(form, "ConfirmPasswordTextEdit").Text = "NewPass1";
                FormDriver.Click(form, "OKSimpleButton");
                // Only a successful callback closes the dialog. Awaiting the ShowDialog task is
                // how the test reads the result.
                Assert.Equal(DialogResult.OK, await dialog);
            });
        }
    }
}
