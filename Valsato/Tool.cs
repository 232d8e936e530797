using System;
using System.Text;
using System.Drawing;
using Valsato.TeamSystem;
using System.Security.Cryptography;

namespace Valsato
{
    static class Tool
    {
        public static Image GetIconFromType(WorkItemType workItemType, bool isNew)
        {
            // Unknown type names and "Task" share the same plain icon pair.
            switch (workItemType.Name)
            {
                default:
                    if (isNew) return GlobalRessources.WI1616IMGNEW;
                    return GlobalRessources.WI1616IMG;
                case "Bug":
                    if (isNew) return GlobalRessources.WI1616IMGNEW_RED;
                    return GlobalRessources.WI1616IMG_RED;
                case "Risk":
                    if (isNew) return GlobalRessources.WI1616IMGNEW_ORANGE;
                    return GlobalRessources.WI1616IMG_Orange;
                case "Scenario":
                    if (isNew) return GlobalRessources.WI1616IMGNEW_GREEN;
                    return GlobalRessources.WI1616IMG_GREEN;
                case "Task":
                    if (isNew) return GlobalRessources.WI1616IMGNEW;
                    return GlobalRessources.WI1616IMG;
            }
            
        }
        /// <summary>
        /// The same entropy bytes must be passed to Protect and Unprotect, or strings saved earlier
        /// will no longer decrypt.
        /// </summary>
        private static byte[] _aditionalEntropy = { 0, 0, 0, 0, 0, 0, 0, 0 };

        /// <summary>
        /// Text is stored as UTF-16 big-endian bytes, so DecryptStringForConfig must decode with
        /// the same encoding. Any failure yields null rather than an exception, so callers must
        /// check for null.
        /// </summary>
        public static string EncryptStringForConfig(string strToEncrypt)
        {
            try
            {
                // Convert input string to a byte array.                
                byte[] buff = UTF8Encoding.BigEndianUnicode.GetBytes(strToEncrypt);

                // Encrypt the byte array created from the input string.
                // Use user account to encrypt and decrypt.  Anyways config file is not shareable.
                // We use the aditional_entropy to have an extra variable in the encryption.
                byte[] encBuff = ProtectedData.Protect(buff, _aditionalEntropy, DataProtectionScope.CurrentUser);

                // Convert the encrypted data to base64 string.
                return Convert.ToBase64String(encBuff);


            }
            catch { return null; }
        }

        /// <summary>
        /// Data protected with CurrentUser scope only unprotects for the same Windows user. Bad
        /// base64, a different user or different entropy all return null.
        /// </summary>
        public static string DecryptStringForConfig(string encryptedString)
        {
            try
            {
                // Convert encrypted string to a byte array.
                byte[] encBuff = Convert.FromBase64String(encryptedString);

                // Decrypt the byte array.
                byte[] buff = ProtectedData.Unprotect(encBuff, _aditionalEntropy,DataProtectionScope.CurrentUser);

                // Convert decrypted data byte array to string.
                return UTF8Encoding.BigEndianUnicode.GetString(buff);

            }
            catch { return null; }
        }

    }
}
