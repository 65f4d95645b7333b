/*
 * Shows caller-supplied log text in a memo editor that fills the form.
 */
using System.Windows.Forms;

namespace KeycloakAuth
{
    public partial class LogForm : DevExpress.XtraEditors.XtraForm
    {
        public LogForm(string text)
        {
            this.InitializeComponent();

            this.LogMemoEdit.EditValue = text;
        }
    }
}
