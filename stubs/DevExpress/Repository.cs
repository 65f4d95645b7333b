// Stand-in for DevExpress: the .Properties objects of the editors (DevExpress.XtraEditors.Repository).
// Each applies what is set on it to the plain WinForms control it belongs to.
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : ISupportInitialize
    {
        internal readonly Control Owner;

        internal RepositoryItem(Control owner)
        {
            Owner = owner;
            Appearance = new AppearanceObject(owner);
        }

        public AppearanceObject Appearance { get; }

        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();

        public object Tag { get; set; }

        public virtual bool ReadOnly { get; set; }

        public void BeginInit() { }

        public void EndInit() { }
    }

    /// <summary>
    /// Mask settings as name/value pairs; "mask" is a regular expression the whole text must match.
    /// </summary>
    public class MaskSettings
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Set(string name, object value)
        {
            _values[name] = value;
        }

        internal string Mask
        {
            get { return _values.TryGetValue("mask", out object mask) ? mask as string : null; }
        }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private TextBox TextBox { get { return (TextBox)Owner; } }

        internal RepositoryItemTextEdit(TextBox owner) : base(owner) { }

        public MaskSettings MaskSettings { get; } = new MaskSettings();

        public int MaxLength
        {
            get { return TextBox.MaxLength; }
            set { TextBox.MaxLength = value; }
        }

        public override bool ReadOnly
        {
            get { return TextBox.ReadOnly; }
            set { TextBox.ReadOnly = value; }
        }

        public char PasswordChar
        {
            get { return TextBox.PasswordChar; }
            set { TextBox.PasswordChar = value; }
        }

        public bool UseSystemPasswordChar
        {
            get { return TextBox.UseSystemPasswordChar; }
            set { TextBox.UseSystemPasswordChar = value; }
        }
    }

    public class RepositoryItemComboBox : RepositoryItem
    {
        private ComboBox ComboBox { get { return (ComboBox)Owner; } }

        internal RepositoryItemComboBox(ComboBox owner) : base(owner) { }

        public ComboBox.ObjectCollection Items { get { return ComboBox.Items; } }

        /// <summary>
        /// Any style other than Standard becomes DropDownList here and reads back as
        /// DisableTextEditor, so HideTextEditor is not kept separate as it is in DevExpress.
        /// </summary>
        public TextEditStyles TextEditStyle
        {
            get { return ComboBox.DropDownStyle == ComboBoxStyle.DropDownList ? TextEditStyles.DisableTextEditor : TextEditStyles.Standard; }
            set { ComboBox.DropDownStyle = value == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList; }
        }

        /// <summary>
        /// ReadOnly disables the ComboBox here, so it greys out and takes no focus. A read-only
        /// DevExpress editor stays enabled and only blocks editing. The LookUpEdit ReadOnly below
        /// works the same way as this one.
        /// </summary>
        public override bool ReadOnly
        {
            get { return !ComboBox.Enabled; }
            set { ComboBox.Enabled = !value; }
        }
    }

    public class RepositoryItemLookUpEdit : RepositoryItem
    {
        private readonly LookUpEdit _owner;
        private object _dataSource;

        internal RepositoryItemLookUpEdit(LookUpEdit owner) : base(owner)
        {
            _owner = owner;
        }

        public event EventHandler EditValueChanged;

        internal void RaiseEditValueChanged()
        {
            EditValueChanged?.Invoke(_owner, EventArgs.Empty);
        }

        public LookUpColumnInfoCollection Columns { get; } = new LookUpColumnInfoCollection();

        public string KeyMember { get; set; }

        public string ValueMember { get; set; }

        public string DisplayMember
        {
            get { return _owner.DisplayMember; }
            set { _owner.DisplayMember = value; }
        }

        public int DropDownRows
        {
            get { return _owner.MaxDropDownItems; }
            set { _owner.MaxDropDownItems = value; }
        }

        /// <summary>
        /// NullText and the Show flags below are only stored here and change nothing on screen.
        /// DevExpress uses them to draw the empty text and the drop-down.
        /// </summary>
        public string NullText { get; set; }

        public bool ShowFooter { get; set; }

        public bool ShowHeader { get; set; }

        public bool ShowLines { get; set; }

        public override bool ReadOnly
        {
            get { return !_owner.Enabled; }
            set { _owner.Enabled = !value; }
        }

        /// <summary>
        /// The items are listed by DisplayMember; nothing is chosen until the user or EditValue picks one.
        /// </summary>
        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                _owner.Items.Clear();
                if (value is System.Collections.IEnumerable items)
                    foreach (object item in items)
                        _owner.Items.Add(item);
                _owner.SelectedIndex = -1;
            }
        }

        internal object GetValue(object item)
        {
            if (item == null || string.IsNullOrEmpty(ValueMember))
                return item;
            return TypeDescriptor.GetProperties(item)[ValueMember].GetValue(item);
        }
    }

    public class RepositoryItemCalendarTime : RepositoryItem
    {
        internal RepositoryItemCalendarTime(Control owner) : base(owner) { }
    }

    public class RepositoryItemDateEdit : RepositoryItemTextEdit
    {
        internal RepositoryItemDateEdit(TextBox owner) : base(owner)
        {
            CalendarTimeProperties = new RepositoryItemCalendarTime(owner);
        }

        public RepositoryItemCalendarTime CalendarTimeProperties { get; }
    }

    public class RepositoryItemRadioGroup : RepositoryItem
    {
        private readonly RadioGroup _owner;

        internal RepositoryItemRadioGroup(RadioGroup owner) : base(owner)
        {
            _owner = owner;
            Items = new RadioGroupItemCollection(owner);
        }

        public RadioGroupItemCollection Items { get; }

        public int Columns { get; set; }

        public HorzAlignment GlyphAlignment { get; set; }
    }

    public class RadioGroupItemCollection : List<RadioGroupItem>
    {
        private readonly RadioGroup _owner;

        internal RadioGroupItemCollection(RadioGroup owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Only AddRange makes radio buttons here. An item added with Add or another List method is
        /// kept but not shown, unlike DevExpress, where every added item appears.
        /// </summary>
        public new void AddRange(IEnumerable<RadioGroupItem> items)
        {
            foreach (RadioGroupItem item in items)
            {
                Add(item);
                _owner.AddButton(item.Description);
            }
        }
    }
}
