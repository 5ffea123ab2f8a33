/*
 * Maps a DPI value to the size suffix of ribbon images, with large images always twice the small
 * size. The thresholds are inclusive: 120 DPI gives 20x20 and 40x40, while 121 gives 24x24 and
 * 48x48.
 */
namespace Calrofen.OutlookPlugin.Integration
{
    public class OfficeRibbonImageSizes : IOfficeRibbonImageSizes
    {
        public string SmallImageSuffix(int dpiLevel)
        {
            if (dpiLevel <= 96)
                return "16x16";

            if (dpiLevel <= 120)
                return "20x20";

            if (dpiLevel <= 144)
                return "24x24";

            return "32x32";
        }

        public string LargeImageSuffix(int dpiLevel)
        {
            if (dpiLevel <= 96)
                return "32x32";

            if (dpiLevel <= 120)
                return "40x40";

            if (dpiLevel <= 144)
                return "48x48";

            return "64x64";
        }
    }
}
