namespace Calrofen.OutlookPlugin.Converters
{
    /// <summary>
    /// Extension that provides access to <see cref="ChangedByUserConverter"/> instance in XAML.
    /// </summary>
    public class ChangedByUserConverterExtension : ConverterExtensionBase<ChangedByUserConverter>
    {
    }
}
