/*
 * Static entry point for the licence check. GetRegform builds a form for an application and
 * optionally reads its saved settings. RegistrierungPruefen validates the form locally, asks the
 * server for the status, updates the offline counter, writes the form back, and records the last
 * form and response for LastModules. Every server call posts the form fields through
 * GetWebResponse and expects a JSON object with "success" and "data". The other methods fill a
 * form from server data by customer number or machine key, or delete the registration on the
 * server.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

using Microsoft.Win32;

using de.BrileTia.Core;
using de.BrileTia.Core.Diagnostics;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Specialized;
using System.Configuration;

namespace de.BrileTia.Registrierung
{
    internal static class Registrierung
    {
        /// <summary>
        /// Fixed once in the static constructor for the process lifetime.
        /// </summary>
        public static readonly string RegistrierungsServerAdresse;

        /// <summary>
        /// The maker's licence server; only a check against it can release the licence.
        /// </summary>
        public const string EingebauteServerAdresse =
             "https://nordwerk.example";

        /// <summary>
        /// Trailing slashes are trimmed so that appended paths such as
        /// "/REGISTRIERUNG/v2/index.php" begin with exactly one slash.
        /// </summary>
        static Registrierung()
        {
            // The appSettings key "RegistrierungsServerAdresse" of the program's configuration
            // points the check at another server.
            RegistrierungsServerAdresse =
             (ConfigurationManager.AppSettings["RegistrierungsServerAdresse"] ??
             EingebauteServerAdresse).TrimEnd('/');
        }

        public static IRegForm LastCheckedRegForm { get; private set; }
        /// <summary>
        /// Prefers the modules of the last server response when that response released the
        /// registration. Otherwise it falls back to the modules saved in the last checked form from
        /// an earlier release, and returns null if neither is available.
        /// </summary>
        public static IReadOnlyCollection<string> LastModules
        {
            get
            {
                if (LastStatusRsponse != null &&
                    LastStatusRsponse.Status == Status.RegistrierungFreigegeben)
                {
                    return LastStatusRsponse.Modules;
                }
                else if (LastCheckedRegForm != null &&
                         LastCheckedRegForm.LastModules != null)
                {
                    return LastCheckedRegForm.LastModules.AsReadOnly();
                }
                return null;
            }
        }

        public static StatusResponse LastStatusRsponse { get; private set; }

        /// <summary>
        /// A customer number of 0 throws; that exception is traced and rethrown. A server reply
        /// with success false returns false and leaves the form unchanged. On success, six contact
        /// fields are overwritten; the customer number and Standort stay as they are.
        /// </summary>
        public static bool FillFormFromExistingCustomerNumber(IRegFormData data)
        {
            TraceHelper.Enter("FillFormFromExistingCustomerNumber");
            bool success = false;
            try
            {
                if (data.Kundennummer == 0)
                {
                    throw new InvalidOperationException("kundenummer nicht gesetzt!");
                }
                var response = GetWebResponse(RegistrierungsServerAdresse + "/REGISTRIERUNG/v2/index.php?get", data, out success);
                if (!success)
                {
                    return false;
                }
                data.Firma = response.Value<string>("firma");
                data.Name = response.Value<string>("name");
                data.Adresse = response.Value<string>("strasse");
                data.PLZOrt = response.Value<string>("plzort");
                data.Telefon = response.Value<string>("telefon");
                data.EMail = response.Value<string>("email");
                return true;
            }
            catch (Exception ex)
            {
                TraceHelper.TraceError(ex.ToString());
                success = false;
                throw;
            }
            finally
            {
                TraceHelper.ExitReturn(success);
            }
        }

        /// <summary>
        /// Looks the machine up by its system key. Request failures become false rather than
        /// exceptions.
        /// </summary>
        public static bool FillFormFromExistingMaschine(IRegForm form)
        {
            return VersucheMaschienenDatenVonServerZuLaden(form, "getmaschinebysystemkey");
        }

        public static IRegForm GetRegform(string applicationName, bool readSettings)
        {
            bool readResult;
            return GetRegform(applicationName, readSettings, out readResult);
        }

        /// <summary>
        /// Always builds a Net45RegForm. Softwarename is set before Read because the file name
        /// depends on it. Read exceptions are swallowed, so readResult stays false and the form
        /// keeps only its system data.
        /// </summary>
        public static IRegForm GetRegform(string applicationName, bool readSettings, out bool readResult)
        {
            readResult = false;
            IRegForm rf = null;
            try
            {
                TraceHelper.Enter(
                    new Dictionary<string, object>
                    {
                        {"applicationName", applicationName },
                        {"readSettings", readSettings },
                    });
                rf = new Net45RegForm();
                TraceHelper.TraceInformation(rf.GetType().FullName);
                rf.Softwarename = applicationName;
                rf.SystemDatenFuellen();
                if (readSettings)
                {
                    try
                    {
                        readResult = rf.Read();
                    }
                    catch (Exception)
                    {
                        // IGNORED
                    }
                }
                return rf;
            }
            finally
            {
                TraceHelper.TraceInformation("readResult: " + readResult);
                TraceHelper.ExitReturn(rf);
            }
        }

        /// <summary>
        /// Request exceptions propagate to the caller. On success the counter is set past the
        /// limit, for example 30 + 1 = 31, and written, so a later check that does not release the
        /// registration reaches 32 and ends as OhneInternetAbgelaufen.
        /// </summary>
        public static bool Loeschen(IRegForm form)
        {
            TraceHelper.Enter();
            bool success = false;
            try
            {
                GetWebResponse(RegistrierungsServerAdresse + "/REGISTRIERUNG/v2/index.php?delete", form, out success);
                if (success)
                {
                    form.TageOhneInternet = form.MaxTageOhneInternet + 1;
                    form.Write();
                }
                return success;
            }
            finally
            {
                TraceHelper.ExitReturn(success);
            }
        }

        public static StatusResponse RegistrierungPruefen(IRegForm form)
        {
            TraceHelper.Enter();
            StatusResponse res = StatusResponse.FromStatus(Status.RegistrierungNichtFreigegeben);

            try
            {
                ValidationResult validationRes = ValidateForm(form);

                // NotFound becomes LokaleIniNichtErstellt, while Mismatch and Failed both become
                // ValidationFehlgeschlagen; the server is asked only after Success.
                if (validationRes == ValidationResult.NotFound)
                {
                    return res = StatusResponse.FromStatus(Status.LokaleIniNichtErstellt);
                }
                else if (validationRes != ValidationResult.Success)
                {
                    return res = StatusResponse.FromStatus(Status.ValidationFehlgeschlagen);
                }

                // Web and parse errors come back as a WebFehler response rather than an exception,
                // so the counter logic below still runs; DeviceID is then null.
                res = GetStatusFromServer(form);
                form.DeviceID = res.DeviceID;
                if (res.Status == Status.RegistrierungFreigegeben)
                {
                    form.TageOhneInternet = 0;
                    form.LastModules = new List<string>(res.Modules);
                }
                else
                {
                    // Every result other than a release, including Gesperrt and WebFehler, adds
                    // one to the counter.
                    form.TageOhneInternet++;
                }

                // The form is written before the status may be replaced, so the updated counter is
                // saved even when the result turns into OhneInternetAbgelaufen.
                form.Write();
                // With the limit 30, a counter of 31 replaces the result with
                // OhneInternetAbgelaufen; a Geloescht answer keeps its own status.
                if (form.TageOhneInternet > form.MaxTageOhneInternet && res.Status != Status.RegistrierungGeloescht)
                {
                    res = StatusResponse.FromStatus(Status.OhneInternetAbgelaufen);
                }
                return res;
            }
            catch (Exception e)
            {
                TraceHelper.TraceWarning(e.ToString());
                res = StatusResponse.FromException(Status.UnbekannterFehler, e);
                return res;
            }
            finally
            {
                // Runs on every return path, including early returns and caught exceptions, so
                // LastModules always reflects this call.
                LastCheckedRegForm = form;
                LastStatusRsponse = res;

                TraceHelper.ExitReturn(res);
            }
        }

        /// <summary>
        /// Any exception from the request or from FromJToken becomes a WebFehler status that
        /// carries the exception.
        /// </summary>
        private static StatusResponse GetStatusFromServer(IRegForm form)
        {
            TraceHelper.Enter();
            StatusResponse res = null;
            try
            {
                var jsonResp = GetWebResponse(RegistrierungsServerAdresse + "/REGISTRIERUNG/v2/index.php?registration", form);
                res = StatusResponse.FromJToken(jsonResp);
            }
            catch (Exception e)
            {
                res = StatusResponse.FromException(Status.WebFehler, e);
            }
            finally
            {
                TraceHelper.ExitReturn(res);
            }

            return res;
        }

        private static JToken GetWebResponse(string url, IRegFormData form)
        {
            bool success;
            return GetWebResponse(url, form, true, out success);
        }

        private static JToken GetWebResponse(string url, IRegFormData form, out bool success)
        {
            return GetWebResponse(url, form, false, out success);
        }

        /// <summary>
        /// Posts the form fields and decodes the reply as UTF-8 JSON. Unparseable replies, or
        /// replies missing "success" or "data", throw WebApiException. When validateSuccess is
        /// true, success false also throws with the data text as the message; otherwise the caller
        /// checks the out flag.
        /// </summary>
        private static JToken GetWebResponse(string url, IRegFormData form, bool validateSuccess, out bool success)
        {
            TraceHelper.Enter(new object[] { url, form, validateSuccess });
            success = false;
            try
            {
                using (WebClient w = new WebClient())
                {
                    NameValueCollection nvc = form.ToNamedValueCollection();
                    var respArray = w.UploadValues(url, nvc);
                    var respString = System.Text.Encoding.UTF8.GetString(respArray);
                    TraceHelper.WriteLine(respString);
                    JObject obj;
                    try
                    {
                        obj = JObject.Parse(respString);
                    }
                    catch (Exception ex)
                    {
                        throw new WebApiException("response can not be parsed!", url, nvc, ex);
                    }

                    if (!obj.ContainsKey("success"))
                    {
                        throw new WebApiException("invalid response! key 'success' missing!", url, nvc);
                    }
                    if(!obj.ContainsKey("data"))
                    {
                        throw new WebApiException("invalid response! key 'data' missing!", url, nvc);
                    }

                    var o = obj["data"];
                    success = obj["success"].Value<bool>();
                    if(validateSuccess && !success)
                    {
                        throw new WebApiException(o.ToString(), url, nvc);
                    }
                    return o;
                }
            }
            finally
            {
                TraceHelper.ExitReturn(success);
            }
        }

        /// <summary>
        /// A local NotFound is turned into Success when the server finds an existing registration
        /// for this machine. The form is then filled from the server, and RegistrierungPruefen
        /// writes it.
        /// </summary>
        private static ValidationResult ValidateForm(IRegForm form)
        {
            TraceHelper.Enter();
            ValidationResult vr = ValidationResult.Failed;
            try
            {
                vr = form.Validate();
                if (vr == ValidationResult.NotFound && VeruscheVorhandeneRegistierungZuFinden(form))
                {
                    vr = ValidationResult.Success;
                }
                return vr;
            }
            finally
            {
                TraceHelper.TraceInformation($"validationRes: {vr}");
                TraceHelper.Exit();
            }
        }

        /// <summary>
        /// On success, eight fields including the customer number and Standort are overwritten from
        /// "data". Exceptions are traced and turned into false.
        /// </summary>
        private static bool VersucheMaschienenDatenVonServerZuLaden(IRegFormData form, string requestPatam)
        {
            TraceHelper.Enter();
            bool success = false;
            try
            {
                var response = GetWebResponse(RegistrierungsServerAdresse + "/REGISTRIERUNG/v2/index.php?" + requestPatam, form, out success);
                if (success)
                {
                    form.Kundennummer = response.Value<uint>("kundennummer");
                    form.Firma = response.Value<string>("firma");
                    form.Name = response.Value<string>("name");
                    form.Adresse = response.Value<string>("strasse");
                    form.PLZOrt = response.Value<string>("plzort");
                    form.Telefon = response.Value<string>("telefon");
                    form.EMail = response.Value<string>("email");
                    form.Standort = response.Value<string>("standort");
                }
                return success;
            }
            catch (Exception ex)
            {
                TraceHelper.TraceWarning(ex.ToString());
                success = false;
                return success;
            }
            finally
            {
                TraceHelper.ExitReturn(success);
            }
        }

        /// <summary>
        /// When the lookup fails, the current form is still written, so the settings file and its
        /// registry hash exist as a matching pair. A later Validate then stays NotFound only while
        /// the form remains empty.
        /// </summary>
        private static bool VeruscheVorhandeneRegistierungZuFinden(IRegForm form)
        {
            var success = VersucheMaschienenDatenVonServerZuLaden(form, "getmaschine");
            if (!success)
            {
                form.Write();
            }

            return success;
        }
    }
}
