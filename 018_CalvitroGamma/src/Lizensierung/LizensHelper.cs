using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Calvitro.Gamma.Lizensierung
{
    internal static class LizensHelper
    {
        private const string DateiName = "installation.id";

        /// <summary>
        /// The ID of this installation for the licence request: a hash of the computer name and of
        /// a random number drawn once and kept in the local application data folder.
        /// </summary>
        public static string GenerateID()
        {
            string datei = Path.Combine(PfadLocalApplicationData.PfadApplicationData(), DateiName);
            string zufall = File.Exists(datei) ? File.ReadAllText(datei).Trim() : string.Empty;
            if (zufall.Length == 0)
            {
                zufall = Guid.NewGuid().ToString("N");
                File.WriteAllText(datei, zufall);
            }

            byte[] hash;
            using (var sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + zufall));
            }

            var id = new StringBuilder();
            for (int i = 0; i < 10; i++)
            {
                if (i > 0 && i % 2 == 0)
                    id.Append('-');
                id.Append(hash[i].ToString("X2"));
            }
            return id.ToString();
        }
    }
}
