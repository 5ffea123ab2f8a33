namespace Calrofen.OutlookPlugin.Converters
{
    /// <summary>
    /// Provides <see cref="BrandImageConverter"/> instance via XAML markup system:
    /// <example>
    /// <code>
    /// xmlns:converters="clr-namespace:Calrofen.OutlookPlugin.Converters;assembly=OutlookPlugin"
    /// 
    /// &lt;UserControl.Resources&gt;
    ///    &lt;converters:BrandImageConverterExtension x:Key="BrandImageConverter" /&gt;
    /// &lt;/UserControl.Resources&gt;
    /// </code>
    /// </example>
    /// </summary>
    public class BrandImageConverterExtension : ConverterExtensionBase<BrandImageConverter>
    {
    }
}
