using System;
using System.Collections.Generic;
using Calrofen.OutlookPlugin.Http.Models;

namespace Calrofen.OutlookPlugin.ClientApi
{
    /// <summary>
    /// Turns server error codes into texts for the user.
    /// </summary>
    public static class ClientApiErrorCode
    {
        /// <summary>
        /// Login result codes and the suffix of their LoginView_Error_LoginErrorCode_* text.
        /// </summary>
        private static readonly IDictionary<string, string> LoginMessageKeys = new Dictionary<string, string>
        {
            { CalrofenClientApi.LoginIncorrectCredentialsErrorCode, "incorrectCredentials" },
            { CalrofenClientApi.LoginTwoFaCodeRequiredErrorCode, "twoFaCodeRequired" },
            { CalrofenClientApi.LoginTwoFaCodeExpiredErrorCode, "twoFaCodeExpired" },
            { CalrofenClientApi.LoginTwoFaCodeInvalidErrorCode, "twoFaCodeInvalid" },
            { CalrofenClientApi.LoginTwoFaSetupRequiredErrorCode, "twoFaSetupRequired" },
            { CalrofenClientApi.LoginChooseUserErrorCode, "LinkedAccounts" },
            { CalrofenClientApi.LoginChooseUserAccountIsInvalid, "ChooseUserAccountIsInvalid" },
            { CalrofenClientApi.LoginAccountExpired, "accountExpired" },
            { CalrofenClientApi.LoginAccountIsDisabled, "accountIsDisabled" },
            { CalrofenClientApi.LoginAccountIsDeactivated, "accountIsDeactivated" },
            { CalrofenClientApi.LoginAccountIsDeleted, "accountIsDeleted" },
            { CalrofenClientApi.LoginAccountIsInvalid, "AccountIsInvalid" },
            { CalrofenClientApi.LoginAccountIsPasswordLocked, "PasswordIsLocked" },
            { CalrofenClientApi.DeviceNotApproved, "deviceNotApproved" },
            { CalrofenClientApi.DeviceIsDeleted, "deviceIsDeleted" },
            { CalrofenClientApi.DeviceIsDisabled, "deviceIsDisabled" }
        };

        /// <summary>
        /// The login text for a login result code, or null for any other code.
        /// </summary>
        public static string GetUserFriendlyLoginMessage(string errorCode, LocalizedStrings strings)
        {
            return errorCode != null && LoginMessageKeys.TryGetValue(errorCode, out var suffix)
                ? strings.GetLocalizationKey("LoginView_Error_LoginErrorCode_" + suffix)
                : null;
        }

        /// <summary>
        /// Login codes give their login text, and each ErrorResponseCode member (the exact,
        /// case-sensitive name) its CalrofenClientApi_Error_* text, e.g. "fileNotFound" gives
        /// CalrofenClientApi_Error_FileNotFound. Any other code, or none, gives the default text.
        /// </summary>
        public static string GetUserFriendlyMessage(string errorCode, LocalizedStrings strings)
        {
            var loginMessage = GetUserFriendlyLoginMessage(errorCode, strings);
            if (loginMessage != null)
            {
                return loginMessage;
            }

            if (!string.IsNullOrEmpty(errorCode) && Enum.IsDefined(typeof(ErrorResponseCode), errorCode))
            {
                return strings.GetLocalizationKey("CalrofenClientApi_Error_" + char.ToUpperInvariant(errorCode[0]) + errorCode.Substring(1));
            }

            return strings.CalrofenClientApi_Error_Default_Unknown;
        }
    }
}
