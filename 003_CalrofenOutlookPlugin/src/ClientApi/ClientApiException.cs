/*
 * Exception for failed Client API calls that carries the command context, a server error code and
 * that code's parameters. Every constructor ends in the five-parameter one, so the default message
 * and the parameter copy apply to all overloads. GetUserFriendlyMessage passes ErrorCode and the
 * given strings to ClientApiErrorCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calrofen.OutlookPlugin.ClientApi
{
    public class ClientApiException : Exception
    {
        public ClientApiException() :
            this(null)
        {
        }

        public ClientApiException(string message) :
            this(message, null, null)
        {
        }

        public ClientApiException(string message, CommandContext commandContext, Exception innerException) :
            this(message, commandContext, null, null, innerException)
        {
        }

        public ClientApiException(string message, CommandContext commandContext, string errorCode, IEnumerable<string> errorParameters) :
            this(message, commandContext, errorCode, errorParameters, null)
        {
        }

        /// <summary>
        /// A null message falls back to a fixed generic text, so Message always has content.
        /// </summary>
        public ClientApiException(string message, CommandContext commandContext, string errorCode, IEnumerable<string> errorParameters = null, Exception innerException = null) :
            base(message ?? "Error occured in Client API.", innerException)
        {
            CommandContext = commandContext;
            ErrorCode = errorCode;

            // The parameters are copied into a new list, so later changes to the caller's sequence
            // don't show here; null becomes an empty list.
            ErrorParameters = new List<string>(errorParameters ?? Enumerable.Empty<string>());
        }

        public CommandContext CommandContext { get; set; }

        public string ErrorCode { get; set; }

        public IEnumerable<string> ErrorParameters { get; set; }

        public string GetUserFriendlyMessage(LocalizedStrings strings)
        {
            return ClientApiErrorCode.GetUserFriendlyMessage(this.ErrorCode, strings);
        }
    }
}
