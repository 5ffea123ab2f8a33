/*
 * Measures the screen's horizontal DPI once, when the object is built, using a Graphics created
 * for a null window handle. It serves that fixed value from then on, so later changes to display
 * scaling are not picked up.
 */
using System;
using System.Drawing;
using NLog;

namespace Calrofen.OutlookPlugin.Integration
{
    public class DeviceGraphics : IDeviceGraphics
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly int dpiLevel;

        public DeviceGraphics()
        {
            dpiLevel = InitializeDpiLevel();
        }

        public int DpiLevel => dpiLevel;

        private int InitializeDpiLevel()
        {
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                int dpi = Convert.ToInt32(graphics.DpiX);
                Log.Info("Detected device graphics DPI level: DpiX={0}.", dpi);
                return dpi;
            }
        }
    }
}
