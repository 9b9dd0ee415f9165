// Sustituto del objeto de shell de Windows para accesos directos (no disponible): Save escribe un
// archivo de texto en la ruta del acceso con sus campos, y CreateShortcut sobre un archivo
// existente los vuelve a leer.
using System.IO;

namespace IWshRuntimeLibrary
{
	public interface IWshShortcut
	{
		string FullName { get; }
		string TargetPath { get; set; }
		string Description { get; set; }
		string IconLocation { get; set; }
		string WorkingDirectory { get; set; }
		void Save();
	}

	public class WshShellClass
	{
		public object CreateShortcut(string pathLink)
		{
			Shortcut shortcut = new Shortcut { FullName = pathLink };
			if (File.Exists(pathLink))
			{
				string[] lines = File.ReadAllLines(pathLink);
				shortcut.TargetPath = lines[0];
				shortcut.Description = lines[1];
				shortcut.IconLocation = lines[2];
				shortcut.WorkingDirectory = lines[3];
			}
			return shortcut;
		}

		private class Shortcut : IWshShortcut
		{
			public string FullName { get; set; }
			public string TargetPath { get; set; }
			public string Description { get; set; }
			public string IconLocation { get; set; }
			public string WorkingDirectory { get; set; }

			public void Save()
			{
				File.WriteAllLines(FullName, new string[] { TargetPath, Description, IconLocation, WorkingDirectory });
			}
		}
	}
}
