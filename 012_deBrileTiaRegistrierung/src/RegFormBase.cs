/*
 * Shared base of the registration form. It holds the customer and licence-state properties and
 * stores the whole object, binary-serialized, in a file named after Softwarename. Its Validate
 * compares that file against a separate validation record kept by the subclass hooks. Write
 * serializes and then rewinds the same stream for WriteValidation. Read deserializes through a
 * type-restricting binder and copies the settable IRegFormData properties onto the current
 * instance. SystemDatenFuellen fills machine-derived values such as the IP, and Softwarename must
 * be set before any file operation.
 */
using de.BrileTia.Core.IO;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace de.BrileTia.Registrierung
{
    [Serializable]
    internal abstract class RegFormBase : IRegForm, IRegFormData
    {
        /// <summary>
        /// Number of checks without release the form tolerates; the interface gives it no setter,
        /// so Read never overwrites it.
        /// </summary>
        public int MaxTageOhneInternet { get; } = 30;

        /// <summary>
        /// Computed once per process on first access to StaticVersion.
        /// </summary>
        private static string _StaticVersion;

        public abstract string RoherSystemschluessel { get; }

        public abstract string Systemschluessel { get; }

        public abstract string GetSettingDirectory();

        protected abstract void DeleteValidation();

        protected abstract bool Validate(Stream stream);

        protected abstract bool ValidationExists();

        protected abstract void WriteValidation(Stream stream);

        public static string StaticVersion
        {
            get
            {
                if (_StaticVersion == null)
                {
                    _StaticVersion = GenerateVersionString();
                }
                return _StaticVersion;
            }
        }

        public string Adresse { get; set; }

        public long? DeviceID { get; set; }

        public string EMail { get; set; }

        public string Firma { get; set; }

        /// <summary>
        /// Set only by TrySetIP; Read does not copy it because the interface exposes no setter.
        /// </summary>
        public string IP { get; private set; }

        /// <summary>
        /// True when any of the nine required fields is blank or the customer number is 0. Validate
        /// reports such a form as NotFound even if the file exists.
        /// </summary>
        public bool IsEmpty
        {

            get
            {
                return string.IsNullOrWhiteSpace(Adresse)
                    || string.IsNullOrWhiteSpace(EMail)
                    || string.IsNullOrWhiteSpace(Firma)
                    || Kundennummer == 0
                    || string.IsNullOrWhiteSpace(Name)
                    || string.IsNullOrWhiteSpace(PLZOrt)
                    || string.IsNullOrWhiteSpace(Softwarename)
                    || string.IsNullOrWhiteSpace(Standort)
                    || string.IsNullOrWhiteSpace(Telefon);
            }
        }

        public uint Kundennummer { get; set; }

        public bool LasReadResult { get; private set; }

        public List<string> LastModules { get; set; }

        public string Name { get; set; }

        public string PLZOrt { get; set; }

        public bool RDPSession
        {
            get; protected set;
        }

        public string Softwarename { get; set; }

        public string Standort { get; set; }

        public int TageOhneInternet { get; set; }

        public string Telefon { get; set; }

        /// <summary>
        /// Read live from the environment on each access, so it always names the current Windows
        /// user.
        /// </summary>
        public string Username
        {
            get { return Environment.UserName; }
        }

        public virtual string Version
        {
            get { return StaticVersion; }
        }

        /// <summary>
        /// Reflects over the interface, not this class, so exactly the twelve properties with
        /// setters there are copied. Lists are assigned by reference.
        /// </summary>
        public virtual void CopyValuesToThis(IRegFormData rf)
        {
            foreach (PropertyInfo pi in
                typeof(IRegFormData).GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (pi.CanRead && pi.CanWrite)
                {
                    object value = pi.GetValue(rf);
                    pi.SetValue(this, value);
                }
            }
        }

        /// <summary>
        /// Only the day counter is reset in memory; the other properties keep their values after
        /// the file and hash are removed.
        /// </summary>
        public void Delete()
        {
            string path = GetFileName();
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            TageOhneInternet = 0;
            DeleteValidation();
        }

        /// <summary>
        /// The finally block records the outcome in LasReadResult even when deserialization throws.
        /// In that case it stays false and the exception propagates to the caller.
        /// </summary>
        public bool Read()
        {
            bool res = false;
            try
            {
                string path = GetFileName();
                if (!File.Exists(path))
                {
                    res = false;
                    return res;
                }
                else
                {
                    using (FileStream fs = File.OpenRead(path))
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        // Deserialization is limited to this assembly's types and List<string>;
                        // anything else throws SerializationException.
                        bf.Binder = new RegFormBinder();
                        IRegForm rf = (IRegForm)bf.Deserialize(fs);
                        CopyValuesToThis(rf);
                    }

                    res = true;
                    return res;
                }
            }
            finally
            {
                LasReadResult = res;
            }
        }

        public virtual void SystemDatenFuellen()
        {
            TrySetIP();
        }

        /// <summary>
        /// Mismatch when exactly one of file and registry hash exists. NotFound when neither exists
        /// or the in-memory form is empty, so Read should run first. Otherwise the file is hashed
        /// against the record. Example: file and hash both present but Kundennummer is 0 gives
        /// NotFound.
        /// </summary>
        public ValidationResult Validate()
        {
            string path = GetFileName();
            bool fileExists = File.Exists(path);
            Stream input = null;
            try
            {
                if (fileExists)
                {
                    // The stream is opened before the existence check so Validate(input) can hash
                    // it; the finally block disposes it on every return path.
                    input = File.OpenRead(path);
                }
                bool ValExists = ValidationExists();
                if (fileExists != ValExists)
                {
                    return ValidationResult.Mismatch;
                }
                else if (!fileExists || IsEmpty)
                {
                    return ValidationResult.NotFound;
                }

                if (!Validate(input))
                {
                    return ValidationResult.Failed;
                }
                return ValidationResult.Success;
            }
            finally
            {
                input?.Dispose();
            }
        }

        public void Write()
        {
            string settingsFilename = GetFileName();
            string dir = System.IO.Path.GetDirectoryName(settingsFilename);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // FileMode.Create truncates any previous file. Rewinding after Serialize lets
            // WriteValidation hash exactly the new file contents while the file is still open.
            using (FileStream fs = File.Open(settingsFilename, FileMode.Create))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(fs, this);
                fs.Position = 0;
                WriteValidation(fs);
            }
        }

        /// <summary>
        /// For software name "X" the file is "X.r" in that software's settings directory.
        /// </summary>
        protected virtual string GetFileName()
        {
            if (string.IsNullOrEmpty(Softwarename))
            {
                throw new InvalidOperationException("Softwarename empty!");
            }
            return Path.Combine(GetSettingDirectory(), Softwarename + ".r");
        }

        /// <summary>
        /// Keeps only interfaces that are up, wireless or Ethernet, and whose description lacks
        /// "Virtual". Sorting by AddressFamily puts InterNetwork (2) before InterNetworkV6 (23), so
        /// an IPv4 address wins. The ordering is stable, so the first qualifying interface's
        /// address comes first. No match leaves IP null.
        /// </summary>
        protected void TrySetIP()
        {
            List<IPAddress> l = new List<IPAddress>();
            foreach (NetworkInterface n in
                NetworkInterface.GetAllNetworkInterfaces())
            {
                if (n.OperationalStatus == OperationalStatus.Up &&
                    n.Description.IndexOf("Virtual", StringComparison.OrdinalIgnoreCase) < 0 &&
                    (n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                     n.NetworkInterfaceType == NetworkInterfaceType.Ethernet))
                {
                    foreach (UnicastIPAddressInformation i in
                        n.GetIPProperties().UnicastAddresses)
                    {
                        l.Add(i.Address);
                    }
                }
            }

            IP = l.OrderBy(a => a.AddressFamily).FirstOrDefault()?.ToString();
        }

        private static string GenerateVersionString()
        {
            var process = System.Diagnostics.Process.GetCurrentProcess();
            var mainModule = process.MainModule;
            if (mainModule == null)
            {
                return null;
            }
            var fi = mainModule.FileVersionInfo;
            if (fi.FileVersion != null &&
                fi.FileVersion != "1.0" &&
                fi.FileVersion != "1.0.0" &&
                fi.FileVersion != "1.0.0.0")
            {
                // App is compiled with assembly infos, so
                // use these infos as version.
                return fi.FileVersion;
            }
            else
            {
                // App is compiled wihhout assembly infos, so
                // use last deployment time as version.
                var l = new FileInfo(mainModule.FileName);
                return l.LastWriteTime.ToString("yyyy.MM.dd.HHmm");
            }
        }

        /// <summary>
        /// Returning null lets the formatter resolve the type normally. Only this assembly's types
        /// and List&lt;string&gt; pass, and any other type aborts Read with SerializationException.
        /// </summary>
        private sealed class RegFormBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                string ownAssembly = typeof(RegFormBase).Assembly.GetName().Name;
                if (new AssemblyName(assemblyName).Name == ownAssembly ||
                    typeName.StartsWith("System.Collections.Generic.List`1[[System.String,", StringComparison.Ordinal))
                {
                    return null;
                }
                throw new SerializationException("type not allowed: " + typeName);
            }
        }
    }
}
