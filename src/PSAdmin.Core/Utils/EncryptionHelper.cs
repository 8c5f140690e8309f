using System;
using System.Security.Cryptography;
using System.Text;

namespace PSAdmin.Core.Utils
{
    /// <summary>
    /// Encrypts a script's password for storage with the machine's data protection key, as
    /// Base64 text.
    /// </summary>
    public static class EncryptionHelper
    {
        public static string Encrypt(string plainText)
        {
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText), null, DataProtectionScope.LocalMachine);
            return Convert.ToBase64String(data);
        }

        public static string Decrypt(string encryptedText)
        {
            if (string.IsNullOrEmpty(encryptedText))
            {
                return encryptedText;
            }
            byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(encryptedText), null, DataProtectionScope.LocalMachine);
            return Encoding.UTF8.GetString(data);
        }
    }
}
