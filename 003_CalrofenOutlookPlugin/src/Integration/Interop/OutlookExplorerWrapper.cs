/*
 * Extends the NetOffice Explorer proxy so the add-in can track one selected mail item. Assigning
 * SelectedMailItem moves the add-in's mail event subscriptions from the old item to the new one,
 * and the inline response handler feeds that setter. The wrapper shares the original proxy's COM
 * object and disposes that proxy together with itself.
 */
using NetOffice.OutlookApi;
using NLog;

namespace Calrofen.OutlookPlugin.Integration.Interop
{
    internal class OutlookExplorerWrapper : NetOffice.OutlookApi.Explorer
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private MailItem selectedMailItem;
        private Explorer explorer;
        private ShareAddIn shareAddIn;

        public OutlookExplorerWrapper(ShareAddIn shareAddIn, Explorers parentObject, Explorer comProxy)
            : base(parentObject, comProxy.UnderlyingObject)
        {
            this.shareAddIn = shareAddIn;
            explorer = comProxy;
        }

        public MailItem SelectedMailItem
        {
            get
            {
                return selectedMailItem;
            }
            set
            {
                // Assigning the same item again unregisters and then re-registers its events,
                // while assigning null only unregisters the old item.
                if (selectedMailItem != null)
                {
                    shareAddIn.MailItem_UnregisterEvents(selectedMailItem);
                }

                selectedMailItem = value;

                if (selectedMailItem != null)
                {
                    shareAddIn.MailItem_RegisterEvents(selectedMailItem);
                }
            }
        }

        public override void Dispose()
        {
            Log.Trace("Outlook.ExplorerWrapper disposing.");
            base.Dispose();
            selectedMailItem?.Dispose();
            explorer.Dispose();
            shareAddIn = null;
        }

        internal void ExplorerOnInlineResponseEvent(NetOffice.COMObject item)
        {
            Log.Trace("Outlook.Explorer.InlineResponseEvent handler.");

            // Items that are not mail items leave the current selection unchanged.
            var mailItem = item as MailItem;
            if (mailItem != null)
            {
                SelectedMailItem = mailItem;
            }
        }
    }
}
