/*
 * Release details that Helpers.GetCloudAppInfoAsync deserializes from the version-info JSON.
 */
using System;

namespace VmsInstaller
{
    public class AppInfo
    {
        public string Version { get; set; }

        public string MainFileName { get; set; }

        public string ConfigFileName { get; set; }

        public string WebFileName { get; set; }
    }
}
