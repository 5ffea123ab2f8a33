/*
 * Carries a dialog's outcome: the simple result, an optional check box state and optional public
 * link parameters.
 */
using Calrofen.OutlookPlugin.ClientApi;

namespace Calrofen.OutlookPlugin.Integration
{
    public class ExtendedDialogResult
    {
        private ExtendedDialogResult()
        {
        }

        internal ExtendedDialogResult(DialogSimpleResult result, bool? checkBoxValue = null) : this()
        {
            Result = result;
            CheckBoxValue = checkBoxValue;
        }

        /// <summary>
        /// One shared instance with default values; its setters are public, so a change to it is
        /// seen by every holder.
        /// </summary>
        public static readonly ExtendedDialogResult Empty = new ExtendedDialogResult();

        public bool? CheckBoxValue { get; set; }

        public DialogSimpleResult Result { get; set; }

        public PublicLinkParameters PublicLinkParameters { get; set; }
    }
}
