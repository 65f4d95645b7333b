using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace CommonLib.Attributes
{
    /// <summary>
    /// Редактор строкового свойства: значение, введенное в сетке свойств, сохраняется без начальных и конечных пробелов.
    /// </summary>
    public class TrimTextBlockUITypeEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return (value as string)?.Trim() ?? value;
        }
    }
}
