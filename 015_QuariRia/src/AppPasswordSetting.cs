using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace QuariRia
{
    /// <summary>
    /// The install password of one application. Like the main window's password, it is stored
    /// only in its encrypted form, which only the same Windows user can decrypt (DPAPI).
    /// </summary>
    [Serializable]
    public class AppPasswordSetting
    {
        private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("LS-UPDATER");

        [XmlAttribute]
        public string AppID { get; set; }

        [XmlIgnore]
        public string Password
        {
            get => Decrypt(SecurePassword);
            set => SecurePassword = Encrypt(value);
        }

        /// <summary>
        /// The stored form of <see cref="Password"/>.
        /// </summary>
        [XmlAttribute]
        public string SecurePassword { get; set; }

        /// <summary>
        /// Null or empty text stays null, meaning no password.
        /// </summary>
        public static string Encrypt(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return null;
            }
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password), Entropy, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// Null when there is no password; throws when the text was not encrypted by this user.
        /// </summary>
        public static string Decrypt(string securePassword)
        {
            if (string.IsNullOrEmpty(securePassword))
            {
                return null;
            }
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(securePassword), Entropy, DataProtectionScope.CurrentUser));
        }
    }
}
