using System;
using System.IO;

namespace Sage.ClassConversion
{
    /// <summary>
    /// Utilidades para accesos directos
    /// </summary>
    internal static class Shortcut
    {
        /// <summary>
        /// Método estático que crea un acceso directo a un programa
        /// </summary>
        /// <param name="pathLocation">Nombre ruta en la se creará el acceso</param>
        /// <param name="nameShortcut">Nombre del acceso</param>
        /// <param name="nameExe">Nombre del ejecutable</param>
        /// <param name="pathExe">Nombre ruta del ejecutablr</param>
        /// <returns>Devuelve True/False si puede crear el acceso directo</returns>
        public static bool Create(string pathLocation, string nameShortcut, string nameExe, string pathExe)
        {
            try
            {

                IWshRuntimeLibrary.WshShellClass WshShell = new IWshRuntimeLibrary.WshShellClass();

                IWshRuntimeLibrary.IWshShortcut MyShortcut;
                string ruta = Path.Combine(pathLocation, nameShortcut + ".lnk");

                // CreateShortcut builds the object in memory; nothing is written until Save.
                MyShortcut = (IWshRuntimeLibrary.IWshShortcut)WshShell.CreateShortcut(ruta);
                MyShortcut.TargetPath = Path.Combine(pathExe, nameExe);
                MyShortcut.Description = nameShortcut;
                // The icon is taken from the executable itself.
                MyShortcut.IconLocation = Path.Combine(pathExe, nameExe);
                MyShortcut.WorkingDirectory = pathExe;
                MyShortcut.Save();
                return true;
            }
            catch (Exception e)
            {
                // Failures are recorded, not thrown; the message is shown to the user only outside
                // silent mode.
                StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0,"Crear acceso directo. " + e.Message, !Setup.SilentMode);
                return false;
            }
        }

        /// <summary>
        /// Método estático que carga los datos de un acceso directo
        /// </summary>
        /// <param name="fileName">Nonmbre del fichero del cual se desea leer los datos</param>
        /// <returns>Devuelve un objeto WshShortcut</returns>
        public static IWshRuntimeLibrary.IWshShortcut Load(string fileName)
        {
            try
            {

                IWshRuntimeLibrary.WshShellClass WshShell = new IWshRuntimeLibrary.WshShellClass();
                // Loads an existing .lnk when the file exists. Any COM error gives null, so
                // callers must check for it.
                IWshRuntimeLibrary.IWshShortcut MyShortcut = (IWshRuntimeLibrary.IWshShortcut)WshShell.CreateShortcut(fileName);
                return MyShortcut;
            }
            catch
            {
                return null;
            }
        }

    }
}
