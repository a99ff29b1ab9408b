/*
 * Status codes of a licence check, plus the immutable result object that carries the status,
 * licensed modules, device ID and any exception. FromJToken maps the server's "freigabe" number
 * straight onto the enum. Registrierung sets the other negative codes for local and web failures.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using de.BrileTia.Core;
using Newtonsoft.Json.Linq;

namespace de.BrileTia.Registrierung
{
    public enum Status
    {
        [Core.LSDescription("Freigegeben")]
        RegistrierungFreigegeben = 1,
        [Core.LSDescription("Gesperrt")]
        RegistrierungNichtFreigegeben = 0,
        [Core.LSDescription("Gelöscht")]
        RegistrierungGeloescht = -1,
        RegistrierungFehlendeDaten = -2,
        WebFehler = -3,
        OhneInternetAbgelaufen = -4,

        UnbekannterFehler = -5,
        LokaleIniNichtErstellt = -6,
        ValidationFehlgeschlagen = -7,

        /// <summary>
        /// The program's answer: the licence server released the registration.
        /// </summary>
        Success = 2,
        /// <summary>
        /// The program's answer for every other outcome: no licensed module.
        /// </summary>
        NoAccess = -8,
    }

    public class StatusResponse
    {
        /// <summary>
        /// Modules are wrapped in a ReadOnlyCollection over the given list; null stays null.
        /// </summary>
        private StatusResponse(Status s, IList<string> modules, Exception ex, long? deviceID)
        {
            Status = s;
            Modules = modules != null ? new ReadOnlyCollection<string>(modules) : null;
            Exception = ex;
            DeviceID = deviceID;
        }

        public long? DeviceID { get; }

        public Exception Exception { get; }

        public ReadOnlyCollection<string> Modules { get; }

        public IRegForm SettingsDir { get; internal set; }

        public Status Status { get; }

        public static StatusResponse FromException(Status s, Exception ex)
        {
            return new StatusResponse(s, null, ex, null);
        }

        public static StatusResponse FromStatus(Status s)
        {
            return new StatusResponse(s, null, null, null);
        }

        internal static StatusResponse FromStatus(Status s, IList<string> modules, long? deviceID)
        {
            return new StatusResponse(s, modules, null, deviceID);
        }

        public override string ToString()
        {
            // Example output for a web failure: "Status: WebFehler; Exception: <details>; Modules:
            // null".
            return $"Status: {Status}; Exception: {Exception?.ToDetailedString() ?? "null"}; Modules: {Modules?.Count.ToString() ?? "null"}";
        }

        /// <summary>
        /// The reply must be an object holding freigabe, modules and ID, or
        /// InvalidOperationException is thrown; GetStatusFromServer turns that into WebFehler.
        /// </summary>
        internal static StatusResponse FromJToken(JToken response)
        {
            if (!(response is JObject o))
            {
                throw new InvalidOperationException("can not convert serverresponse to StatusResponse");
            }
            if (!o.ContainsKey("freigabe"))
            {
                throw new InvalidOperationException("key freigabe missing in response");
            }
            if (!o.ContainsKey("modules"))
            {
                throw new InvalidOperationException("key modules missing in response");
            }
            if (!o.ContainsKey("ID"))
            {
                throw new InvalidOperationException("key ID missing in response");
            }
            // The integer is cast without a range check, so 1 gives RegistrierungFreigegeben and
            // any value without a named member still casts.
            var stat = (Status)o["freigabe"].Value<int>();
            var id = o["ID"].Value<long>();
            List<string> modules = null;
            // A "modules" value that is not an array, such as null, leaves Modules null; each
            // array element is read as a string.
            if (o["modules"] is JArray modArr)
            {
                modules = new List<string>(modArr.Count);
                foreach (var m in modArr)
                {
                    modules.Add(m.Value<string>());
                }
            }
            return new StatusResponse(stat, modules, null, id);
        }
    }
}
