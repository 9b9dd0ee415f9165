// Sustituto de las bibliotecas de licencias (no disponibles). ERPLic hace de cliente del servidor
// de licencias y siempre rechaza, como un servidor al que no se llega; no hay ningún archivo de
// licencia válido. Crypt es un cifrado reversible propio, no el formato del fabricante.
using System;
using System.Text;

namespace Sage.License.Common
{
	public class LicCommonException : Exception
	{
		public LicCommonException(string originalMessage) : base(string.Format(originalMessage, ""))
		{
			OriginalMessage = originalMessage;
		}

		public string OriginalMessage { get; private set; }
	}
}

namespace Sage.License.Common.CommonTools
{
	internal static class Placeholder
	{
	}
}

namespace Sage.License.Common.LogicClass
{
	public enum LicenseFormatVersion
	{
		V3,
		V4,
		lfvES,
		lfvESDataBase
	}

	public class License
	{
		public LicenseFormatVersion FormatVersion { get; set; }
		public string HardwareID { get; set; }
		public string Password { get; set; }

		public string GetFormatVersion()
		{
			return FormatVersion.ToString();
		}
	}

	public static class Crypt
	{
		public static string Encrypt(string text, long key)
		{
			StringBuilder result = new StringBuilder();
			Random stream = new Random((int) key);
			foreach (char c in text)
				result.Append(((c ^ stream.Next(65536)) & 0xFFFF).ToString("X4"));
			return result.ToString();
		}

		public static string Decrypt(string text, long key)
		{
			StringBuilder result = new StringBuilder();
			Random stream = new Random((int) key);
			for (int i = 0; i + 4 <= text.Length; i += 4)
				result.Append((char) ((Convert.ToInt32(text.Substring(i, 4), 16) ^ stream.Next(65536)) & 0xFFFF));
			return result.ToString();
		}
	}
}

namespace Sage.ERP.ERPLic
{
	public class ERPLic : IDisposable
	{
		public string Key
		{
			get { return GetType().FullName; }
		}

		public void Initialize(string key)
		{
		}

		public string GetModule(string serverName, int port, string dataSource, string catalog)
		{
			throw new Exception(string.Format("No se puede conectar con el servidor de licencias '{0}:{1}'.", serverName, port));
		}

		public Sage.License.Common.LogicClass.License CheckLicense(string serverName, int port, string fileName, string password, string dataSource, string catalog, string module, string user)
		{
			throw new Sage.License.Common.LicCommonException("No se ha podido comprobar el archivo '{0}': no se puede conectar con el servidor de licencias '" + serverName + ":" + port + "'.");
		}

		public void Dispose()
		{
		}
	}
}
