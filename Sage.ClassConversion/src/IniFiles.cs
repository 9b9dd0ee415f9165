using System;
using System.IO;

namespace Sage.ClassConversion
{
	/// <summary>
	/// Lectura de archivos INI de texto.
	/// </summary>
	public static class IniFiles
	{
		public static string IniGet(string fileName, string section, string key)
		{
			return IniGet(fileName, section, key, "");
		}

		/// <summary>
		/// Devuelve el valor de key en [section], o defaultValue si el archivo, la sección o la clave no existen.
		/// </summary>
		public static string IniGet(string fileName, string section, string key, string defaultValue)
		{
			if (!File.Exists(fileName))
				return defaultValue;

			bool inSection = false;
			foreach (string item in File.ReadAllLines(fileName, System.Text.Encoding.GetEncoding(Consts.LocalEncoding)))
			{
				string line = item.Trim();
				if (line.StartsWith("[") && line.EndsWith("]"))
					inSection = string.Compare(line.Substring(1, line.Length - 2).Trim(), section, true) == 0;
				else if (inSection && line.IndexOf('=') > 0 && string.Compare(line.Substring(0, line.IndexOf('=')).Trim(), key, true) == 0)
					return line.Substring(line.IndexOf('=') + 1).Trim();
			}
			return defaultValue;
		}
	}
}
