/*
 * Windows form implementation. It derives a machine key from WMI hardware queries plus an optional
 * salt file and hashes it with MD5, caching both strings statically for the process. It also keeps
 * the MD5 of the saved settings file as a per-application value under the current user's registry.
 * The base class's Validate, Write and Delete reach that value through the overridden hooks, so a
 * settings file whose bytes differ from the recorded hash fails validation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using de.BrileTia.Core;
using de.BrileTia.Core.IO;

namespace de.BrileTia.Registrierung
{
    [Serializable]
    internal class Net45RegForm : RegFormBase
    {
        /// <summary>
        /// Optional salt file; when it exists, its text is appended to the raw system key and so
        /// changes the hashed key.
        /// </summary>
        public static readonly string SaltFilePath = System.IO.Path.Combine(LSPath.SettingsDirectory, "LSReg.salt");

        /// <summary>
        /// The placeholder is filled with the software name, so each application keeps its own hash
        /// value under the current user's hive.
        /// </summary>
        private const string RegistryHashKeyLocationTemplate = @"Software\Nordwerk\{0}";
        internal const string RegistryHashKeyName = "seccheck";

        /// <summary>
        /// Static cache shared by every instance in the process; both fields are filled together
        /// and cleared together.
        /// </summary>
        private static string _StaticSystemKey;
        private static string _StaticRawSystemKey;

        private static string GetRegistryHashKeyLocation(string application)
        {
            return string.Format(RegistryHashKeyLocationTemplate, application);
        }
        /// <summary>
        /// Forces the next key access to query WMI and read the salt file again, for example after
        /// the salt file has been created.
        /// </summary>
        public static void ClearCachedSystemKey()
        {
            _StaticSystemKey = null;
            _StaticRawSystemKey = null;
        }
        /// <summary>
        /// Returns true only when the registry value exists and equals the MD5 of the stream.
        /// hashFound reports whether the value exists at all, so passing a null stream works as a
        /// presence probe.
        /// </summary>
        private static bool Checkhash(string application, Stream fileStream, out bool hashFound)
        {
            using (RegistryKey cosk = Registry.CurrentUser.OpenSubKey(
                GetRegistryHashKeyLocation(application)))
            {
                hashFound = false;
                if (cosk == null)
                {
                    return false;
                }
                else
                {
                    string expectedHash = cosk.GetValue(RegistryHashKeyName)?.ToString();
                    if (expectedHash == null)
                    {
                        return false;
                    }

                    hashFound = true;
                    if (fileStream == null)
                    {
                        return false;
                    }

                    // Both sides are uppercase hex without separators, the same format
                    // WriteValidation stores, so a plain string comparison is enough; the hash
                    // covers the stream from its current position to its end.
                    string actualHash = GetMD5FromStream(fileStream);
                    return actualHash == expectedHash;
                }
            }
        }
        private static string GetMD5FromStream(Stream s)
        {
            using (MD5 md5 = MD5.Create())
            {
                return ByteArrToHexString(md5.ComputeHash(s));
            }
        }
        public override void SystemDatenFuellen()
        {
            base.SystemDatenFuellen();
            // Remote desktop sessions set SESSIONNAME to a value starting with "RDP-"; a missing
            // variable yields false.
            RDPSession = Environment.GetEnvironmentVariable("SESSIONNAME")?.StartsWith("RDP-") ?? false;
        }
        private static void EnsureGeneratedStaticSystemKey()
        {
            // Both values must be cached to skip the work, because the raw key and its hash always
            // have to describe the same input.
            if (_StaticSystemKey != null && _StaticRawSystemKey != null)
            {
                return;
            }

            // The call order fixes the entry order in the raw key: BiosName, BiosSerial,
            // BootDevice, MemorySerials, ProcessorIDs.
            var valList = new List<ManagementValues>();
            var biosName = GetManagementObjectValues(valList, "BiosName", "Win32_BIOS", "Name");
            var biosSerial = GetManagementObjectValues(valList, "BiosSerial", "Win32_BIOS", "SerialNumber");
            var bootDevice = GetManagementObjectValues(valList, "BootDevice", "Win32_OperatingSystem", "BootDevice");
            GetManagementObjectValues(valList, "MemorySerials", "Win32_PhysicalMemory", "SerialNumber");
            GetManagementObjectValues(valList, "ProcessorIDs", "Win32_Processor", "ProcessorId");

            // When a BIOS serial starts with "Parallels" (any case), the BIOS name entry is
            // replaced by text built from that serial, so the key follows the serial rather than
            // the reported BIOS name.
            string parallelsSerial = biosSerial.Values
                .FindItem(val => val.StartsWith("Parallels", StringComparison.InvariantCultureIgnoreCase));

            if (parallelsSerial != null)
            {
                biosName.Values.Clear();
                biosName.Values.Add("Parallels BIOS for Serial " + parallelsSerial);
            }

            // Each entry renders as "Name: v1,v2;" and the entries are joined with spaces. Without
            // a salt file ReadSalt returns null, and concatenating null adds nothing.
            _StaticRawSystemKey = string.Join(" ", valList) + ReadSalt();

            using (MD5 md5Hash = MD5.Create())
            {
                // Convert the input string to a byte array and compute the hash.
                var arr = System.Text.Encoding.ASCII.GetBytes(_StaticRawSystemKey);
                arr = md5Hash.ComputeHash(arr);

                _StaticSystemKey = ByteArrToHexString(arr);
            }

        }
        /// <summary>
        /// Returns null when the file is absent; otherwise the file text with a "Salt: " prefix.
        /// </summary>
        private static string ReadSalt()
        {
            if(!File.Exists(SaltFilePath))
            {
                return null;
            }
            return "Salt: " + System.IO.File.ReadAllText(SaltFilePath);
        }
        /// <summary>
        /// BitConverter gives "0A-FF" for {0x0A, 0xFF}; removing the dashes leaves "0AFF". An MD5
        /// hash therefore becomes 32 uppercase hex characters.
        /// </summary>
        private static string ByteArrToHexString(byte[] arr)
        {
            return BitConverter.ToString(arr).Replace("-", "");
        }
        public string StaticSystemKey
        {
            get
            {
                EnsureGeneratedStaticSystemKey();
                return _StaticSystemKey;
            }
        }
        public string StaticRawSystemKey
        {
            get
            {
                EnsureGeneratedStaticSystemKey();
                return _StaticRawSystemKey;
            }
        }
        public override string RoherSystemschluessel
        {
            get
            {
                return StaticRawSystemKey;
            }
        }
        public override string Systemschluessel
        {
            get
            {
                return StaticSystemKey;
            }
        }
        /// <summary>
        /// Runs "SELECT field FROM key" and collects every non-null property value of every
        /// returned instance, so two memory modules yield two serials. A query exception stores its
        /// message as a value, so the key can still be built. The entry is appended to valList in
        /// every case.
        /// </summary>
        private static ManagementValues GetManagementObjectValues(List<ManagementValues> valList, string name, string key, string field)
        {
            var curVals = new ManagementValues(name);

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + field + " FROM " + key))
                {
                    foreach (ManagementObject wmi in searcher.Get())
                    {
                        foreach (PropertyData wmiValue in wmi.Properties)
                        {
                            string value = wmiValue.Value?.ToString();
                            if (value != null)
                            {
                                curVals.Values.Add(value);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                curVals.Values.Add(ex.Message);
            }

            valList.Add(curVals);
            return curVals;
        }

        private class ManagementValues
        {

            public ManagementValues(string name)
            {
                Name = name;
            }

            public string Name { get; }
            public List<string> Values { get; } = new List<string>();

            public override string ToString()
            {
                // An entry with no values renders as "Name: ;".
                return Name + ": " + (Values == null ? "null" : string.Join(",", Values)) + ";";
            }
        }

        protected override bool Validate(Stream stream)
        {
            bool found;
            return Checkhash(Softwarename, stream, out found);
        }

        /// <summary>
        /// Checks only whether a hash value is recorded, without reading the settings file.
        /// </summary>
        protected override bool ValidationExists()
        {
            bool found;
            Checkhash(Softwarename, (Stream)null, out found);
            return found;
        }

        /// <summary>
        /// Write rewinds the stream before calling this, so the hash covers exactly the bytes just
        /// serialized. CreateSubKey opens the key or creates it if needed.
        /// </summary>
        protected override void WriteValidation(Stream stream)
        {
            string md5 = GetMD5FromStream(stream);
            using (RegistryKey hashKey = Registry.CurrentUser.CreateSubKey(string.Format(RegistryHashKeyLocationTemplate, Softwarename)))
            {
                hashKey.SetValue(RegistryHashKeyName, md5, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Opens the key writable and removes only the hash value; the key itself stays.
        /// </summary>
        protected override void DeleteValidation()
        {
            using (RegistryKey hashKey = Registry.CurrentUser.OpenSubKey(string.Format(RegistryHashKeyLocationTemplate, Softwarename), true))
            {
                if (hashKey != null &&
                    hashKey.GetValue(RegistryHashKeyName) != null)
                {
                    hashKey.DeleteValue(RegistryHashKeyName);
                }
            }
        }

        /// <summary>
        /// Settings live in the directory LSPath provides for this software name; the name must be
        /// set first.
        /// </summary>
        public override string GetSettingDirectory()
        {
            if (string.IsNullOrEmpty(Softwarename))
            {
                throw new InvalidOperationException("Softwarename empty!");
            }
            return LSPath.GetAppSettingsDirectory(Softwarename);
        }
    }
}
