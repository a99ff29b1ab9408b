// STAND-IN for the maker's update server, which cannot be had here. It serves the version list
// and the files of a folder: one subfolder per application key, one file per version named
// <name>_<version>[_beta].<extension>, e.g. IM32UPD/infoman_2.1.0.zip or IM32UPD/infoman_2.2.0_beta.zip;
// the file's time is the version's date. The list is computed from the folder on every request.
//   GET /versions.json        {"apps":{"KEY":[{"version","beta","date","file"}, ...]}}
//   GET /files/KEY/FILE       the file
//   GET /proxy/KEY/FILE       the file with every byte inverted, as the maker's download proxy sends it
//   GET /FILE                 a file of the folder itself, such as the updater's installer JalvoTorInstaller
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Stubs.UpdateServer
{
    public sealed class UpdateServerStandIn : HttpStandIn
    {
        private readonly string root;

        /// <param name="prefix">Such as http://127.0.0.1:48152/</param>
        /// <param name="root">The folder with one subfolder per application key.</param>
        public UpdateServerStandIn(string prefix, string root) : base(prefix)
        {
            this.root = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar);
        }

        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("UpdateServer.exe <folder> [prefix, default http://127.0.0.1:48152/]");
                return;
            }
            var prefix = args.Length > 1 ? args[1] : "http://127.0.0.1:48152/";
            using (new UpdateServerStandIn(prefix, args[0]))
            {
                Console.WriteLine("Update server stand-in on " + prefix + " serving " + args[0] + "; Enter ends it.");
                Console.ReadLine();
            }
        }

        /// <summary>
        /// The version list of the folder.
        /// </summary>
        public string GetVersionList()
        {
            var apps = new JObject();
            foreach (var appDirectory in Directory.GetDirectories(root).OrderBy(d => d))
            {
                var versions = new JArray();
                foreach (var file in Directory.GetFiles(appDirectory).OrderBy(f => f))
                {
                    var name = Path.GetFileNameWithoutExtension(file);
                    var parts = name.Split('_');
                    var beta = parts.Length > 2 && string.Equals(parts[parts.Length - 1], "beta", StringComparison.OrdinalIgnoreCase);
                    // A version file has an extension such as .zip or .exe, not a version number's last part.
                    if (!Path.GetExtension(file).Any(char.IsLetter) || parts.Length < 2 || !Version.TryParse(parts[parts.Length - (beta ? 2 : 1)], out var version))
                    {
                        continue;
                    }
                    versions.Add(new JObject
                    {
                        ["version"] = version.ToString(),
                        ["beta"] = beta,
                        ["date"] = File.GetLastWriteTimeUtc(file),
                        ["file"] = Path.GetFileName(file)
                    });
                }
                apps[Path.GetFileName(appDirectory)] = versions;
            }
            return new JObject { ["apps"] = apps }.ToString();
        }

        protected override void Answer(HttpListenerContext context)
        {
            var segments = context.Request.RawUrl.Split('?')[0].Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            byte[] body = null;
            if (segments.Length == 1 && segments[0] == "versions.json")
            {
                body = Encoding.UTF8.GetBytes(GetVersionList());
                context.Response.ContentType = "application/json; charset=utf-8";
            }
            else if (segments.Length == 1 || (segments.Length == 3 && (segments[0] == "files" || segments[0] == "proxy")))
            {
                var file = Path.GetFullPath(Path.Combine(root, segments.Length == 1 ? segments[0] : Path.Combine(segments[1], segments[2])));
                if (file.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) && File.Exists(file))
                {
                    body = File.ReadAllBytes(file);
                    if (segments.Length == 3 && segments[0] == "proxy")
                    {
                        for (var i = 0; i < body.Length; i++)
                        {
                            body[i] = (byte)~body[i];
                        }
                    }
                    context.Response.ContentType = "application/octet-stream";
                }
            }

            if (body == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
