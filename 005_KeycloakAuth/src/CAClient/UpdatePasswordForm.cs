/*
 * Dialog that asks for a new password twice and hands it to the UpdatePasswordAction supplied by
 * its creator. It closes with DialogResult.OK only when that action reports true. Empty or
 * mismatched input is rejected with a warning before the action runs.
 */
using CommonLib.Common;
using DevExpress.XtraEditors;
using System;
using System.Windows.Forms;

namespace CAClient
{
    /// <summary>
    /// Смена пароля, которую требует сервер аутентификации. Новый пароль вводится дважды.
    /// </summary>
    public partial class UpdatePasswordForm : XtraForm
    {
        private readonly UpdatePasswordAction _updatePasswordAction;

        public UpdatePasswordForm(UpdatePasswordAction updatePasswordAction)
        {
            InitializeComponent();
            _updatePasswordAction = updatePasswordAction;
        }

        /// <summary>
        /// This is an async void event handler, so no exception can reach a caller. Every
        /// exception, including one from the awaited action, is caught and shown here.
        /// </summary>
        private async void OKSimpleButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(NewPasswordTextEdit.Text))
                {
                    Utils.MessageBoxWarning("Введите новый пароль!");
                    return;
                }

                if (NewPasswordTextEdit.Text != ConfirmPasswordTextEdit.Text)
                {
                    Utils.MessageBoxWarning("Пароли не совпадают!");
                    return;
                }

                try
                {
                    // The form is locked while the action runs and unlocked in finally, including
                    // after a failure or after Close.
                    Utils.LockForm(this, true);
                    // When the action returns false, the dialog stays open for another attempt.
                    if (await _updatePasswordAction(NewPasswordTextEdit.Text))
                    {
                        DialogResult = DialogResult.OK;
                        Close();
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
    }
}
