using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using de.BrileTia.Core.IO;
using Newtonsoft.Json.Linq;

namespace de.BrileTia.Updater
{
    /// <summary>
    /// One downloadable version of an application.
    /// </summary>
    public class VersionInfo
    {
        public DateTime Date { get; set; }

        /// <summary>
        /// The name of the file, which also tells its kind (zip or exe).
        /// </summary>
        public string DownloadFileName { get; set; }

        public string DownloadURL { get; set; }

        public bool IsBeta { get; set; }

        public Version Version { get; set; }

        public override string ToString() => Version + (IsBeta ? " (Beta)" : string.Empty);
    }

    /// <summary>
    /// The versions of one application that the update server offers.
    /// </summary>
    public class ApplicationInfo : List<VersionInfo>
    {
        public ApplicationInfo(string appKey)
        {
            AppKey = appKey;
        }

        public string AppKey { get; }

        /// <summary>
        /// The highest version; betas only when <paramref name="includeBeta"/>. Null when none is
        /// left.
        /// </summary>
        public VersionInfo GetNewest(bool includeBeta)
        {
            return this.Where(v => includeBeta || !v.IsBeta).OrderByDescending(v => v.Version).FirstOrDefault();
        }
    }

    /// <summary>
    /// The applications that the update server offers.
    /// </summary>
    public class ApplictionCollection : Collection<ApplicationInfo>
    {
        /// <summary>
        /// The application with this key, compared ignoring case; null when the server does not
        /// offer it.
        /// </summary>
        public ApplicationInfo FindAppInfo(string appKey)
        {
            return this.FirstOrDefault(a => string.Equals(a.AppKey, appKey, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// Reads the version list of the update server: the JSON document <c>/versions.json</c>,
    /// <c>{"apps":{"KEY":[{"version":"1.2.0","beta":false,"date":"2026-01-31T00:00:00Z","file":"key_1.2.0.zip"}]}}</c>.
    /// A file is downloaded from <c>/files/KEY/FILE</c>, or through the proxy from
    /// <c>/proxy/KEY/FILE</c>, which sends every byte inverted.
    /// </summary>
    public static class UpdateChecker
    {
        /// <summary>
        /// The appSettings key "UpdateServerAdresse" of the program's configuration, else the
        /// maker's server.
        /// </summary>
        public static readonly string UpdateServerAdresse = (ConfigurationManager.AppSettings["UpdateServerAdresse"] ?? "https://updates.example").TrimEnd('/');

        /// <summary>
        /// Every version of every application on the server; throws when the server cannot be
        /// reached or its answer cannot be read.
        /// </summary>
        public static ApplictionCollection GetNewestVersions(bool useProxy)
        {
            string json;
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                json = client.DownloadString(UpdateServerAdresse + "/versions.json");
            }

            var result = new ApplictionCollection();
            foreach (var app in ((JObject)JObject.Parse(json)["apps"]).Properties())
            {
                var info = new ApplicationInfo(app.Name);
                foreach (var version in app.Value.Children<JObject>())
                {
                    var file = (string)version["file"];
                    info.Add(new VersionInfo
                    {
                        Version = Version.Parse((string)version["version"]),
                        IsBeta = (bool?)version["beta"] ?? false,
                        Date = (DateTime?)version["date"] ?? DateTime.MinValue,
                        DownloadFileName = file,
                        DownloadURL = UpdateServerAdresse + (useProxy ? "/proxy/" : "/files/") + Uri.EscapeDataString(app.Name) + "/" + Uri.EscapeDataString(file)
                    });
                }
                result.Add(info);
            }
            return result;
        }
    }

    public static class UpdaterHelper
    {
        /// <summary>
        /// The file the updater writes its executable's path into, so that other applications can
        /// start it.
        /// </summary>
        public static string InstallPathFileName => Path.Combine(LSPath.SettingsDirectory, "UpdaterInstallPath.txt");
    }
}
