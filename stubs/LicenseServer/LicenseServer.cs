// STAND-IN for the maker's licence server, which cannot be had here. It answers the web API that
// 012's Registrierung posts to (/REGISTRIERUNG/v2/index.php?<request>) in the JSON shape that code
// reads, and always refuses: no registration is released, no module licensed, no machine found.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Stubs.LicenseServer
{
    public sealed class LicenseServerStandIn : HttpStandIn
    {
        public const string ApiPath = "/REGISTRIERUNG/v2/index.php";

        /// <param name="prefix">Such as http://127.0.0.1:48151/</param>
        public LicenseServerStandIn(string prefix) : base(prefix)
        {
        }

        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:48151/";
            using (new LicenseServerStandIn(prefix))
            {
                Console.WriteLine("Licence server stand-in on " + prefix + " (refuses every registration); Enter ends it.");
                Console.ReadLine();
            }
        }

        /// <summary>
        /// The answer to one request, by the request name after the '?'.
        /// </summary>
        private static string Answer(string path, string request)
        {
            if (path != ApiPath)
            {
                return null;
            }
            switch (request)
            {
                case "registration":
                    return "{\"success\":true,\"data\":{\"freigabe\":0,\"modules\":[],\"ID\":0}}";
                case "get":
                case "getmaschine":
                case "getmaschinebysystemkey":
                    return "{\"success\":false,\"data\":\"no machine found\"}";
                case "delete":
                    return "{\"success\":false,\"data\":\"no registration to delete\"}";
                default:
                    return "{\"success\":false,\"data\":\"unknown request\"}";
            }
        }

        protected override void Answer(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                reader.ReadToEnd();
            }
            var answer = Answer(context.Request.Url.AbsolutePath, context.Request.Url.Query.TrimStart('?'));
            var bytes = Encoding.UTF8.GetBytes(answer ?? "not found");
            context.Response.StatusCode = answer == null ? 404 : 200;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
