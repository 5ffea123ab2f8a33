/*
 * Holds a login notification's URL, message text, error code and interaction flags, and classifies
 * it. It is valid when both Url and Message are non-empty; IsErrorNotification decides whether it
 * is an error.
 */
namespace Calrofen.OutlookPlugin.ClientApi
{
    public class LoginNotificationMessage
    {
        public string Url { get; set; }

        public string Message { get; set; }

        public string ErrorCode { get; set; }

        public bool IsInteractiveLogin { get; set; }

        public bool CloseDialog { get; set; }

        public bool IsValidNotification()
        {
            return !string.IsNullOrEmpty(this.Url) && !string.IsNullOrEmpty(this.Message);
        }

        /// <summary>
        /// All three must hold: not valid, not interactive, and a non-blank code that differs, by
        /// ordinal comparison, from the success code. A message with Url and Message set is never
        /// an error, whatever its code.
        /// </summary>
        public bool IsErrorNotification()
        {
            var hasErrorCode = !string.IsNullOrWhiteSpace(this.ErrorCode) &&
                               !this.ErrorCode.Equals(CalrofenClientApi.LoginSuccessfulErrorCode);

            return !this.IsValidNotification() && !this.IsInteractiveLogin && hasErrorCode;
        }
    }
}
