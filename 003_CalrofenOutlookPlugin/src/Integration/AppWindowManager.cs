/*
 * Extends the Caliburn.Micro window manager so a debug log entry names the model's runtime type
 * before each dialog is shown through the base implementation.
 */
using Caliburn.Micro;
using NLog;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calrofen.OutlookPlugin.Integration
{
    public class AppWindowManager : WindowManager
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public override Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            // A null model skips the log entry but is still passed on to the base call.
            if (rootModel != null)
            {
                Log.Debug("Requested to ShowDialog() for model {0}.", rootModel.GetType().FullName);
            }

            return base.ShowDialogAsync(rootModel, context, settings);
        }
    }
}
