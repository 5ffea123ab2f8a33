using System;

namespace Calrofen.OutlookPlugin.Outlook2010
{
    /// <summary>
    /// Resource names are chosen once in the constructor, so a later change in DPI level is not
    /// picked up by this instance.
    /// </summary>
    public class PelvaLiningRibbonIcons : IBrandingRibbonIcons
    {
        private const string RibbonIconsResourcePath = "Calrofen.OutlookPlugin.Images.UserInterface.";
        private readonly IDeviceGraphics deviceGraphics;
        private readonly IOfficeRibbonImageSizes ribbonImageSizes;

        public PelvaLiningRibbonIcons(IDeviceGraphics deviceGraphics, IOfficeRibbonImageSizes ribbonImageSizes)
        {
            this.deviceGraphics = deviceGraphics;
            this.ribbonImageSizes = ribbonImageSizes;
            InitializeImagesResourceNames();
        }

        public string AttachLinkIcon { get; private set; }
        public string UploadAndAttachLinkIcon { get; private set; }
        public string SettingsIcon { get; private set; }
        public string DevIcon { get; private set; }

        private void InitializeImagesResourceNames()
        {
            // The DPI level is read again for each icon.
            AttachLinkIcon = FormatImageResourceName("icon_calrofen", ribbonImageSizes.LargeImageSuffix(deviceGraphics.DpiLevel));
            UploadAndAttachLinkIcon = FormatImageResourceName("icon_upload", ribbonImageSizes.LargeImageSuffix(deviceGraphics.DpiLevel));
            SettingsIcon = FormatImageResourceName("icon_settings", ribbonImageSizes.LargeImageSuffix(deviceGraphics.DpiLevel));
            DevIcon = FormatImageResourceName("icon_dev", ribbonImageSizes.LargeImageSuffix(deviceGraphics.DpiLevel));
        }

        private string FormatImageResourceName(string imageName, string imageSuffix)
        {
            // The base path already ends with a dot, so the result looks like
            // "Calrofen.OutlookPlugin.Images.UserInterface.icon_settings_<suffix>.png".
            return RibbonIconsResourcePath + String.Format("{0}_{1}.png", imageName, imageSuffix);
        }
    }
}
