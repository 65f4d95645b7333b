// Stand-in for DevExpress: the forms and editors of DevExpress.XtraEditors that the program uses,
// each a plain System.Windows.Forms control with the members the program calls.
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }

    public enum ImageAlignToText { None, LeftCenter, RightCenter, TopCenter, BottomCenter }

    public class FormIconOptions
    {
        private readonly Form _owner;

        internal FormIconOptions(Form owner)
        {
            _owner = owner;
        }

        public Icon Icon
        {
            get { return _owner.Icon; }
            set { _owner.Icon = value; }
        }
    }

    public class XtraForm : Form
    {
        public XtraForm()
        {
            IconOptions = new FormIconOptions(this);
            Appearance = new AppearanceObject(this);
        }

        public FormIconOptions IconOptions { get; }

        public AppearanceObject Appearance { get; }

        /// <summary>
        /// Close works on a disabled form, as on Windows: Mono drops WM_CLOSE for one.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_CLOSE = 0x0010;
            if (m.Msg == WM_CLOSE && !Enabled)
                Enabled = true;
            base.WndProc(ref m);
        }
    }

    public class LabelControl : Label
    {
        private LabelAutoSizeMode _autoSizeMode;

        public LabelControl()
        {
            AutoSize = true;
            Appearance = new AppearanceObject(this);
        }

        public AppearanceObject Appearance { get; }

        /// <summary>
        /// For Vertical this stub only turns AutoSize off, so the label's height stays fixed.
        /// DevExpress instead grows a Vertical label's height to fit its wrapped text.
        /// </summary>
        public LabelAutoSizeMode AutoSizeMode
        {
            get { return _autoSizeMode; }
            set
            {
                _autoSizeMode = value;
                // Vertical keeps the width and wraps the text; the others size to the text.
                AutoSize = value != LabelAutoSizeMode.Vertical && value != LabelAutoSizeMode.None;
            }
        }
    }

    public class TextEdit : TextBox
    {
        public TextEdit()
        {
            Properties = CreateProperties();
        }

        internal virtual RepositoryItemTextEdit CreateProperties()
        {
            return new RepositoryItemTextEdit(this);
        }

        public RepositoryItemTextEdit Properties { get; }

        public event EventHandler EditValueChanged;

        /// <summary>
        /// In this stub EditValue is only the text, so a number set here comes back as a string.
        /// DevExpress TextEdit keeps the object that was set as its EditValue.
        /// </summary>
        public virtual object EditValue
        {
            get { return Text; }
            set { Text = value?.ToString() ?? string.Empty; }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A typed character is refused when the text it makes can no longer grow into a match of the mask.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            string mask = Properties.MaskSettings.Mask;
            if (e.Handled || ReadOnly || mask == null || char.IsControl(e.KeyChar))
                return;
            string candidate = Text.Substring(0, SelectionStart) + e.KeyChar + Text.Substring(SelectionStart + SelectionLength);
            if (!Regex.IsMatch(candidate, "^" + PartialPattern(mask) + "$"))
                e.Handled = true;
        }

        /// <summary>
        /// Turns a mask of atoms with quantifiers (as in "\d{2}\-\d{3}" or "[a-z\-]+") into a pattern
        /// that also matches every beginning of a matching text.
        /// </summary>
        internal static string PartialPattern(string mask)
        {
            var atoms = new System.Collections.Generic.List<string>();
            var quantifiers = new System.Collections.Generic.List<Tuple<string, string>>();
            int i = 0;
            while (i < mask.Length)
            {
                int start = i;
                if (mask[i] == '\\')
                    i += 2;
                else if (mask[i] == '[')
                {
                    i++;
                    while (mask[i] != ']')
                        i += mask[i] == '\\' ? 2 : 1;
                    i++;
                }
                else
                    i++;
                string atom = mask.Substring(start, i - start);
                string min = "1", max = "1";
                if (i < mask.Length && (mask[i] == '+' || mask[i] == '*' || mask[i] == '?'))
                {
                    min = mask[i] == '+' ? "1" : "0";
                    max = mask[i] == '?' ? "1" : "";
                    i++;
                }
                else if (i < mask.Length && mask[i] == '{')
                {
                    int end = mask.IndexOf('}', i);
                    string[] bounds = mask.Substring(i + 1, end - i - 1).Split(',');
                    min = bounds[0];
                    max = bounds.Length > 1 ? bounds[1] : bounds[0];
                    i = end + 1;
                }
                atoms.Add(atom);
                quantifiers.Add(Tuple.Create(min, max));
            }

            string rest = string.Empty;
            for (int k = atoms.Count - 1; k >= 0; k--)
            {
                string atom = "(?:" + atoms[k] + ")";
                rest = "(?:" + atom + "{" + quantifiers[k].Item1 + "," + quantifiers[k].Item2 + "}" + rest
                     + "|" + atom + "{0," + quantifiers[k].Item2 + "})";
            }
            return rest;
        }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            Multiline = true;
            ScrollBars = ScrollBars.Vertical;
        }
    }

    public class DateEdit : TextEdit
    {
        private object _editValue;

        internal override RepositoryItemTextEdit CreateProperties()
        {
            return new RepositoryItemDateEdit(this);
        }

        public new RepositoryItemDateEdit Properties { get { return (RepositoryItemDateEdit)base.Properties; } }

        /// <summary>
        /// A boxed DateTime, or null when no date is set.
        /// </summary>
        public override object EditValue
        {
            get { return _editValue; }
            set
            {
                _editValue = value;
                // In this stub the text is always written as dd.MM.yyyy. DevExpress formats the
                // date by the editor's display format and the current culture.
                Text = value is DateTime date ? date.ToString("dd.MM.yyyy") : string.Empty;
            }
        }

        public DateTime DateTime
        {
            get { return _editValue is DateTime date ? date : DateTime.MinValue; }
            set { EditValue = value; }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Text))
                _editValue = null;
            else if (DateTime.TryParse(Text, out DateTime date))
                _editValue = date;
            base.OnTextChanged(e);
        }
    }

    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit()
        {
            Properties = new RepositoryItemComboBox(this);
        }

        public RepositoryItemComboBox Properties { get; }

        /// <summary>
        /// The selected item, or null when nothing is selected.
        /// </summary>
        public object EditValue
        {
            get
            {
                if (SelectedIndex >= 0)
                    return SelectedItem;
                return DropDownStyle != ComboBoxStyle.DropDownList && !string.IsNullOrEmpty(Text) ? Text : null;
            }
            set
            {
                if (value == null)
                    SelectedIndex = -1;
                else
                    SelectedItem = value;
            }
        }
    }

    public class LookUpEdit : ComboBox
    {
        public LookUpEdit()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            Properties = new RepositoryItemLookUpEdit(this);
        }

        public RepositoryItemLookUpEdit Properties { get; }

        /// <summary>
        /// The ValueMember of the chosen item, or null until an item is chosen.
        /// </summary>
        public object EditValue
        {
            get { return SelectedIndex < 0 ? null : Properties.GetValue(SelectedItem); }
            set
            {
                int index = -1;
                for (int i = 0; i < Items.Count; i++)
                    if (Equals(Properties.GetValue(Items[i]), value))
                        index = i;
                SelectedIndex = index;
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            Properties.RaiseEditValueChanged();
        }
    }

    public class RadioGroup : Panel
    {
        public RadioGroup()
        {
            Properties = new RepositoryItemRadioGroup(this);
        }

        public RepositoryItemRadioGroup Properties { get; }

        internal void AddButton(string text)
        {
            Controls.Add(new RadioButton { Text = text, AutoSize = true, Location = new Point(4, 2 + Controls.Count * 20) });
        }

        /// <summary>
        /// The index of the checked item, or -1 when none is checked.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                for (int i = 0; i < Controls.Count; i++)
                    if (((RadioButton)Controls[i]).Checked)
                        return i;
                return -1;
            }
            set
            {
                for (int i = 0; i < Controls.Count; i++)
                    ((RadioButton)Controls[i]).Checked = i == value;
            }
        }
    }

    public class SimpleButtonImageOptions
    {
        private readonly Button _owner;
        private ImageAlignToText _imageToTextAlignment;

        internal SimpleButtonImageOptions(Button owner)
        {
            _owner = owner;
        }

        public Image Image
        {
            get { return _owner.Image; }
            set { _owner.Image = value; }
        }

        public ImageAlignToText ImageToTextAlignment
        {
            get { return _imageToTextAlignment; }
            set
            {
                _imageToTextAlignment = value;
                // Only LeftCenter maps to a layout here. RightCenter, TopCenter and BottomCenter
                // all become Overlay, so the image is drawn over the text, whereas DevExpress
                // places it to the right of, above or below the text.
                _owner.TextImageRelation = value == ImageAlignToText.LeftCenter ? TextImageRelation.ImageBeforeText : TextImageRelation.Overlay;
            }
        }
    }

    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            ImageOptions = new SimpleButtonImageOptions(this);
            Appearance = new AppearanceObject(this);
        }

        public SimpleButtonImageOptions ImageOptions { get; }

        public AppearanceObject Appearance { get; }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public void BeginInit() { }

        public void EndInit() { }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles _borderStyle;

        public new BorderStyles BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                _borderStyle = value;
                // Every style other than NoBorder becomes one flat single line in this stub.
                // DevExpress draws styles such as Style3D or Office2003 each in its own way.
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        public void BeginInit() { }

        public void EndInit() { }
    }
}
