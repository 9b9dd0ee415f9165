/*
 * Checks a signature file whose decrypted text holds an expiration date and a validity period
 * separated by '|', reporting how many days remain.
 */
using System;

namespace Sage.ClassConversion
{
    public sealed class ToolsQA
    {
        /// <summary>
        /// Reads the whole file byte by byte, decodes it as code page 1252 so each byte becomes one
        /// character, and decrypts that text with the license library using a fixed key. The stream
        /// is closed in finally; errors reach the caller.
        /// </summary>
        private static string DecryptFile(string fileName)
        {
            System.IO.FileStream fsFile = null;

            try
            {
                fsFile = new System.IO.FileStream(fileName, System.IO.FileMode.Open);

                var cBuffer = new System.Collections.Generic.List<byte>();

                fsFile.Seek(0, System.IO.SeekOrigin.Begin);

                for (long i = 0; i < fsFile.Length; i++)
                {
                    cBuffer.Add((byte)fsFile.ReadByte());
                }

                string src = System.Text.Encoding.GetEncoding(1252).GetString(cBuffer.ToArray());
                string result = Sage.License.Common.LogicClass.Crypt.Decrypt(src, 0x4DB9);
                return result;
            }
            catch
            {
                throw;
            }
            finally
            {
                if (fsFile != null)
                {
                    fsFile.Close();
                    fsFile.Dispose();
                    fsFile = null;
                }
            }
        }

        /// <summary>
        /// Passes while today is on or before the expiry date: expiring tomorrow gives 1 day, today
        /// gives 0 and passes, yesterday gives -1 and fails. The second field only appears in the
        /// description.
        /// </summary>
        public static bool ValidateSign(string currentPath, string fileName, out string description)
        {
            description = "";
            fileName = System.IO.Path.Combine(currentPath, fileName);

            // After Combine the path is empty only when both parts were empty strings.
            if (string.IsNullOrEmpty(fileName))
                throw new Exception("Debe informar un archivo.");

            if (!System.IO.File.Exists(fileName))
                throw new Exception(string.Format("No existe el archivo '{0}'.", fileName));

            string[] listado = DecryptFile(fileName).Split('|');
            // Convert.ToDateTime parses with the current culture and throws on a malformed first
            // field.
            DateTime dExpiration = Convert.ToDateTime(listado[0]);
            TimeSpan ts = dExpiration.Date.Subtract(DateTime.Today);

            if (ts.Days >= 0)
            {
                description = string.Format("Firma válida por {0} días. Quedan {1} días.", listado[1], ts.Days);
                return true;
            }
            else
            {
                description = "Firma caducada.";
                return false;
            }
        }

        internal class Files
        {
            public const string CertificadoQA = "CertificadoQA.txt";
            public const string Certificado = "Certificado.txt";
        }
    }
}
