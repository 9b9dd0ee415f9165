// Sustituto de Sage.Zip.dll (no disponible): envoltorio de archivos zip sobre el paquete DotNetZip,
// con sólo los miembros que usa el programa.
using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;

namespace Sage.Zip
{
	public enum CompressionFolderInfo
	{
		// Las entradas guardan sólo el nombre del archivo, sin la carpeta
		RelativePath
	}

	public enum CompressionLevel
	{
		Highest
	}

	public class ZipEntry2
	{
		public string Name { get; set; }
		public bool IsDirectory { get; set; }
	}

	public class ZipEntryCollection : List<ZipEntry2>
	{
	}

	public class SageZip
	{
		private readonly string _fileName;
		private readonly List<string> _add = new List<string>();

		public SageZip(string fileName)
		{
			_fileName = fileName;
			Files = new ZipEntryCollection();
		}

		public string Password { get; set; }
		public CompressionFolderInfo CompressionFolderInfo { get; set; }
		public CompressionLevel CompressionLevel { get; set; }
		public ZipEntryCollection Files { get; private set; }

		public int CountFiles
		{
			get { return _add.Count; }
		}

		// Añade un archivo existente a la lista de archivos a comprimir
		public void AddFile(string fileName)
		{
			if (File.Exists(fileName))
				_add.Add(fileName);
		}

		public void Compress()
		{
			using (ZipFile zip = new ZipFile())
			{
				zip.CompressionLevel = Ionic.Zlib.CompressionLevel.BestCompression;
				if (!string.IsNullOrEmpty(Password))
					zip.Password = Password;
				foreach (string file in _add)
					zip.AddFile(file, "");
				zip.Save(_fileName);
			}
		}

		// Lee las entradas del archivo y devuelve cuántas hay
		public int GetList()
		{
			Files.Clear();
			using (ZipFile zip = ZipFile.Read(_fileName))
			{
				foreach (ZipEntry entry in zip)
					Files.Add(new ZipEntry2 { Name = entry.FileName, IsDirectory = entry.IsDirectory });
			}
			return Files.Count;
		}

		// Extrae en targetDir, conservando las carpetas, los archivos cuyo nombre está en la lista
		// separada por ';' (todos si es null o vacía). Con mode 2 se sobrescriben los existentes.
		// Devuelve el número de archivos extraídos.
		public int Extract(string targetDir, int mode, string files, string password)
		{
			List<string> names = new List<string>((files ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
			int count = 0;
			using (ZipFile zip = ZipFile.Read(_fileName))
			{
				foreach (ZipEntry entry in zip)
				{
					if (entry.IsDirectory || (names.Count > 0 && !names.Exists(n => string.Compare(n, Path.GetFileName(entry.FileName), true) == 0)))
						continue;
					entry.ExtractWithPassword(targetDir, mode == 2 ? ExtractExistingFileAction.OverwriteSilently : ExtractExistingFileAction.DoNotOverwrite, string.IsNullOrEmpty(password) ? null : password);
					count++;
				}
			}
			return count;
		}
	}
}
