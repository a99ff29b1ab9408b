using System.Collections.Generic;
using System.Collections.ObjectModel;
using Checker = de.BrileTia.Registrierung.Registrierung;

namespace de.BrileTia.Registrierung.Metro
{
    /// <summary>
    /// The licence check as the program calls it. Only a registration that the licence server
    /// released gives <see cref="Status.Success"/> and its modules; every other outcome gives
    /// <see cref="Status.NoAccess"/> and no module.
    /// </summary>
    public static class Registrierung
    {
        private static readonly ReadOnlyCollection<string> noModules = new ReadOnlyCollection<string>(new string[0]);

        public static IRegForm LastCheckedRegForm => Checker.LastCheckedRegForm;

        /// <summary>
        /// Whether the last check released the registration on the maker's licence server; a
        /// server at another address releases nothing.
        /// </summary>
        private static bool Freigegeben =>
            Checker.LastStatusRsponse?.Status == Status.RegistrierungFreigegeben &&
            Checker.RegistrierungsServerAdresse == Checker.EingebauteServerAdresse;

        /// <summary>
        /// The modules of the last check; empty unless the licence server released the registration.
        /// </summary>
        public static IReadOnlyCollection<string> LastModules =>
            Freigegeben ? Checker.LastStatusRsponse.Modules ?? noModules : noModules;

        /// <summary>
        /// This machine's registration form of <paramref name="applicationName"/>, read from its
        /// settings folder when it was stored there.
        /// </summary>
        public static IRegForm GetRegForm(string applicationName)
        {
            return Checker.GetRegform(applicationName, true);
        }

        /// <summary>
        /// Checks the registration with the licence server; an unregistered machine gets
        /// <see cref="Status.NoAccess"/>. <paramref name="allowRegistration"/> opens no window.
        /// </summary>
        public static StatusResponse RegistrierungPruefenUndNotfallsRegistrieren(IRegForm form, bool allowRegistration)
        {
            var response = Checker.RegistrierungPruefen(form);
            if (Freigegeben)
            {
                return StatusResponse.FromStatus(Status.Success, response.Modules ?? noModules, response.DeviceID);
            }
            // What the form remembers from an earlier release is no licence now.
            form.LastModules = new List<string>();
            return StatusResponse.FromStatus(Status.NoAccess, noModules, response.DeviceID);
        }
    }
}
