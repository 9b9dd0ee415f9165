/*
 * Installs the subscription and licence management package that ships beside the installer. It
 * locates the zip under the requirements folder and compares the version in the zip's Version.ini
 * with the one in the installed folder. It then extracts every entry when the packaged version is
 * newer or the install is forced, checks the extracted file count, and creates an all-users Start
 * menu shortcut. Progress and failures are reported through StackErrorCollection, and Install
 * reports errors by returning false rather than throwing.
 */
using System;
using System.Text;
using System.Reflection;
using System.IO;
using Sage.Zip;

namespace Sage.ClassConversion
{
    class ToolsSubscription
    {
        /// <summary>
        /// Zip name, INI section, install subfolder, Start menu subfolder, executable and shortcut
        /// title used by the methods below.
        /// </summary>
        public const string SubscriptionZip = "SageSubscriptions.zip";
        public const string SubscriptionName = "SageGesLic";
        public const string SubscriptionFolder = "Subscripciones";
        public const string SubscriptionShortcutFolder = "Suscripciones";
        public const string SubscriptionExeName = "SageGesLic.exe";
        public const string SubscriptionAppName = "Sage Gestión de licencias";
        private string _currentPath;
        private string _installationPath;

        /// <summary>
        /// An empty currentPath becomes the directory of the executing assembly, and an empty
        /// installationPath becomes &lt;ProgramFiles&gt;\Sage, giving InstallationPath
        /// &lt;ProgramFiles&gt;\Sage\Subscripciones.
        /// </summary>
        public ToolsSubscription(string currentPath = "", string installationPath = "")
        {
            // Ruta actual de instalador 
            if (string.IsNullOrEmpty(currentPath))
            {
                currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }

            // Ruta de instalación
            if (string.IsNullOrEmpty(installationPath))
            {
                installationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Sage");
            }

            _currentPath = currentPath;
            _installationPath = installationPath;
        }

        public string FileName2Install
        {
            get
            {
                // Resolves to <currentPath>\<Consts.Paths.Requirements>\SageSubscriptions.zip.
                return Path.Combine(_currentPath, Path.Combine(Consts.Paths.Requirements, SubscriptionZip));
            }
        }

        public string InstallationPath
        {
            get
            {
                return Path.Combine(_installationPath, SubscriptionFolder);
            }
        }

        /// <summary>
        /// Obtener versión compilación de instalador
        /// </summary>
        /// <returns></returns>
        public string GetVersion2Install()
        {
            // Returns "" when the zip holds no Version.ini or the key is absent; a missing zip
            // throws to the caller.
            string GeslVersion = "";
            string FileVersion = "";

            try
            {
                string GeslFile = FileName2Install;
                if (!File.Exists(GeslFile))
                {
                    throw new Exception(string.Format("No se ha encontrado {0} en {1}.", SubscriptionZip, Path.GetDirectoryName(GeslFile)));
                }

                // Only Version.ini is extracted to the temp folder, and the finally block deletes
                // it whether or not reading succeeded.
                FileVersion = Path.Combine(Path.GetTempPath(), "Version.ini");
                SageZip sageZip = new SageZip(GeslFile);
                sageZip.Extract(Path.GetTempPath(), 2, "Version.ini", null);
                if (File.Exists(FileVersion))
                {
                    GeslVersion = IniFiles.IniGet(FileVersion, SubscriptionName, "Version");
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Eliminar version.ini
                if (File.Exists(FileVersion))
                {
                    try { File.Delete(FileVersion); }
                    catch { }
                }
            }
            return GeslVersion;
        }

        /// <summary>
        /// Obtener versión instalada
        /// </summary>
        /// <returns></returns>
        public string GetVersionInstalled()
        {
            // Returns "" when no Version.ini exists in the install folder, which Install treats as
            // not installed.
            string version = "";

            try
            {
                string currentFile = Path.Combine(InstallationPath, "Version.ini");
                if (File.Exists(currentFile))
                {
                    version = IniFiles.IniGet(currentFile, SubscriptionName, "Version");
                }
            }
            catch
            {
                throw;
            }

            return version;
        }

        public bool Install(bool force)
        {
            bool hasInstall = false;
            string fileZip;
            string sMsg;

            try
            {
                hasInstall = false;
                fileZip = FileName2Install;
                if (!File.Exists(fileZip))
                {
                    throw new Exception(string.Format("No se ha encontrado {0} en {1}.", SubscriptionZip, Path.GetDirectoryName(fileZip)));
                }

                // Forcing skips both version reads, so a missing or unparsable version cannot stop
                // the install.
                if (force)
                {
                    hasInstall = true;
                }
                else
                {
                    // A version string that System.Version cannot parse, such as one with a single
                    // component, throws here, and the catch below turns that into a warning and a
                    // false result.
                    string GeslVersion = GetVersion2Install();
                    string CurrentVersion = GetVersionInstalled();
                    // Versions are compared numerically, so "10.0" is newer than "9.0". An empty
                    // installed version always installs, while an empty packaged version with a
                    // non-empty installed one never does.
                    hasInstall = string.IsNullOrEmpty(CurrentVersion) || !string.IsNullOrEmpty(GeslVersion) && new Version(GeslVersion) > new Version(CurrentVersion);
                }

                if (hasInstall)
                {
                    StackErrorCollection.AddInformation("Instalando sistema de suscripciones.");
                    if (!Directory.Exists(InstallationPath))
                    {
                        Directory.CreateDirectory(InstallationPath);
                    }

                    SageZip sageZip = new SageZip(fileZip);

                    // Comprobar integridad ...
                    // Contar todos los archivos
                    int totalFiles = sageZip.GetList();
                    // Directory entries are excluded from the expected total because the
                    // comparison below treats Extract's return as a file count; e.g. 12 entries
                    // including 2 directories expect 10, and an extract count of 9 throws "(9 de
                    // 10)".
                    int totalEntries = totalFiles;
                    for (int i = 0; i < totalEntries; i++)
                    {
                        if (sageZip.Files[i].IsDirectory)
                        {
                            totalFiles--;
                        }
                    }

                    int count = sageZip.Extract(InstallationPath, 2, null, null);
                    if (count == 0 || totalFiles != count)
                    {
                        throw new Exception(string.Format("No se han descomprimido todos los archivos de {0}. ({1} de {2})", fileZip, count, totalFiles));
                    }

                    // Creamos el acceso directo
                    if (!CreateShortcut("Sage", true))
                        return false;

                    // Reached only when extraction matched the file count and the shortcut was
                    // created; because throwError is true, a shortcut failure throws and is logged
                    // by the catch below with both messages joined.
                    StackErrorCollection.AddInformation("Finalizada instalación del sistema de suscripciones.");
                }
                else
                {
                    StackErrorCollection.AddInformation("Ya está instalada la versión correcta del sistema de suscripciones.");
                }

                // True is also returned when the installed version is already current.
                return true;
            }
            catch (Exception e)
            {
                // Every failure ends here as a warning for the Install process with code 0.
                sMsg = "Error al instalar sistema de suscripciones.";
                sMsg += " " + e.Message;
                StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Install, 0, sMsg, false);
                return false;
            }
        }

        /// <summary>
        /// Builds &lt;all-users Programs&gt;\&lt;parentFolder&gt;\Suscripciones, with an empty
        /// parentFolder becoming "Sage", creates it if needed, and places the shortcut there
        /// pointing at the executable in InstallationPath.
        /// </summary>
        public bool CreateShortcut(string parentFolder = "Sage", bool throwError = false)
        {
            try
            {
                // Creamos el acceso directo
                if (string.IsNullOrEmpty(parentFolder))
                {
                    parentFolder = "Sage";
                }
                StackErrorCollection.AddInformation("Creando acceso directo del sistema de suscripciones.");
                // A 260-character buffer matches the Windows MAX_PATH limit that the shell call
                // writes into.
                StringBuilder sb = new StringBuilder(260);
                Tools.SHGetSpecialFolderPath(IntPtr.Zero, sb, Tools.CSIDL_ALLUSERSPROGRAMS, false);
                string shortcutFolder = sb.ToString();
                shortcutFolder = Path.Combine(shortcutFolder, parentFolder);
                shortcutFolder = Path.Combine(shortcutFolder, SubscriptionShortcutFolder);
                Directory.CreateDirectory(shortcutFolder);
                Shortcut.Create(shortcutFolder, SubscriptionAppName, SubscriptionExeName, InstallationPath);
                return true;
            }
            catch (Exception e)
            {
                string sMsg = "Error al crear acceso directo del sistema de suscripciones.";
                sMsg += " " + e.Message;
                // throwError chooses between throwing the composed message to the caller and
                // logging it as a warning before returning false.
                if (throwError)
                {
                    throw new Exception(sMsg);
                }
                else
                {
                    StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Install, 0, sMsg, false);
                }
                return false;
            }
        }

    }
}
