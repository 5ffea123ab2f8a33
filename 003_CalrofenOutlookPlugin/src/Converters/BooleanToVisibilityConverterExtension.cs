using System;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Calrofen.OutlookPlugin.Converters
{
    /// <summary>
    /// Provides <see cref="BooleanToVisibilityConverter"/> instance via XAML markup system:
    /// <example>
    /// <code>
    /// xmlns:conv="clr-namespace:Calrofen.OutlookPlugin.Converters;assembly=OutlookPlugin"
    /// 
    /// &lt;UserControl.Resources&gt;
    ///    &lt;conv:BooleanToVisibilityConverterExtension x:Key="BooleanToVisibilityConverter" /&gt;
    /// &lt;/UserControl.Resources&gt;
    /// </code>
    /// </example>
    /// </summary>
    public class BooleanToVisibilityConverterExtension : MarkupExtension
    {
        /// <summary>
        /// One converter instance is shared by all uses and is created on the first ProvideValue
        /// call.
        /// </summary>
        static BooleanToVisibilityConverter ConverterInstance;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (ConverterInstance == null)
            {
                ConverterInstance = new BooleanToVisibilityConverter();
            }
            return ConverterInstance;
        }
    }
}
