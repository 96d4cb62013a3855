/*
 * Checks for a new release by downloading a version string from a base address and comparing it
 * with the running version. It also compares dotted version strings numerically and builds the
 * installer's download address.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TorriNo.Utils
{
    public class UpdateManager
    {
        private readonly Downloader downloader;
        private readonly string downloadBaseUrl;
        private readonly AppSettings appSettings;

        public UpdateManager(AppSettings appSettings, string downloadBaseUrl)
        {
            this.appSettings = appSettings;
            downloader = new Downloader();
            // Trimming and re-adding the slash gives exactly one: "base//" and "base" both become
            // "base/".
            this.downloadBaseUrl = downloadBaseUrl.TrimEnd('/') + "/";
        }

        public bool IsNewVersion()
        {
            string versionUrl = downloadBaseUrl + "version.txt?machine=" + Environment.MachineName;

            string newVersionString = downloader.DownloadString(versionUrl);
            // for cut of line feeds or additional lines
            newVersionString = Regex.Replace(newVersionString, @"^(\S+).*$", "$1", RegexOptions.Singleline);

            // Any difference from the current version counts as new, including an older one.
            return newVersionString != appSettings.Version;
        }


        public static bool IsNewerThan(string thisVersion, string againstVersion)
        {
            return GetVersionAsNumber(thisVersion) > GetVersionAsNumber(againstVersion);
        }


        private static double GetVersionAsNumber(string thisVersion)
        {
            // The dot becomes the culture's decimal separator so float.Parse accepts it. Versions
            // compare as decimals, so "1.10" (1.1) is older than "1.9".
            thisVersion = thisVersion.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            return float.Parse(thisVersion);
        }

        public string InstallatorUrl
        {
            get
            {
                return downloadBaseUrl + "setup-" + appSettings.ApplicationNameInInstalatorFile + ".exe";
            }
        }
    }
}
