/*
 * Parses installer version strings into System.Version values to decide whether the cloud release
 * is newer than the installed one, and turns a dpkg listing line into the same "v"-prefixed form.
 */
using System;
using System.Text.RegularExpressions;

namespace VmsInstaller
{
    internal static class VmsVersionHelpers
    {
        private const string VmsVersionPattern =
            @"^v(\d+)\.(\d+)\.(\d+)(dev|rc)?(-\d+)?-b(\d+)$";

        private const int PatternGroupsCount = 7;

        private const int MajorIndex = 1;
        private const int MinorIndex = 2;
        private const int BuildIndex = 3;
        private const int RevisionIndex = 6;

        internal static bool IsNewVmsExists(string currentVersionString, string cloudVersionString)
        {
            var currentVersion = GetVmsVersion(currentVersionString);
            var cloudVersion = GetVmsVersion(cloudVersionString);

            // False when either string fails to parse, including numbers too large for int, so an
            // unrecognised format never reports an update; cloud "v1.2.0-b11" against current
            // "v1.2.0-b10" gives true.
            return currentVersion != null && cloudVersion != null && cloudVersion > currentVersion;
        }

        private static Version GetVmsVersion(string version)
        {
            var match = Regex.Match(version, VmsVersionPattern);
            if (match.Success && match.Groups.Count == PatternGroupsCount)
            {
                if (int.TryParse(match.Groups[MajorIndex].Value, out var major) &&
                    int.TryParse(match.Groups[MinorIndex].Value, out var minor) &&
                    int.TryParse(match.Groups[BuildIndex].Value, out var build) &&
                    int.TryParse(match.Groups[RevisionIndex].Value, out var revision))
                {
                    return new Version(major, minor, build, revision);
                }
            }

            return null;
        }

        /// <summary>
        /// Получить версию VMS из строки в формате dpkg: "ii" name version
        /// </summary>
        public static string GetVmsVersionFromDpkgFormat(string version)
        {
            // Splits on spaces only, dropping empties, so "ii  pkg  1.2.3-b4  amd64" yields
            // "v1.2.3-b4"; a line not starting with "ii" or with fewer than three fields gives
            // null.
            string[] tokens = version.Split(new[] {" "}, StringSplitOptions.RemoveEmptyEntries);

            if (tokens.Length >= 3 && tokens[0] == "ii")
            {
                return "v" + tokens[2];
            }

            return null;
        }
    }
}
