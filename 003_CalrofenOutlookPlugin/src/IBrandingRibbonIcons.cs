namespace Calrofen.OutlookPlugin
{
    /// <summary>
    /// Resource names of the brand's Ribbon button images.
    /// </summary>
    public interface IBrandingRibbonIcons
    {
        string AttachLinkIcon { get; }

        string UploadAndAttachLinkIcon { get; }

        string SettingsIcon { get; }

        string DevIcon { get; }
    }

    /// <summary>
    /// Screen properties that image choices depend on.
    /// </summary>
    public interface IDeviceGraphics
    {
        /// <summary>
        /// Horizontal DPI of the screen, 96 at 100 % scaling.
        /// </summary>
        int DpiLevel { get; }
    }

    /// <summary>
    /// Size suffixes, such as "32x32", of Ribbon images for a DPI level.
    /// </summary>
    public interface IOfficeRibbonImageSizes
    {
        string SmallImageSuffix(int dpiLevel);

        string LargeImageSuffix(int dpiLevel);
    }
}
