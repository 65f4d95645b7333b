// Stand-in for DevExpress: appearance and helper types of DevExpress.Utils, DevExpress.Data.Mask,
// DevExpress.LookAndFeel and DevExpress.Skins, as the program's forms use them.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center, Far }

    public enum ToolTipAnchor { Default, Object, Cursor }

    public class KeyShortcut
    {
        public KeyShortcut(Keys key) { Key = key; }

        public Keys Key { get; }
    }

    public class SuperToolTip { }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        internal Control Owner;

        private HorzAlignment _hAlignment;

        public HorzAlignment HAlignment
        {
            get { return _hAlignment; }
            set
            {
                _hAlignment = value;
                // Only a Label owner is aligned here, and always to the top. In DevExpress this
                // setting also aligns the text inside editors.
                if (Owner is Label label)
                    label.TextAlign = value == HorzAlignment.Center ? ContentAlignment.TopCenter
                                    : value == HorzAlignment.Far ? ContentAlignment.TopRight : ContentAlignment.TopLeft;
            }
        }
    }

    /// <summary>
    /// Font and colours of a control; a value set here is applied to the control it belongs to.
    /// </summary>
    public class AppearanceObject
    {
        internal Control Owner;

        private Font _font;
        private Color _foreColor;
        private Color _backColor;

        public AppearanceObject() : this(null) { }

        internal AppearanceObject(Control owner)
        {
            Owner = owner;
            TextOptions = new TextOptions { Owner = owner };
        }

        public AppearanceOptions Options { get; } = new AppearanceOptions();

        public TextOptions TextOptions { get; }

        public Font Font
        {
            get { return _font; }
            set { _font = value; if (Owner != null) Owner.Font = value; }
        }

        public Color ForeColor
        {
            get { return _foreColor; }
            set { _foreColor = value; if (Owner != null) Owner.ForeColor = value; }
        }

        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; if (Owner != null) Owner.BackColor = value; }
        }
    }

    public class SerializableAppearanceObject : AppearanceObject { }
}

namespace DevExpress.Data.Mask
{
    /// <summary>
    /// Names the regular-expression mask kind in MaskSettings.
    /// </summary>
    public class RegularMaskManager { }
}

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel { }
}

namespace DevExpress.Skins
{
    public class SkinManager { }
}
