/*
 * Describes one client API command by its name, numeric id, target URI and request id, as carried
 * by ClientApiException. Values are set only in the constructor, and ToString gives a one-line
 * summary.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace Calrofen.OutlookPlugin.ClientApi
{
    [DebuggerDisplay("Command {CommandName}, Id={CommandId}, Uri={CommandUri}, ReqId={CommandReqId}")]
    public class CommandContext
    {
        /// <summary>
        /// requestId defaults to "N/A" when the caller has none; the other values are stored as
        /// given, nulls included.
        /// </summary>
        public CommandContext(string commandName, long commandId, Uri commandUri, string requestId = "N/A")
        {
            CommandName = commandName;
            CommandId = commandId;
            CommandUri = commandUri;
            CommandReqId = requestId;
        }

        public string CommandName { get; private set; }

        public long CommandId { get; private set; }

        public Uri CommandUri { get; private set; }

        public string CommandReqId { get; private set; }

        /// <summary>
        /// The values are formatted in the invariant culture and taken as they are, braces included.
        /// </summary>
        public override string ToString()
        {
            // For name "upload", id 7, a null URI and no request id this gives 'upload' (Id=7,
            // Uri=, ReqId=N/A).
            return string.Format(
                CultureInfo.InvariantCulture,
                "'{0}' (Id={1}, Uri={2}, ReqId={3})", CommandName, CommandId, CommandUri, CommandReqId);
        }
    }
}
