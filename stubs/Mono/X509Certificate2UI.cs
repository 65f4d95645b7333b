// Stand-in for X509Certificate2UI.SelectFromCollection, which throws NotImplementedException under
// Mono: a dialog listing the certificates, returning the one chosen. Compiled into CAClient only
// when not building on Windows (a source type wins over the referenced one).
using System.Windows.Forms;

namespace System.Security.Cryptography.X509Certificates
{
    public enum X509SelectionFlag
    {
        SingleSelection,
        MultiSelection
    }

    public static class X509Certificate2UI
    {
        /// <summary>
        /// The framework method opens the native Windows certificate dialog; this one builds a
        /// Windows Forms list instead, with the first certificate preselected and a double-click
        /// accepting, and offers no overload taking a parent window handle.
        /// </summary>
        public static X509Certificate2Collection SelectFromCollection(X509Certificate2Collection certificates, string title, string message, X509SelectionFlag selectionFlag)
        {
            var result = new X509Certificate2Collection();
            using (var form = new Form { Text = title, Width = 640, Height = 320, StartPosition = FormStartPosition.CenterScreen, MinimizeBox = false, MaximizeBox = false })
            {
                var list = new ListView { View = View.Details, FullRowSelect = true, MultiSelect = selectionFlag == X509SelectionFlag.MultiSelection, Dock = DockStyle.Fill };
                list.Columns.Add("Кому выдан", 200);
                list.Columns.Add("Кем выдан", 200);
                list.Columns.Add("Действителен по", 100);
                list.Columns.Add("Серийный номер", 120);
                foreach (X509Certificate2 certificate in certificates)
                {
                    var item = new ListViewItem(new[] { certificate.GetNameInfo(X509NameType.SimpleName, false), certificate.GetNameInfo(X509NameType.SimpleName, true),
                                                        certificate.NotAfter.ToShortDateString(), certificate.SerialNumber }) { Tag = certificate };
                    list.Items.Add(item);
                }
                if (list.Items.Count > 0)
                    list.Items[0].Selected = true;
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
                var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(ok);
                form.Controls.Add(list);
                form.Controls.Add(new Label { Text = message, Dock = DockStyle.Top, Height = 24 });
                form.Controls.Add(buttons);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                list.DoubleClick += (s, e) => form.DialogResult = DialogResult.OK;
                if (form.ShowDialog() == DialogResult.OK)
                    foreach (ListViewItem item in list.SelectedItems)
                        result.Add((X509Certificate2)item.Tag);
            }
            return result;
        }
    }
}
