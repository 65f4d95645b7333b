/*
 * Edits the display name of the token in one card reader. The constructor reads the current name
 * through CryptoAPI, and OK writes the edited text back. Esc cancels the dialog, and Enter in the
 * text box acts like OK.
 */
using CommonLib;
using CommonLib.Common;
using CryptoAPILib;
using DevExpress.XtraEditors;
using System;
using System.Windows.Forms;




namespace CAClient
{
    public partial class ChangeTokenNameForm : XtraForm
    {
        private readonly string _cardReader;

        public ChangeTokenNameForm(string cardReader)
        {
            InitializeComponent();

            _cardReader = cardReader;
            // Reads the name from the token at construction time, so a CryptoAPI failure here
            // throws out of the constructor.
            TokenNameTextEdit.Text = CryptoAPI.GetTokenName(_cardReader);
        }

        private void OKSimpleButton_Click(object sender, EventArgs e)
        {
            try
            {
                CryptoAPI.SetTokenName(_cardReader, TokenNameTextEdit.Text);
                // Setting DialogResult closes the modal dialog, but only after the write has
                // succeeded.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // On failure the error is logged and shown, and the dialog stays open for another
                // try.
                string errorMessage = ex.GetAllErrorMessages();
                CommonObject.WriteLog.Invoke(errorMessage, false, false);
                Utils.MessageBoxError(errorMessage);
            }
        }

        /// <summary>
        /// KeyPreview is on, so the form sees Esc even while the text box has focus.
        /// </summary>
        private void ChangeTokenNameForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
            }
        }

        private void TokenNameTextEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Calls the OK handler with null arguments, which is harmless because the handler
                // does not read them.
                OKSimpleButton_Click(null, null);
            }
        }
    }
}
