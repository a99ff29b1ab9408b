/*
 * Declares the registration form contract. IRegFormData carries the customer, machine and
 * licence-state values that go to and come from the server. IRegForm adds saving, loading,
 * deleting and a local check of the saved file.
 */
using System;
using System.Management;
using System.Security.Cryptography;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Microsoft.Win32;

namespace de.BrileTia.Registrierung
{
    /// <summary>
    /// Outcome of IRegForm.Validate. Only Success lets the server check go ahead, and NotFound
    /// means no saved form or an incomplete one.
    /// </summary>
    public enum ValidationResult
    {
        Failed, Mismatch, NotFound, Success
    }

    public interface IRegForm : IRegFormData
    {
        bool IsEmpty { get; }

        void Delete();

        string GetSettingDirectory();

        bool Read();

        void SystemDatenFuellen();

        ValidationResult Validate();

        void Write();
    }

    public interface IRegFormData
    {
        string Adresse { get; set; }

        Nullable<long> DeviceID { get; set; }

        string EMail { get; set; }

        string Firma { get; set; }

        /// <summary>
        /// Gets the IP address of the local computer. Tries to find phy. Ethernet adapter.
        /// </summary>
        string IP { get; }

        uint Kundennummer { get; set; }

        /// <summary>
        /// Result of the most recent Read: false when the file was missing or could not be read.
        /// </summary>
        bool LasReadResult { get; }

        List<string> LastModules { get; set; }

        int MaxTageOhneInternet { get; }

        string Name { get; set; }

        string PLZOrt { get; set; }

        bool RDPSession { get; }

        string RoherSystemschluessel { get; }

        string Softwarename { get; set; }

        string Standort { get; set; }

        string Systemschluessel { get; }

        int TageOhneInternet { get; set; }

        string Telefon { get; set; }

        string Username { get; }

        string Version { get; }

        /// <summary>
        /// Copies only the properties that have a setter on this interface, so machine-derived
        /// values such as IP or the system key keep the receiving instance's values.
        /// </summary>
        void CopyValuesToThis(IRegFormData rf);
    }
}
