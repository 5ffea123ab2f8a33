using System.Collections.Generic;
using System.Linq;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;

namespace Calrofen.OutlookPlugin.Helpers.MailItemHelper
{
    /// <summary>
    /// What OutlookMailItemHelper needs of a mail: its attachments and its text user properties.
    /// </summary>
    public interface IMailItem
    {
        IEnumerable<UserPropertyAttachment> Attachments { get; }

        /// <summary>
        /// The text of the user property, or null when the mail has none of that name.
        /// </summary>
        string GetUserProperty(string name);

        /// <summary>
        /// Sets the text of the user property, adding it when missing; null deletes it.
        /// </summary>
        void SetUserProperty(string name, string value);
    }

    /// <summary>
    /// IMailItem over an Outlook mail.
    /// </summary>
    public class OutlookMailItem : IMailItem
    {
        private readonly MailItem mailItem;

        public OutlookMailItem(MailItem mailItem)
        {
            this.mailItem = mailItem;
        }

        public IEnumerable<UserPropertyAttachment> Attachments => mailItem.Attachments.Select(a => new UserPropertyAttachment(a)).ToList();

        public string GetUserProperty(string name)
        {
            return mailItem.UserProperties.Find(name)?.Value as string;
        }

        public void SetUserProperty(string name, string value)
        {
            var property = mailItem.UserProperties.Find(name);
            if (value == null)
            {
                property?.Delete();
                return;
            }

            (property ?? mailItem.UserProperties.Add(name, OlUserPropertyType.olText)).Value = value;
        }
    }
}
