using System.Runtime.InteropServices;
using NLog;
using NetOffice.OutlookApi;
using NetOffice.WordApi;
using Calrofen.OutlookPlugin.Helpers.MailItemHelper;

namespace Calrofen.OutlookPlugin.Helpers.OutlookApi
{
    /// <summary>
    /// Outlook object model calls that may fail with a COM error, made safe for the plugin.
    /// </summary>
    public static class OutlookApiExtensions
    {
        /// <summary>
        /// Name of the bookmark Outlook puts around the signature it inserts.
        /// </summary>
        public const string SignatureBookmarkName = "_MailAutoSig";

        private static readonly Logger Log = LogManager.GetLogger("OutlookApiExtensions");

        /// <summary>
        /// The Word document the inspector edits its item in, or null when it has none or Outlook
        /// refuses it.
        /// </summary>
        public static Document GetWordEditorSafe(this _Inspector inspector)
        {
            try
            {
                return inspector.WordEditor as Document;
            }
            catch (COMException ex)
            {
                Log.Warn(ex, "Failed to get WordEditor of the inspector.");
                return null;
            }
        }

        /// <summary>
        /// The mail's conversation index, or an empty text when Outlook cannot give it.
        /// </summary>
        public static string ConversationIndexSafe(this MailItem mailItem)
        {
            try
            {
                return mailItem.ConversationIndex;
            }
            catch (COMException ex)
            {
                Log.Warn(ex, "Failed to get ConversationIndex of the mail item.");
                return string.Empty;
            }
        }

        public static IMailItem ToInterface(this MailItem mailItem)
        {
            return new OutlookMailItem(mailItem);
        }

        /// <summary>
        /// The bookmark of the signature Outlook inserted into the mail, or null.
        /// </summary>
        public static Bookmark GetEmailSignature(this Document document)
        {
            return document.Bookmarks.Exists(SignatureBookmarkName) ? document.Bookmarks[SignatureBookmarkName] : null;
        }
    }
}
