/*
 * Asks the user for the code sent to the given email and checks it with the server under the
 * confirmation id from the constructor. The dialog closes with OK only when the server accepts the
 * code, and the Cancel button closes it through its own DialogResult.
 */
using CommonLib.Common;
using DevExpress.XtraEditors;
using System;
using System.Windows.Forms;

namespace CAClient
{
    /// <summary>
    /// Ввод кода подтверждения, отправленного на адрес электронной почты.
    /// </summary>
    public partial class ConfirmationForm : XtraForm
    {
        private readonly Guid _confirmationId;

        public ConfirmationForm(string email, Guid confirmationId)
        {
            InitializeComponent();
            _confirmationId = confirmationId;
            InfoLabelControl.Text = $"Код подтверждения отправлен на адрес {email}";
        }

        private async void OKSimpleButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Surrounding spaces are dropped, so a blank entry is refused here without calling
                // the server.
                string code = CodeTextEdit.Text.Trim();
                if (string.IsNullOrEmpty(code))
                {
                    Utils.MessageBoxWarning("Введите код подтверждения!");
                    return;
                }

                if (await RestUtils.CheckConfirmation(_confirmationId, code))
                    DialogResult = DialogResult.OK;
                else
                    Utils.MessageBoxWarning("Неверный код подтверждения!");
            }
            catch (Exception ex)
            {
                // A server failure is shown as a message and the dialog stays open for another
                // try.
                Utils.MessageBoxError(ex.GetAllErrorMessages());
            }
        }
    }
}
