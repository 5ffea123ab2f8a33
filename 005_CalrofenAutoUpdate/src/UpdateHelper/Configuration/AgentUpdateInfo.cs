/*
 * Parses version-file text into update details: old, new and auto versions, a download address, an
 * auto-update flag and a SHA-256 hash string. Parse reads one key=value pair per line and hands
 * each known key to a small parser. That parser logs bad input and returns null or false instead
 * of throwing, so a partly broken file still yields an object. Missing keys leave their property
 * null, or false for the flag.
 */
using System;

using NLog;

namespace Calrofen.AutoUpdate.UpdateHelper.Configuration
{
    public class AgentUpdateInfo
    {
        private static readonly Logger Log = LogManager.GetLogger("AgentUpdateInfo");

        public AgentUpdateInfo()
        {
        }

        public Version OldVersion { get; set; }
        public Version NewVersion { get; set; }
        public Version AutoVersion { get; set; }
        public Uri DownloadUrl { get; set; }
        public bool IsAutoUpdateEnabled { get; private set; }
        public string FileHashSha256 { get; set; }

        /// <summary>
        /// The input must not be null. Keys are matched exactly and nothing is trimmed, so 'NewVer
        /// = 2.1' gives the unknown key 'NewVer ' and is ignored. When a key repeats, the last line
        /// wins, even if its value fails to parse and stores null.
        /// </summary>
        public static AgentUpdateInfo Parse(string versionFileContent)
        {
            var info = new AgentUpdateInfo();
            // Lines end with either LF or CRLF, so no value keeps a trailing '\r'.
            var lines = versionFileContent.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            foreach (var line in lines)
            {
                // Skips blank lines, '#' comment lines and lines starting with a carriage return,
                // which would otherwise yield keys with a leading '\r'.
                if (string.IsNullOrEmpty(line) || line.StartsWith("#") || line.StartsWith("\r"))
                {
                    continue;
                }
                // Only the first '=' separates key and value, so a value such as a URL query keeps
                // its own '=' signs.
                var parts = line.Split(new[] { '=' }, 2);
                // A line without '=' is logged and skipped. 'AutoUpdate=' still splits into two
                // parts, with an empty value that reaches the boolean parser and is logged as
                // invalid.
                if (parts.Length != 2)
                {
                    Log.Warn("Line does not contain key=value pair.");
                    Log.Trace("Invalid data: " + line);
                    continue;
                }
                string key = parts[0];
                string value = parts[1];
                switch (key)
                {
                    case "OldVer":
                        info.OldVersion = TryParseVersion(key, value);
                        break;
                    case "NewVer":
                        info.NewVersion = TryParseVersion(key, value);
                        break;
                    case "AutoVer":
                        info.AutoVersion = TryParseVersion(key, value);
                        break;
                    case "Download":
                        info.DownloadUrl = TryParseUrl(key, value);
                        break;
                    case "AutoUpdate":
                        info.IsAutoUpdateEnabled = TryParseBoolean(key, value);
                        break;
                    case "HashSha256":
                        info.FileHashSha256 = value;
                        break;
                    default:
                        Log.Trace("Ignoring unknown field with key '" + key + "'");
                        break;
                }
            }
            return info;
        }

        /// <summary>
        /// Version.TryParse yields null on failure, and Version needs at least a major and a minor
        /// part. So '3' or '2.x' stores null, replacing any earlier value for that key.
        /// </summary>
        private static Version TryParseVersion(string key, string value)
        {
            Version version;
            if (!Version.TryParse(value, out version))
            {
                Log.Error("Failed to parse version number of key '" + key + "'. Input value: '" + value + "'");
            }
            return version;
        }

        /// <summary>
        /// Only absolute URIs are accepted, so a relative path like '/files/agent.msi' is logged
        /// and stored as null.
        /// </summary>
        private static Uri TryParseUrl(string key, string value)
        {
            Uri url;
            if (!Uri.TryCreate(value, UriKind.Absolute, out url))
            {
                Log.Error("Failed to parse key '" + key + "' as Uri value. Input value: '" + value + "'");
            }
            return url;
        }

        /// <summary>
        /// Matching ignores case: '1', 'true' and 'TRUE' give true, and '0' and 'false' give false.
        /// Anything else, such as 'yes', is logged and treated as false, the same as an absent key.
        /// </summary>
        private static bool TryParseBoolean(string key, string value)
        {
            switch (value.ToLowerInvariant())
            {
                case "1": 
                case "true":
                    return true;
                case "0":
                case "false":
                    return false;
            }
            Log.Error("Failed to parse key '" + key + "' as boolean value. Input value: '" + value + "'");
            return false;
        }
    }
}
