extern alias LicenseServer;

using System;
using System.IO;
using System.Net;
using System.Text;
using de.BrileTia.Core.IO;
using de.BrileTia.Registrierung;
using Microsoft.Win32;
using Stubs.LicenseServer;
using Xunit;
using Checker = de.BrileTia.Registrierung.Registrierung;
using ProgramCheck = de.BrileTia.Registrierung.Metro.Registrierung;

namespace QuariRia.Tests.Registrierung
{
    /// <summary>
    /// Each test owns its application name, so its form file and registry key; the stand-in
    /// listens where the test configuration points the check.
    /// </summary>
    public sealed class RegistrierungTests : IDisposable
    {
        /// <summary>
        /// Must be where the check is configured to call; the first test asserts that address.
        /// </summary>
        private const string ServerPrefix = "http://127.0.0.1:48151/";
        private readonly string app = "QuariRiaTest" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            var dir = Path.Combine(LSPath.SettingsDirectory, app);
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
            // false means no exception when the key was never created.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Nordwerk\" + app, false);
        }

        private string FormFile => Path.Combine(LSPath.SettingsDirectory, app, app + ".r");

        private IRegForm WriteFilledForm(int tageOhneInternet = 0)
        {
            var form = ProgramCheck.GetRegForm(app);
            form.Firma = "Muster GmbH";
            form.Name = "Erika Muster";
            form.Adresse = "Hauptstr. 1";
            form.PLZOrt = "12345 Musterstadt";
            form.Telefon = "0123 4567";
            form.EMail = "erika@example.org";
            form.Standort = "Lager";
            form.Kundennummer = 4711;
            form.TageOhneInternet = tageOhneInternet;
            form.Write();
            return ProgramCheck.GetRegForm(app);
        }

        [Fact]
        public void ProgramCheck_GivesNoAccessAndWritesTheForm()
        {
            Assert.Equal("http://127.0.0.1:48151", Checker.RegistrierungsServerAdresse);
            using (new LicenseServerStandIn(ServerPrefix))
            {
                var form = ProgramCheck.GetRegForm(app);
                // Before any form file exists, reading reports no result.
                Assert.False(form.LasReadResult);

                // With an empty form the result is NoAccess with no modules. The form file is
                // still written, and it then reads with a result but validates as NotFound.
                var result = ProgramCheck.RegistrierungPruefenUndNotfallsRegistrieren(form, true);

                Assert.Equal(Status.NoAccess, result.Status);
                Assert.Empty(result.Modules);
                Assert.Empty(ProgramCheck.LastModules);
                Assert.Empty(ProgramCheck.LastCheckedRegForm.LastModules);
                Assert.Equal(Status.LokaleIniNichtErstellt, Checker.LastStatusRsponse.Status);
                Assert.True(File.Exists(FormFile));
                Assert.Equal(ValidationResult.NotFound, form.Validate());
                Assert.True(ProgramCheck.GetRegForm(app).LasReadResult);
            }
        }

        /// <summary>
        /// A server of the test's own at the configured address that releases every registration.
        /// </summary>
        private sealed class ReleasingServer : LicenseServer::Stubs.HttpStandIn
        {
            public ReleasingServer() : base(ServerPrefix)
            {
            }

            protected override void Answer(HttpListenerContext context)
            {
                // Ignores the request and always answers with a release and one module.
                var bytes = Encoding.UTF8.GetBytes("{\"success\":true,\"data\":{\"freigabe\":1,\"modules\":[\"IM32\"],\"ID\":1}}");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
        }

        [Fact]
        public void ServerAtAnotherAddress_ReleasesNoLicence()
        {
            using (new ReleasingServer())
            {
                var result = ProgramCheck.RegistrierungPruefenUndNotfallsRegistrieren(WriteFilledForm(), true);

                // The server's answer is taken as released, yet the check gives NoAccess and no
                // modules.
                Assert.Equal(Status.RegistrierungFreigegeben, Checker.LastStatusRsponse.Status);
                Assert.Equal(Status.NoAccess, result.Status);
                Assert.Empty(result.Modules);
                Assert.Empty(ProgramCheck.LastModules);
                Assert.Empty(ProgramCheck.LastCheckedRegForm.LastModules);
            }
        }

        [Fact]
        public void FilledForm_IsRefusedByTheServer()
        {
            using (new LicenseServerStandIn(ServerPrefix))
            {
                var form = WriteFilledForm();
                Assert.Equal(ValidationResult.Success, form.Validate());

                Assert.Equal(Status.NoAccess, ProgramCheck.RegistrierungPruefenUndNotfallsRegistrieren(form, true).Status);
                Assert.Equal(Status.RegistrierungNichtFreigegeben, Checker.LastStatusRsponse.Status);
                Assert.Equal(1, ProgramCheck.GetRegForm(app).TageOhneInternet);
            }
        }

        [Fact]
        public void UnreachableServer_CountsDaysAndExpires()
        {
            var form = WriteFilledForm();
            // No server listens here, so the call fails as WebFehler and the day count rises to 1.
            Assert.Equal(Status.NoAccess, ProgramCheck.RegistrierungPruefenUndNotfallsRegistrieren(form, true).Status);
            Assert.Equal(Status.WebFehler, Checker.LastStatusRsponse.Status);
            Assert.Equal(1, ProgramCheck.GetRegForm(app).TageOhneInternet);

            // Storing the form with the day count at its maximum makes the check report
            // OhneInternetAbgelaufen.
            form = WriteFilledForm(form.MaxTageOhneInternet);
            Assert.Equal(Status.OhneInternetAbgelaufen, Checker.RegistrierungPruefen(form).Status);
        }

        [Fact]
        public void TamperedForm_FailsValidation()
        {
            var form = WriteFilledForm();
            // Appending one character to the form file makes validation fail.
            File.AppendAllText(FormFile, "x");
            Assert.Equal(ValidationResult.Failed, form.Validate());
            Assert.Equal(Status.ValidationFehlgeschlagen, Checker.RegistrierungPruefen(form).Status);

            form = WriteFilledForm();
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Nordwerk\" + app, true))
            {
                // Deleting this registry value gives Mismatch, and the check then reports
                // ValidationFehlgeschlagen.
                key.DeleteValue("seccheck");
            }
            Assert.Equal(ValidationResult.Mismatch, form.Validate());
            Assert.Equal(Status.NoAccess, ProgramCheck.RegistrierungPruefenUndNotfallsRegistrieren(form, true).Status);
            Assert.Equal(Status.ValidationFehlgeschlagen, Checker.LastStatusRsponse.Status);
        }
    }
}
