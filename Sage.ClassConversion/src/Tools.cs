/*
 * Static helpers for an installer that converts an existing SQL Server database, and the settings
 * of this machine, to the product named in Consts.ProductName.Current. They check paths, disk
 * space, the SQL Server connection and configuration, licences and the admin password. They save
 * settings through Registry.Tools, and they copy, delete and register files inside an
 * Abort/Retry/Ignore loop. They also install two Windows services from zip packages, and build,
 * run and drop the conversion stored procedure. Most state lives in the shared Setup class;
 * validation calls point Setup.InstallData.DataAccess at a server through OpenDatabase, and later
 * steps use that same object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Drawing;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Security.Principal;
using System.Net.Mail;
using System.Net;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Management;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Sage.ClassConversion
{
  internal static class Tools
  {
    /// <summary>
    /// Shell folder identifiers for the nFolder argument of SHGetSpecialFolderPath.
    /// </summary>
    public const int CSIDL_ALLUSERSSTARTMENU = 0x0016;
    public const int CSIDL_ALLUSERSPROGRAMS = 0x0017;
    public const int CSIDL_ALLUSERSDESKTOP = 0x0019;

    /// <summary>
    /// Holds the exception caught by the most recent CheckLicense call, or null when that call
    /// succeeded. Each call resets it, so it only describes the latest check.
    /// </summary>
    public static Exception LastErrorCheckLicense
    {
      get { return _lastErrorCheckLicense; }
    }

    /// <summary>
    /// Name of the procedure that ValidateIsMurano drops, recreates and runs, and that
    /// DoConversionSP_Done drops at the end.
    /// </summary>
    internal static string ValidationProcedureName
    {
      get { return "Pro_sysIsMurano"; }
    }

    /// <summary>
    /// Name of the procedure that DoConversionSP drops, recreates and runs, and that
    /// DoConversionSP_Done runs one last time before dropping it.
    /// </summary>
    internal static string ConversionProcedureName
    {
      get { return "Pro_sysClass2Murano"; }
    }

    /// <summary>
    /// Win32 call used by GetDiskSpaceFree. It fills the three byte counts for the volume that
    /// holds the given root and returns false on failure.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    internal static extern bool GetDiskFreeSpaceEx(string drive, out long freeBytesForUser, out long totalBytes, out long freeBytes);
    /// <summary>
    /// Reports whether a path has the \\server\share form. GetUNCPath uses it to tell whether a
    /// share lookup produced a network path.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("shlwapi.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public static extern bool PathIsUNC(string path);
    /// <summary>
    /// Maps a drive name such as "Z:" to the remote name it is connected to. It returns 0 on
    /// success and writes into remoteName, whose capacity goes in through length.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("mpr.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern int WNetGetConnection([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] string localName, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] StringBuilder remoteName, ref int length);

    /// <summary>
    /// Enumerates machines visible on the network. GetNetworkComputers asks for level 100 entries
    /// in a buffer that the API allocates and NetApiBufferFree must release.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("Netapi32", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern int NetServerEnum(string ServerName, int dwLevel, ref IntPtr pBuf, int dwPrefMaxLen, out int dwEntriesRead, out int dwTotalEntries, int dwServerType, string domain, out int dwResumeHandle);

    /// <summary>
    /// Releases the buffer allocated by NetServerEnum; GetNetworkComputers calls it in its finally
    /// block.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("Netapi32", SetLastError = true)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern int NetApiBufferFree(IntPtr pBuf);

    /// <summary>
    /// Managed layout of one level 100 server entry: an int platform id followed by a pointer to a
    /// Unicode name. Sequential layout keeps that field order, so Marshal.SizeOf gives the stride
    /// used to walk the returned array.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct _SERVER_INFO_100
    {
      internal int sv100_platform_id;
      [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
      internal string sv100_name;
    }

    /// <summary>
    /// Index and flag for SetWindowLong: GWL_EXSTYLE selects the extended window style, and
    /// WS_EX_TRANSPARENT is one bit of that style.
    /// </summary>
    public const int GWL_EXSTYLE = -20;
    public const int WS_EX_TRANSPARENT = 0x20;

    /// <summary>
    /// Writes the path of a shell folder, picked by one of the CSIDL values above, into lpszPath;
    /// the StringBuilder must already have room for the path.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("shell32.dll")]
    public static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, [System.Runtime.InteropServices.Out]StringBuilder lpszPath, int nFolder, bool fCreate);
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    /// <summary>
    /// Bound under a different managed name through EntryPoint; it reports whether the terminal
    /// server is in install mode.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "TermsrvAppInstallMode")]
    public static extern bool TerminalServerAppInstallMode();

    #region ' Errores '

    /// <summary>
    /// Cached SQL Server enumerator, created on the first GetServers call and reused afterwards.
    /// </summary>
    private static SqlDataSourceEnumerator servers;
    /// <summary>
    /// The last table returned by GetDataSources. While it has no rows, GetServers enumerates the
    /// network again on its next call.
    /// </summary>
    private static DataTable tableServers;
    /// <summary>
    /// Sorted, duplicate-free server names shared by both GetServers overloads. Names added through
    /// the listExt overload stay here until a reload clears the list.
    /// </summary>
    private static List<string> listServers = new List<string>();

    /// <summary>
    /// Failure counter shared by the retry loops in Save2Registry, CopyFile, DeleteFile,
    /// DeletePath, CreatePath and RegisterFile. Each of these methods resets it on entry, so calls
    /// running at the same time would overwrite each other's count.
    /// </summary>
    private static int _NumberErrors = 0;
    /// <summary>
    /// Set after the first report of a missing regasm.exe, so that warning is logged only once per
    /// process; the per-file warning that follows it is still logged on every call.
    /// </summary>
    private static bool _regasmError = false;

    private static Exception _lastErrorCheckLicense = null;

    /// <summary>
    /// Builds multi-line text from an exception chain: the outer message first, then for each inner
    /// exception a blank line and "--&gt; Source - Message". An exception that wraps one inner
    /// exception gives three lines. error must not be null, since its Message is read at once.
    /// </summary>
    public static string TraceError(Exception error)
    {
      Exception errLoop = error;
      StringBuilder sTrace = new StringBuilder();
      sTrace.AppendLine(errLoop.Message);

      while (errLoop.InnerException != null)
      {
        errLoop = errLoop.InnerException;

        sTrace.AppendLine();

        sTrace.AppendLine("--> " + errLoop.Source + " - " + errLoop.Message);
      }

      return sTrace.ToString();
    }

    #endregion

    #region ' Interface '

    /// <summary>
    /// Loads the background bitmap for Setup.Theme from the embedded resources of a resource
    /// assembly. Orange is both its own case and the fallback for any other theme value. Returns
    /// null when the assembly or the resource can't be loaded; load errors are swallowed.
    /// </summary>
    public static Bitmap SetBackgroundImage()
    {
      Assembly resourceAssembly = null;
      Stream resourceStream = null;
      Bitmap bitmap = null;

      try
      {
        // LoadFrom resolves this relative file name against the process's current directory, not
        // the folder of the running executable.
        resourceAssembly = Assembly.LoadFrom("Sage.Resource.dll");
        switch (Setup.Theme)
        {
          case Setup.InstallThemeEnum.Green:
            resourceStream = resourceAssembly.GetManifestResourceStream("Sage.Resource.Resources.TemaGreen.bmp");
            break;
          case Setup.InstallThemeEnum.Violet:
            resourceStream = resourceAssembly.GetManifestResourceStream("Sage.Resource.Resources.TemaViolet.bmp");
            break;
          case Setup.InstallThemeEnum.Orange:
          default:
            resourceStream = resourceAssembly.GetManifestResourceStream("Sage.Resource.Resources.TemaOrange.bmp");
            break;
        }
      }
      catch
      {
      }

      // GetManifestResourceStream returns null for an unknown resource name, and the stream also
      // stays null when LoadFrom threw, so both cases end here.
      if (resourceStream == null)
        return null;

      // A Bitmap built from a stream needs that stream for its whole lifetime, so the stream is
      // left open here.
      bitmap = new Bitmap(resourceStream);
      return bitmap;
    }

    #endregion

    #region ' Registry '

    /// <summary>
    /// Loads global and per-user settings through Registry.Tools into Setup.SageRegistry and
    /// Setup.SageRegistryCurrentUser. With exist true, a missing settings file raises an
    /// ArgumentException that names it. Any other failure that occurs after the file name is known
    /// is replaced by a new exception naming that file.
    /// </summary>
    public static void LoadRegistry(bool exist)
    {
      string sGlobalFile = "";

      try
      {
        Sage.Registry.Tools tools = new Sage.Registry.Tools();
        sGlobalFile = tools.RegistryFile;

        if (exist)
        {
          if (!File.Exists(sGlobalFile))
            throw new ArgumentException(
                string.Format("No existe el archivo de configuración '{0}'.", sGlobalFile));
        }

        Sage.Registry.SageRegistry registryGlobal = (Sage.Registry.SageRegistry)tools.LoadRegistry();
        Setup.SageRegistry = registryGlobal;

        // The user settings are loaded against the global object stored just above, for the user
        // name that Registry.Tools reports.
        Setup.SageRegistryCurrentUser = (Sage.Registry.SageRegistryUser)tools.LoadRegistryUser(registryGlobal, tools.UserName);

        // A stored DataSource switches the run to update mode; without one, InstallMode keeps
        // whatever value it already had.
        if (!string.IsNullOrEmpty(Setup.SageRegistry.Global.Connection.DataSource))
          Setup.InstallMode = Setup.InstallModeEnum.Update;
      }
      catch (ArgumentException ex)
      {
        // Caught first so the missing-file message reaches the caller as it is, instead of being
        // replaced by the generic read error below.
        throw ex;
      }
      catch (Exception ex)
      {
        // If Registry.Tools failed before it returned a file name, the original error is rethrown.
        // Otherwise the caller gets a read error that names the file.
        if (string.IsNullOrEmpty(sGlobalFile))
          throw ex;
        else
          throw new Exception(string.Format("Error al leer el archivo de configuración '{0}'.", sGlobalFile));
      }
    }

    /// <summary>
    /// Copies the connection, licence server, search port, paths and temp folder from _Data and
    /// Setup into the registry objects loaded by LoadRegistry, then saves the global and user
    /// parts. Returns true when both saves succeed. Ignore returns false. Abort, followed by Yes to
    /// cancelling, sets Setup.CancelInstall and throws.
    /// </summary>
    public static bool Save2Registry(Setup.InstallData _Data, bool bTrace)
    {
      bool returnValue = false;

      // Each call starts its own count. The counter is shared with the other retry loops, so a
      // nested call to one of them would reset it.
      _NumberErrors = 0;
      StackErrorCollection.AddInformation("Actualizando registro de Sage.");
      // The loop leaves through the break after a try that did not throw, or through the break on
      // Ignore. Every other path continues and repeats the whole write.
      while (true)
      {
        try
        {
          // Carga variable de registro
          Sage.Registry.SageRegistry _Registry = Setup.SageRegistry;
          Sage.Registry.Tools dat = new Sage.Registry.Tools();

          _Registry.Name = Consts.ProductName.Current;

          // Conexión
          _Registry.Global.Connection.DataSource = _Data.DataSource;
          _Registry.Global.Connection.Catalog = _Data.Catalog;
          // Provider is filled only when it is empty, so a provider already stored in the settings
          // is kept.
          if (string.IsNullOrEmpty(_Registry.Global.Connection.Provider))
            _Registry.Global.Connection.Provider = Consts.SQLProperties.Provider;
          _Registry.Global.Connection.Module = Setup.DataLicenses.Module;

          // License type is written as 1 on every save, whatever was stored before.
          _Registry.Global.License.Type = 1;
          _Registry.Global.License.Server = Setup.DataLicenses.Server;
          _Registry.Global.License.Port = Setup.DataLicenses.Port;

          // The Search section can be null in the loaded settings. A new one is created so the two
          // assignments below don't fail on null.
          if (_Registry.Global.Search == null)
            _Registry.Global.Search = new Sage.Registry.SageRegistrySearch();

          _Registry.Global.Search.Server = Setup.DataLicenses.Server;
          // Convert.ToInt32 throws for a non-numeric port constant, and that failure goes through
          // the retry loop like any other.
          _Registry.Global.Search.Port = Convert.ToInt32(Consts.SageSearch.Port);

          // Paths
          _Registry.Global.Paths.PathPrograms = Setup.PathApplication.Path;
          _Registry.Global.Paths.PathServer = Setup.PathShared.Path;

          // Configuración de lanzamientos
          foreach (Sage.Registry.ISageRegistryApplications itemApli in _Registry.Global.Applications)
          {
            Sage.Registry.SageRegistryApplications registryApp = (Sage.Registry.SageRegistryApplications)itemApli;
            // Rewrites the two-part version "06.00" as the three-part "06.00.000"; the conversion
            // procedure makes the same rewrite in the database version tables.
            if (registryApp.Version == "06.00")
              registryApp.Version = "06.00.000";
          }

          Sage.Registry.SageRegistryUser _RegistryUser = Setup.SageRegistryCurrentUser;

          _RegistryUser.PathTemp = Setup.PathTemp.Path;

          _RegistryUser.Connection.DataSource = _Data.DataSource;
          _RegistryUser.Connection.Catalog = _Data.Catalog;
          if (string.IsNullOrEmpty(_RegistryUser.Connection.Provider))
            _RegistryUser.Connection.Provider = Consts.SQLProperties.Provider;

          // The global part is saved before the user part. If the user save throws, the global
          // changes are already written, and the next attempt writes both again.
          dat.SaveRegistryGlobal(_Registry);
          dat.SaveRegistryUser(_RegistryUser);

          returnValue = true;
        }
        catch (Exception ex)
        {
          // With RetryErrors = 3, the first three failures wait 250 ms and retry without a
          // message; the fourth failure (4 > 3) shows the dialog.
          _NumberErrors++;
          if (_NumberErrors > Setup.RetryErrors)
          {
            string sMessage = "No se ha podido actualizar el registro de Sage.";

            sMessage += "\n" + ex.Message;

            // Newlines are flattened to spaces for the error log; the dialog text below keeps
            // them.
            StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, sMessage.Replace('\n', ' '), false);

            DialogResult dialogResult = MessageBox.Show(sMessage + "\n" + "¿Qué acción desea realizar?", Setup.Caption,
                                        MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Question);

            if (dialogResult == DialogResult.Abort)
            {
              // Abort asks a second question. Answering No sets the counter to RetryErrors, so the
              // next failure goes past the limit and shows the dialog again at once, without
              // silent retries.
              DialogResult dialogResult1 = MessageBox.Show("¿Desea cancelar la instalación?",
                                            Setup.Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
              if (dialogResult1 == DialogResult.Yes)
              {
                Setup.CancelInstall = true;
                {
                  // Thrown from inside the catch block, so it leaves both the loop and the method;
                  // the caller receives an exception with an empty message and Setup.CancelInstall
                  // already true.
                  throw new Exception();
                }
              }

              _NumberErrors = Setup.RetryErrors;
            }
            else if (dialogResult == DialogResult.Retry)
            {
              // Retry restarts the count, which gives another round of silent retries before the
              // dialog appears again.
              _NumberErrors = 0;
            }
            else if (dialogResult == DialogResult.Ignore)
            {
              StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, "El usuario ha omitido la actualización del registro de Sage.", false);

              returnValue = false;
              break;
            }

            // Reached after Abort followed by No, or after Retry; the continue below makes another
            // attempt.
            returnValue = false;
          }
          else
            System.Threading.Thread.Sleep(250);

          continue;
        }
        // Reached only when the try block finished without an exception.
        break;
      }

      return returnValue;
    }

    #endregion

    #region ' Filesystem '

    /// <summary>
    /// Shows the free space of sPath's drive in whole GB on lLabel, red when it is below nMin and
    /// green otherwise, and sets which group box is visible: gGroupSize always ends with the
    /// opposite visibility of gGroup. Forze marks a call that may show a warning for a missing
    /// folder and that flips gGroup when there is enough space.
    /// </summary>
    public static void SetSize(Label lLabel, string sPath, int nMin, GroupBox gGroup, GroupBox gGroupSize, bool Forze)
    {
      string mensaje = "";
      sPath = sPath.Trim();
      // An empty result means the path was empty or the drive query failed; the label then shows
      // "? GB" and the size counts as 0.
      string sSize = GetDiskSpaceFree(sPath);

      int nSize = 0;

      if (!string.IsNullOrEmpty(sSize))
        nSize = Convert.ToInt16(sSize);
      else
      {
        sSize = "?";
        if (!Directory.Exists(sPath))
        {
          // Only the group box with this name, compared ignoring case, gets the extra hint that
          // the folder may not be shared.
          if (string.Compare(gGroup.Name, "installPathSharedgroupBox", true) == 0)
            mensaje = "La carpeta " + sPath + " no existe. Verifique que está compartida.";
          else
            mensaje = "La carpeta " + sPath + " no existe.";
        }
      }

      lLabel.Text = sSize + " GB";

      // An unknown size counts as 0 here, so whenever nMin is above 0 a failed query is shown as
      // too little space.
      if (nSize < nMin)
      {
        lLabel.ForeColor = System.Drawing.Color.Red;
        gGroup.Visible = true;

        // The warning needs both Forze and a message, and a message exists only when the folder
        // doesn't exist.
        if ((Forze) && (mensaje.Length > 0))
          System.Windows.Forms.MessageBox.Show(mensaje, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
      else
      {
        lLabel.ForeColor = System.Drawing.Color.Green;
        // Forze toggles the group rather than setting it, so two forced calls in a row with enough
        // space first show it and then hide it.
        if (Forze)
          gGroup.Visible = !gGroup.Visible;
      }
      gGroupSize.Visible = !gGroup.Visible;
    }

    /// <summary>
    /// Free whole GB as an int, or 0 when the path is empty or the query failed. CheckSizePaths
    /// compares this value with the required sizes.
    /// </summary>
    public static int GetDiskSpace(string pPath)
    {
      string sSize = GetDiskSpaceFree(pPath);
      if (!string.IsNullOrEmpty(sSize))
        return Convert.ToInt16(sSize);
      else
        return 0;
    }

    /// <summary>
    /// Returns the free bytes on pPath's volume as whole GB in text, rounded down: 5,905,580,032
    /// free bytes become "5". An empty path or any failure returns an empty string.
    /// </summary>
    public static string GetDiskSpaceFree(string pPath)
    {
      string sSize = "";
      long totalBytes = 0; // total numbe of bytes on the disk
      long freeBytes = 0; // number of free bytes on the disk
      long freeBytesForUser = 0; // number of free bytes available to the user

      try
      {
        if (string.IsNullOrEmpty(pPath))
          return sSize;

        // GetPathRoot turns C:\Data\App into C:\ and a UNC path into \\server\share;
        // GetDiskFreeSpaceEx accepts both forms.
        pPath = System.IO.Path.GetPathRoot(pPath);
        bool success = GetDiskFreeSpaceEx(pPath, out freeBytesForUser, out totalBytes, out freeBytes);
        if (success)
        {
          // freeBytes is the total free space on the volume, not freeBytesForUser, which can be
          // lower when disk quotas apply.
          freeBytes = freeBytes / (1024 * 1024 * 1024);
          sSize = freeBytes.ToString();
        }
      }
      catch
      {
      }

      return sSize;
    }

    /// <summary>
    /// True only when pPath's root equals, ignoring case, the name of a drive whose type is Fixed.
    /// UNC paths and removable, network or CD drives give false, and so does any exception.
    /// </summary>
    public static bool CheckLocalDrive(string pPath)
    {
      bool returnValue = false;

      try
      {
        string systemPath = System.IO.Path.GetPathRoot(pPath);

        System.IO.DriveInfo[] drives = System.IO.DriveInfo.GetDrives();

        foreach (System.IO.DriveInfo item in drives)
        {

          // DriveInfo.Name carries the trailing separator, as in C:\, which matches GetPathRoot
          // for an absolute path; a relative path has an empty root and never matches.
          if ((string.Compare(item.Name, systemPath, true) == 0) && item.DriveType == System.IO.DriveType.Fixed)
          {
            returnValue = true;
            break;
          }
        }
      }
      catch
      {
      }
      return returnValue;
    }

    /// <summary>
    /// Turns a drive-letter path into a UNC path. A mapped network drive is resolved through
    /// WNetGetConnection. On a fixed local drive, it looks for a Windows share on the folder or its
    /// nearest shared ancestor, and rebuilds the path below \\computer\share. Any other path,
    /// including one without a drive letter, is returned unchanged.
    /// </summary>
    public static string GetUNCPath(string originalPath)
    {
      StringBuilder sb = new StringBuilder(512);
      int size = sb.Capacity;

      // look for the {LETTER}: pattern
      if (originalPath.Length > 2 && originalPath[1] == ':')
      {
        // don't use char.IsLetter here - as that can be misleading
        // the only valid drive letters are a-z && A-Z.
        char c = originalPath[0];
        if (c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z')
        {
          // Only the two-character drive name is passed, for example "Z:" for Z:\Data\x; size
          // carries the buffer capacity into the call.
          int error = WNetGetConnection(originalPath.Substring(0, 2),
             sb, ref size);
          if (error == 0)
          {
            // Example: with Z: mapped to \\srv\share, Z:\Data\x becomes \\srv\share\Data\x.
            // Substring(3) drops "Z:\", so the path "Z:\" alone gives just the remote name.
            return System.IO.Path.Combine(sb.ToString().TrimEnd(), originalPath.Substring(3));
          }

          // A non-zero result from WNetGetConnection, as for a drive that isn't mapped, leads
          // here.
          if (CheckLocalDrive(originalPath))
          {
            // First tries the path itself; if it is exactly the folder of a share, the result is
            // already \\computer\share.
            originalPath = TryGetLocalFromUncDirectory(originalPath);
            // When the path itself is not shared, the loop walks up its parents looking for one
            // that is.
            if (!PathIsUNC(originalPath))
            {
              DirectoryInfo item = new DirectoryInfo(originalPath);
              string fullName = item.FullName;
              string localpath = "";
              while (item.Parent != null)
              {
                // Stops before the drive root: a parent whose own parent is null is the root, so
                // C:\ is never looked up, and a path one level deep, such as C:\Data, exits here
                // at once with localpath empty.
                if (item.Parent.Parent == null)
                  break;

                fullName = item.Parent.FullName;
                // Example: for C:\Data\Sub\f with C:\Data shared as Data, C:\Data\Sub comes back
                // unchanged, then C:\Data comes back as \\PC\Data and stops the loop with fullName
                // C:\Data.
                localpath = TryGetLocalFromUncDirectory(fullName);
                if (PathIsUNC(localpath))
                  break;

                item = item.Parent;
              }

              // With no shared ancestor, localpath ends as the last local folder looked up, and
              // the Combine below rebuilds the original path from it.
              if (!string.IsNullOrEmpty(localpath))
              {
                // Continuing the example, Substring(8) of C:\Data\Sub\f is Sub\f, giving
                // \\PC\Data\Sub\f; the + 1 skips the separator after fullName.
                localpath = System.IO.Path.Combine(localpath,
                  originalPath.Length > fullName.Length + 1 ? originalPath.Substring(fullName.Length + 1) : "");
                return localpath;
              }
            }
          }
        }
      }

      return originalPath;
    }

    /// <summary>
    /// Looks up, through the WMI class Win32_Share, a share whose path equals localpath, and
    /// returns \\computername\sharename when exactly one matches. With no match, several matches or
    /// an empty input, the input comes back unchanged. WMI errors reach the caller.
    /// </summary>
    public static string TryGetLocalFromUncDirectory(string localpath)
    {
      if (!string.IsNullOrEmpty(localpath))
      {
        // WQL string literals need backslashes doubled and single quotes escaped, so C:\Data is
        // sent as C:\\Data inside the quotes.
        ManagementObjectSearcher ShareObject = new ManagementObjectSearcher("SELECT Name FROM Win32_share WHERE path ='" + localpath.Replace("\\", "\\\\").Replace("'", "\\'") + "'");
        ManagementObjectCollection ObjectCol = ShareObject.Get();
        // Two shares on the same folder make the match ambiguous, and the path is returned
        // unchanged.
        if (ObjectCol.Count == 1)
        {
          foreach (ManagementObject shareData in ShareObject.Get())
          {
            localpath = shareData["Name"] as string;
            // The host part is this computer's name, so the result only refers to folders shared
            // on this machine.
            localpath = @"\\" + SystemInformation.ComputerName + @"\" + localpath;
            break;
          }
        }
      }
      return localpath;
    }

    /// <summary>
    /// Returns the chosen folder, or sAux unchanged when the dialog is cancelled. The dialog offers
    /// no button to create a new folder.
    /// </summary>
    public static string OpenFolderDialog(IWin32Window fOwner, string sAux, string sCaption)
    {
      FolderBrowserDialog folderDialog = new FolderBrowserDialog();
      folderDialog.Description = sCaption;
      folderDialog.ShowNewFolderButton = false;
      folderDialog.SelectedPath = sAux;
      if (folderDialog.ShowDialog(fOwner) == DialogResult.OK)
        sAux = folderDialog.SelectedPath;

      folderDialog.Dispose();

      return sAux;
    }

    /// <summary>
    /// Unlike OpenFolderDialog, a cancelled dialog returns an empty string rather than the starting
    /// value. sAux is the initial folder, .lic files are the default filter, and RestoreDirectory
    /// puts the current directory back after the dialog closes.
    /// </summary>
    public static string OpenFileDialog(IWin32Window fOwner, string sAux, string sCaption)
    {
      OpenFileDialog folderDialog = new OpenFileDialog();
      folderDialog.InitialDirectory = sAux;
      folderDialog.Title = "Seleccione el archivo de " + sCaption;
      folderDialog.Filter = "Archivos lic (*.lic)|*.lic|Todos los archivos (*.*)|*.*";
      folderDialog.FilterIndex = 1;
      folderDialog.RestoreDirectory = true;

      sAux = "";
      if (folderDialog.ShowDialog(fOwner) == DialogResult.OK)
        sAux = folderDialog.FileName;

      folderDialog.Dispose();

      return sAux;
    }

    /// <summary>
    /// Checks the kind of each Setup path. The application and temp folders must be on fixed local
    /// drives, the application folder must hold one of three known program files, and the shared
    /// folder should not be local. Each problem adds a line to sMessage, sets RequireAttention on a
    /// Setup path and makes the result false. An exception leaves sMessage empty and returns the
    /// result reached so far.
    /// </summary>
    public static bool CheckTypePaths(ref string sMessage)
    {
      bool returnValue = true;
      StringBuilder sb = new StringBuilder();

      sMessage = "";
      try
      {
        // Flags are cleared first, so only the problems found in this run stay marked.
        Setup.PathApplication.RequireAttention = false;
        Setup.PathDatabase.RequireAttention = false;
        Setup.PathTemp.RequireAttention = false;

        // Comprueba carpeta de red o local
        if (!CheckLocalDrive(Setup.PathApplication.Path))
        {
          Setup.PathApplication.RequireAttention = true;
          sb.AppendLine(string.Format("La carpeta {0} debe ser una unidad local.", Setup.PathApplication.Path));
          returnValue = false;
        }
        else if (!File.Exists(Path.Combine(Setup.PathApplication.Path, Consts.Files.LogicClass)) &&
            !File.Exists(Path.Combine(Setup.PathApplication.Path, Consts.Files.Murano)) &&
            !File.Exists(Path.Combine(Setup.PathApplication.Path, Consts.Files.Despachos)))
        {
          // Reached only when the folder is local but holds none of the three program files. The
          // message names the product stored in the settings when it is one of the four known
          // names, and Consts.ProductName.LogicClass otherwise.
          string name = Setup.SageRegistry.Name ?? "";
          if (string.Compare(name, Consts.ProductName.LogicClass, true) == 0
              || string.Compare(name, Consts.ProductName.ClassExpress, true) == 0
              || string.Compare(name, Consts.ProductName.Murano, true) == 0
              || string.Compare(name, Consts.ProductName.Despachos, true) == 0)
          {
            Setup.PathApplication.RequireAttention = true;
            sb.AppendLine(string.Format("No se ha detectado {0} en la carpeta {1}.", name, Setup.PathApplication.Path));
            returnValue = false;
          }
          else
          {
            Setup.PathApplication.RequireAttention = true;
            sb.AppendLine(string.Format("No se ha detectado una instalación de {0} en la carpeta {1}.", Consts.ProductName.LogicClass, Setup.PathApplication.Path));
            returnValue = false;
          }
        }

        // Comprueba carpeta de red o local
        if ((CheckLocalDrive(Setup.PathShared.Path)))
        {
          // A local shared-data folder sets RequireAttention on PathDatabase and makes the result
          // false, even though the text only recommends a UNC path.
          Setup.PathDatabase.RequireAttention = true;
          sb.AppendLine(string.Format("Se ha detectado que la carpeta de datos compartidos es una unidad local. Se recomienda que utilice una ruta válida del tipo UNC [\\\\server\\share].", Setup.PathShared.Path));
          returnValue = false;
        }

        if ((!CheckLocalDrive(Setup.PathTemp.Path)))
        {
          Setup.PathTemp.RequireAttention = true;
          sb.AppendLine(string.Format("La carpeta {0} debe ser una unidad local.", Setup.PathTemp.Path));
          returnValue = false;
        }

        sMessage = sb.ToString();
      }
      catch
      {
      }

      return returnValue;
    }

    /// <summary>
    /// Compares the free whole GB on each of the three drives with the Size that Setup requires for
    /// that path. Each shortfall adds a labelled line and makes the result false. The heading is
    /// added only when at least one line was added. Example: Size 2 with 1.9 GB free reads as 1 GB,
    /// and 1 &lt; 2 is a shortfall.
    /// </summary>
    public static bool CheckSizePaths(ref string sMessage)
    {
      bool returnValue = true;
      StringBuilder sb = new StringBuilder();
      int nAux = 0;

      sMessage = "";
      try
      {
        // Comprueba tamaño suficiente en discos
        nAux = GetDiskSpace(Setup.PathApplication.Path);
        // A failed query returns 0, so it counts as a shortfall whenever Size is above 0.
        if (nAux < Setup.PathApplication.Size)
        {
          sb.AppendLine(string.Format("Instalación - {0}", Setup.PathApplication.Path));
          returnValue = false;
        }

        nAux = GetDiskSpace(Setup.PathShared.Path);
        if (nAux < Setup.PathShared.Size)
        {
          sb.AppendLine(string.Format("Compartidos - {0}", Setup.PathShared.Path));
          returnValue = false;
        }

        nAux = GetDiskSpace(Setup.PathTemp.Path);
        if (nAux < Setup.PathTemp.Size)
        {
          sb.AppendLine(string.Format("Temporales - {0}", Setup.PathTemp.Path));
          returnValue = false;
        }

        sMessage = sb.ToString();
        // When sMessage is empty, all three drives passed and the caller gets an empty message.
        if (!string.IsNullOrEmpty(sMessage))
          sMessage = "Tamaño insuficiente para directorio(s):\n\r" + sMessage;
      }
      catch
      {
      }
      return returnValue;
    }

    /// <summary>
    /// Tests whether path is writable by creating and then deleting an empty file with a random
    /// name. Any failure, such as denied access or a missing folder, is thrown to the caller;
    /// SerializeXML uses this to detect denied access before it touches the target file.
    /// </summary>
    public static void CreateTempFile(string path)
    {
      FileStream stream = null;
      try
      {
        // GetRandomFileName returns a random 8.3-style name, so hitting an existing file is
        // unlikely; File.Create would overwrite such a file.
        string fileName = Path.Combine(path, Path.GetRandomFileName());

        stream = File.Create(fileName);
        stream.Close();
        stream.Dispose();
        // Set to null once closed, so the finally block only closes a stream that was left open by
        // an exception.
        stream = null;

        File.Delete(fileName);
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        if (stream != null)
        {
          stream.Close();
          stream.Dispose();
        }
      }
    }

    #endregion

    #region ' Version '

    /// <summary>
    /// Overload with trace false, so licence errors reach the caller as exceptions.
    /// </summary>
    public static string GetModuleLicense(string servername, int port, string dataSource, string catalog)
    {
      return GetModuleLicense(servername, port, false, dataSource, catalog);
    }

    /// <summary>
    /// Asks the licence server at servername:port which module is licensed for the data source and
    /// catalog. The component must be created, given its own Key encrypted with lKeysLC.PublicKey,
    /// and initialised before GetModule is called. With trace true an error becomes a warning and
    /// an empty string is returned; with trace false it is rethrown.
    /// </summary>
    public static string GetModuleLicense(string servername, int port, bool trace, string dataSource, string catalog)
    {
      Sage.ERP.ERPLic.ERPLic licAux = null;
      string module = "";

      try
      {
        licAux = new Sage.ERP.ERPLic.ERPLic();

        // CheckLicense and IsLicenseServerSubscriptionEnabled use the same order of steps: create,
        // encrypt the component's Key, Initialize.
        string key = Sage.License.Common.LogicClass.Crypt.Encrypt(licAux.Key, lKeysLC.PublicKey);

        licAux.Initialize(key);

        module = licAux.GetModule(servername, port, dataSource, catalog);
      }
      catch (Exception ex)
      {
        if (trace)
        {
          string sError = "Obtener módulo. " + ex.Message;
          StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Verificate, 0, sError, false);
        }
        else
        {
          throw ex;
        }
      }
      finally
      {
        if (licAux != null)
        {
          licAux.Dispose();
          licAux = null;
        }
      }

      return module;
    }

    #endregion

    #region ' Servers '

    /// <summary>
    /// Checks the licence file dLicense.PathLic against the licence server and the install's data
    /// source and catalog, and stores the result in dLicense.License. Only format versions V3 and
    /// V4 are accepted. On success it logs the file details and returns true. On failure it clears
    /// the licence, keeps the exception in LastErrorCheckLicense, logs a warning and returns false.
    /// </summary>
    public static bool CheckLicense(Setup.DataLicense dLicense, Setup.InstallData data)
    {
      Sage.ERP.ERPLic.ERPLic licAux = null;
      bool returnvalue = false;

      // Both outputs are cleared up front, so a failed call never leaves the licence or error from
      // an earlier call.
      dLicense.License = null;
      _lastErrorCheckLicense = null;

      try
      {
        string sAux = string.Format("Comprobar licencias. Servidor de licencias '{0}:{1}'.", dLicense.Server, dLicense.Port);
        StackErrorCollection.AddInformation(Setup.InstallProcessEnum.Verificate, sAux);

        licAux = new Sage.ERP.ERPLic.ERPLic();

        string key = Sage.License.Common.LogicClass.Crypt.Encrypt(licAux.Key, lKeysLC.PublicKey);

        licAux.Initialize(key);

        dLicense.License = licAux.CheckLicense(dLicense.Server, dLicense.Port, dLicense.PathLic, "", data.DataSource, data.Catalog, "", "");

        // A licence that was read but has another format is turned into an exception, so it takes
        // the same failure path as a read error.
        if ((dLicense.License.FormatVersion != Sage.License.Common.LogicClass.LicenseFormatVersion.V4)
          && (dLicense.License.FormatVersion != Sage.License.Common.LogicClass.LicenseFormatVersion.V3))
        {
          throw new Exception(string.Format("El archivo '{0}' no tiene un formato válido para {1}.", dLicense.PathLic, Consts.ProductName.Current));
        }

        sAux = string.Format("Comprobar licencias. El archivo '{0}' es válido para {1}. Formato '{2}'. Módulo '{3}'. Clave '{4}'.",
          dLicense.PathLic, Consts.ProductName.Current, dLicense.License.GetFormatVersion(), dLicense.License.HardwareID, dLicense.License.Password);
        StackErrorCollection.AddInformation(Setup.InstallProcessEnum.Verificate, sAux);

        returnvalue = true;
      }
      catch (Exception ex)
      {
        returnvalue = false;
        dLicense.License = null;
        _lastErrorCheckLicense = ex;

        string sError = "Comprobar licencias. " + ex.Message;

        // The type must match exactly, so a subclass of LicCommonException keeps the plain
        // message. OriginalMessage is used as a format string, with the licence file path as {0}.
        if (ex.GetType() == typeof(Sage.License.Common.LicCommonException))
        {
          sError = "Comprobar licencias. " + string.Format(((Sage.License.Common.LicCommonException)ex).OriginalMessage, dLicense.PathLic);
        }

        StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Verificate, 0, sError, false);
      }
      finally
      {
        if (licAux != null)
        {
          licAux.Dispose();
          licAux = null;
        }
      }

      return returnvalue;
    }

    /// <summary>
    /// Overload with pOsiris true, which selects the first of the two fallback values.
    /// </summary>
    public static string LicGetSagePwd(string pDataSource, string pPathServer)
    {
      return LicGetSagePwd(pDataSource, pPathServer, true);
    }

    /// <summary>
    /// Reads a stored password for a SQL instance from a .DAT file in the shared folder. The file
    /// takes the instance name with "\" turned into "$", so server SRV\SQL reads SRV$SQL.DAT. The
    /// contents are decrypted and split on '|'. The text is accepted only with at least 11 fields
    /// whose third field names the same instance; the first field is returned, otherwise a fixed
    /// fallback chosen by pOsiris.
    /// </summary>
    public static string LicGetSagePwd(string pDataSource, string pPathServer, bool pOsiris)
    {
      string sReturn = "";
      System.IO.StreamReader reader = null;

      try
      {
        string sPathAux = pPathServer.Trim();
        string sTemp = pDataSource;
        // sTemp keeps the backslash form, because the stored third field is compared in that form;
        // only the file name uses the $ form.
        sTemp = NormalizeInstanceName(sTemp.Trim(), false);

        string sPathLocalFile = System.IO.Path.Combine(sPathAux, string.Format("{0}.DAT", NormalizeInstanceName(sTemp, true)));

        if (System.IO.File.Exists(sPathLocalFile))
        {
          reader = new System.IO.StreamReader(sPathLocalFile, System.Text.Encoding.GetEncoding(Consts.LocalEncoding));
          string sCrypt = reader.ReadToEnd();
          reader.Close();

          string sClear = Sage.License.Common.LogicClass.Crypt.Decrypt(sCrypt, 42037);
          string[] sData = sClear.Split(Convert.ToChar(124));
          // GetUpperBound(0) >= 10 means at least 11 fields; the instance name is compared
          // ignoring case.
          if (sData.GetUpperBound(0) >= 10 && (string.Compare(sTemp, sData[2], true) == 0))
            sReturn = sData[0];
        }
      }
      catch
      {
        // Closes the reader only when reading or decrypting threw; on the normal path it was
        // already closed above.
        if (reader != null)
          reader.Close();
      }

      // An empty result also covers a missing file, a different instance and an empty stored
      // password, and all of these get the fallback.
      if (string.IsNullOrEmpty(sReturn))
      {
        if (pOsiris)
          sReturn = "DEFAULT_PASSWORD";
        else
          sReturn = "DEFAULT_PASSWORD_2009";
      }

      return sReturn;
    }

    /// <summary>
    /// Normalises and checks each entry of Setup.DataList. Server and catalog must be given, the
    /// catalog must pass ValidateCatalog, and TestConnection must return SQLOk or SQLOkWithWarning.
    /// The first failure stops the loop; bError true logs it as an error, and false shows a warning
    /// box. bOnlyFirst limits the check to the first entry. An empty list returns true.
    /// </summary>
    public static bool ValidateServers(bool bOnlyFirst, bool bError)
    {
      string sAux = "";
      int i = 0;
      bool returnValue = true;

      try
      {
        foreach (Setup.InstallData item in Setup.DataList)
        {
          // The normalised name is written back into the entry, so "." or "(local)" is replaced by
          // the machine name for every later step.
          item.DataSource = NormalizeInstanceName(item.DataSource, false);

          if (string.IsNullOrEmpty(item.DataSource))
          {
            throw new Exception("Debe informar el nombre del servidor SQL.");
          }

          if (string.IsNullOrEmpty(item.Catalog))
          {
            throw new Exception("Debe informar el nombre de la base de datos.");
          }

          ValidateCatalog(item.Catalog);

          int nReturn = TestConnection(item, bError);
          // Parsed only to put the login name into the messages below; with integrated security
          // UserID is empty.
          SqlConnectionStringBuilder scsbAux = new SqlConnectionStringBuilder(item.DataAccess.ConnectionString);
          // TestConnection's code picks the message; SQLOk and SQLOkWithWarning leave sAux empty
          // and the loop goes on.
          switch (nReturn)
          {
            case (Int32)Consts.SQLError.SQLServerClientProviderErr:
              sAux = "Debe instalar el cliente de SQL Server o el componente de acceso a datos antes\n\rde e" +
                              "fectuar la instalación de " + Setup.InstallName + ".";
              break;
            case ((int)Consts.SQLError.SQLInvalidServerDatabase):
              sAux = "El servidor [" + item.DataSource + "] o la base de datos [" + item.Catalog + "]\n\rno son válidos o no dispone de los suficientes permisos.";
              break;
            case ((int)Consts.SQLError.SQLInvalidLoginPassword):
              sAux = "El usuario [" + scsbAux.UserID + "] o el password indicado no son válidos\n\r" +
                              "o no dispone de los suficientes permisos.";
              break;
            case ((int)Consts.SQLError.SQLDatabaseAlreadyExists):
              sAux = "No se puede crear la nueva base de datos [" + item.Catalog + "] porque ya existe\n\r" +
                              "o no dispone de los suficientes permisos.";
              break;
            case ((int)Consts.SQLError.SQLConnection):
              sAux = "No se ha podido conectar con el servidor [" + item.DataSource + "],\n\rla " +
                              "base de datos [" + item.Catalog + "] y el usuario [" + scsbAux.UserID + "].";
              break;
            case ((int)Consts.SQLError.SQLWrongConfiguration):
              sAux = "No se puede crear la nueva base de datos [" + item.Catalog + "] porque la configuración\n\r" +
                              "del servidor [" + item.DataSource + "] es incorrecta.";
              break;
            case ((int)Consts.SQLError.SQLOk):
              break;
            case ((int)Consts.SQLError.SQLOkWithWarning):
              break;
            default:
              sAux = "Error inesperado al comprobar conexión con el servidor [" + item.DataSource + "].";
              break;
          }

          // sAux is set only on a failure, and a failure ends the loop, so a message from one
          // entry never carries over to the next.
          if (sAux.Length > 0)
          {
            returnValue = false;
            throw new Exception(sAux);
          }

          // i counts the entries checked and is passed to the error log as the error number.
          if (bOnlyFirst)
            break;

          i++;
        }
      }
      catch (Exception ex)
      {
        if (bError)
          StackErrorCollection.AddError(Setup.InstallProcessEnum.Verificate, i, ex.Message, !Setup.SilentMode);
        else
        {
          Microsoft.SqlServer.MessageBox.ExceptionMessageBox eMessageBox;

          eMessageBox = new Microsoft.SqlServer.MessageBox.ExceptionMessageBox();
          eMessageBox.Caption = Setup.Caption;
          eMessageBox.Buttons = Microsoft.SqlServer.MessageBox.ExceptionMessageBoxButtons.OK;
          eMessageBox.Symbol = Microsoft.SqlServer.MessageBox.ExceptionMessageBoxSymbol.Warning;
          eMessageBox.Message = new Exception("Datos de conexión incorrectos. ", new Exception(ex.Message));
          eMessageBox.Show(null);
        }

        returnValue = false;
      }

      return returnValue;
    }

    /// <summary>
    /// Throws an exception with a user message when the name is a system database or the demo
    /// database, or when it ends with Consts.SQLSufixDatabase; otherwise it returns true.
    /// GetCatalogs calls it to drop names that can't be chosen.
    /// </summary>
    public static bool ValidateCatalog(string catalog)
    {
      string sMessage;

      if (Consts.SQLSystemDatabases.IsSystemDatabase(catalog))
      {
        sMessage = "El nombre de la base de datos no puede ser alguna de las siguientes\n\r" +
                       "bases de datos de sistema: " + Consts.SQLSystemDatabases.List() + ".";
        throw new Exception(sMessage);
      }

      if (string.Compare(catalog, Consts.SQLUserDatabases.Demo, true) == 0)
      {
        sMessage = "El nombre de la base de datos no puede ser el de la base de datos " +
          "demostración " + Consts.SQLUserDatabases.Demo + ".";
        throw new Exception(sMessage);
      }

      // Takes the last four characters and compares them with the suffix ignoring case; a name of
      // four characters or fewer is compared whole.
      string sEnd = catalog.Length > 4 ? catalog.Substring(catalog.Length - 4, 4) : catalog;
      if (string.Compare(sEnd, Consts.SQLSufixDatabase, true) == 0)
      {
        sMessage = "El nombre de la base de datos no puede acabar con las letras '" + Consts.SQLSufixDatabase + "'.";
        throw new Exception(sMessage);
      }

      return true;
    }

    /// <summary>
    /// Overload that also turns backslashes into '$', giving a form that can be used in file names.
    /// </summary>
    public static string NormalizeInstanceName(string pName)
    {
      return NormalizeInstanceName(pName, true);
    }

    /// <summary>
    /// Replaces a name of exactly "." or "(local)" (case-sensitive) with the machine name, then, if
    /// pReplace is true, turns every backslash into '$': SRV\SQL becomes SRV$SQL, while
    /// .\SQLEXPRESS only gets its backslash replaced. A null name returns null when pReplace is
    /// false and throws when it is true.
    /// </summary>
    public static string NormalizeInstanceName(string pName, bool pReplace)
    {
      if (string.Compare(pName, ".") == 0 ||
          string.Compare(pName, "(local)") == 0)
        pName = GetNameComputer();

      if (pReplace)
        pName = pName.Replace('\\', '$');

      return pName;
    }

    public static string GetNameComputer()
    {
      return Environment.MachineName;
    }

    /// <summary>
    /// Lists the workstation and server names announced on the local domain, using NetServerEnum at
    /// info level 100. Returns an empty list when the call returns a non-zero code, and null when
    /// reading the buffer throws. The buffer is freed in finally.
    /// </summary>
    public static List<string> GetNetworkComputers()
    {
      List<string> networkComputers = new List<string>(0);
      int SV_TYPE_WORKSTATION = 1;
      int SV_TYPE_SERVER = 2;
      IntPtr buffer = IntPtr.Zero;
      IntPtr tmpBuffer = IntPtr.Zero;
      int entriesRead = 0;
      int totalEntries = 0;
      int resHandle = 0;
      int sizeofINFO = Marshal.SizeOf(typeof(_SERVER_INFO_100));

      try
      {
        // A null server and domain mean the local computer and its primary domain, and -1 as the
        // preferred length lets the API allocate as much as it needs.
        int ret = NetServerEnum(null, 100, ref buffer, -1, out entriesRead, out totalEntries,
          SV_TYPE_WORKSTATION | SV_TYPE_SERVER, null, out resHandle);
        if (ret == 0)
        {
          for (int i = 0; i < totalEntries; i++)
          {
            // Each entry starts sizeofINFO bytes after the previous one: on 64-bit the struct is
            // 16 bytes (an int padded to 8, then a pointer), so entry 2 is at buffer + 32.
            tmpBuffer = new IntPtr(buffer.ToInt64() + (long)i * sizeofINFO);
            _SERVER_INFO_100 svrInfo = (_SERVER_INFO_100)Marshal.PtrToStructure(tmpBuffer, typeof(_SERVER_INFO_100));
            networkComputers.Add(svrInfo.sv100_name);
          }
        }
      }
      catch
      {
        networkComputers = null;
      }
      finally
      {
        // Also called when buffer is still IntPtr.Zero, for example after a failed enumeration.
        NetApiBufferFree(buffer);
      }

      return networkComputers;
    }

    /// <summary>
    /// Starts a program, waits for it to exit with no time limit, and returns true only for exit
    /// code 0. Any failure to start returns false.
    /// </summary>
    public static bool ExecuteProcess(string sFileName, string sArguments, bool bUseShellExecute, bool bCreateNoWindow, bool bRedirectStandardOutput)
    {
      bool returnValue = false;

      try
      {
        Process process = new Process();
        process.StartInfo.FileName = sFileName;
        process.StartInfo.Arguments = sArguments;
        process.StartInfo.UseShellExecute = bUseShellExecute;
        process.StartInfo.CreateNoWindow = bCreateNoWindow;
        process.StartInfo.RedirectStandardOutput = bRedirectStandardOutput;
        // For a bare program name such as "net", GetDirectoryName returns an empty string, and the
        // process then starts in the current directory.
        process.StartInfo.WorkingDirectory = Path.GetDirectoryName(sFileName);
        process.EnableRaisingEvents = false;
        process.Start();
        process.WaitForExit();
        returnValue = (process.ExitCode == 0);
        process.Close();
        process.Dispose();
      }
      catch
      {
        returnValue = false;
      }

      return returnValue;
    }

    /// <summary>
    /// Adds the names from listExt that aren't in the cache yet, sorts the cache only if something
    /// was added, and then returns GetServers(false), which enumerates the network only when
    /// nothing has been found yet.
    /// </summary>
    public static List<string> GetServers(List<string> listExt)
    {
      if (listExt != null)
      {
        bool isAdd = false;
        for (int ni = 0; ni < listExt.Count; ni++)
        {
          // An exact, case-sensitive match, so "srv" and "SRV" are kept as two entries.
          string found = listServers.Find(name => name == listExt[ni]);
          if (found == null)
          {
            listServers.Add(listExt[ni]);
            isAdd = true;
          }
        }
        if (isAdd)
          listServers.Sort();
      }
      return GetServers(false);
    }

    /// <summary>
    /// Returns the cached, sorted list of SQL Server instances, filling it from
    /// SqlDataSourceEnumerator as "server" or "server\instance". reload true clears the cache,
    /// including names added through the listExt overload, and enumerates again. The caller
    /// receives the cache list itself, so changing it changes what later calls return.
    /// </summary>
    public static List<string> GetServers(bool reload = false)
    {
      string sAux = "";

      if (servers == null)
        servers = SqlDataSourceEnumerator.Instance;

      if (tableServers == null)
      {
        tableServers = new DataTable();
      }
      else if (reload)
      {
        tableServers = new DataTable();
        if (listServers != null)
          listServers.Clear();
      }

      // An enumeration that found nothing leaves the table empty, so the next call enumerates
      // again.
      if (tableServers.Rows.Count == 0)
      {
        tableServers = servers.GetDataSources();

        foreach (DataRow row in tableServers.Rows)
        {
          // A default instance has an empty InstanceName and is listed by its server name only.
          if (string.IsNullOrEmpty(row["InstanceName"].ToString()))
            sAux = row["ServerName"].ToString();
          else
            sAux = row["ServerName"] + "\\" + row["InstanceName"];

          string tx = listServers.Find(bk => bk == sAux);
          if (tx == null) listServers.Add(sAux);
        }

        listServers.Sort();
      }

      return listServers;
    }

    /// <summary>
    /// Connects to master on serverName, with Windows or SQL authentication, and returns the sorted
    /// names of the databases that pass ValidateCatalog; system, demo and suffix-matching names are
    /// skipped without notice. Connection and query errors reach the caller after the reader and
    /// the connection are disposed.
    /// </summary>
    public static List<string> GetCatalogs(string serverName, string userName, string password, bool integrated)
    {
      Sage.ClassConversion.Data.DataAccess dataAccess = null;
      SqlDataReader lector = null;
      List<string> arrayCatalogs = new List<string>();

      try
      {
        SqlConnectionStringBuilder connectionBuilder = new SqlConnectionStringBuilder();
        connectionBuilder.DataSource = serverName ?? "";
        connectionBuilder.InitialCatalog = Consts.SQLSystemDatabases.Master;
        connectionBuilder.IntegratedSecurity = integrated;
        if (!integrated)
        {
          connectionBuilder.UserID = userName ?? "";
          connectionBuilder.Password = password ?? "";
        }
        connectionBuilder.ApplicationName = Application.ProductName ?? "";
        connectionBuilder.ConnectTimeout = Consts.SQLProperties.ConnectionTimeout;
        string connectionString = connectionBuilder.ConnectionString;

        dataAccess = new Sage.ClassConversion.Data.DataAccess(connectionString);

        // sysdatabases in master has one row per database on the server.
        lector = dataAccess.ExecuteReader("SELECT name FROM sysdatabases");

        while (lector.Read())
        {
          try
          {
            ValidateCatalog(lector[0].ToString());
            arrayCatalogs.Add(lector[0].ToString());
          }
          catch
          {
          }
        }

        arrayCatalogs.Sort();
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        if (lector != null)
        {
          lector.Close();
          lector.Dispose();
          lector = null;
        }

        if (dataAccess != null)
        {
          dataAccess.Dispose();
          dataAccess = null;
        }
      }

      return arrayCatalogs;
    }

    /// <summary>
    /// Overload that discards the connection-error flag.
    /// </summary>
    public static bool CheckNewDataBase(Setup.InstallData iData)
    {
      bool result = false;
      return CheckNewDataBase(iData, ref result);
    }

    /// <summary>
    /// Overload that asks for no catalog details.
    /// </summary>
    public static bool CheckNewDataBase(Setup.InstallData iData, ref bool bError)
    {
      System.Data.DataSet dataSet = null;
      return CheckNewDataBase(iData, ref bError, false, ref dataSet);
    }

    /// <summary>
    /// Returns true when iData.Catalog does not exist yet on iData.DataSource, connecting to master
    /// as Consts.SQLLogins.logic with iData.pwdsage. bError is set only when OpenDatabase returns a
    /// non-zero code; a later exception returns false with bError still false. With returnDataSet,
    /// the sysDatabases row for the catalog comes back in dataSet.
    /// </summary>
    public static bool CheckNewDataBase(Setup.InstallData iData, ref bool bError, bool returnDataSet, ref System.Data.DataSet dataSet)
    {
      bool result = false;
      bError = false;
      dataSet = null;

      try
      {
        string _usuario = "";
        string _password = "";
        bool _integrated = false;

        _usuario = Consts.SQLLogins.logic;
        _password = iData.pwdsage;
        _integrated = iData.Integrated;

        // OpenDatabase works on iData.DataAccess itself, so after this call the shared connection
        // object points at master rather than at the catalog.
        if (OpenDatabase(ref iData.DataAccess, iData.DataSource, Consts.SQLSystemDatabases.Master, _usuario, _password,
          false, _integrated) == 0)
        {
          result = !ExistDatabase(iData.DataAccess, iData.Catalog);
          if (returnDataSet)
            dataSet = GetCatalogInfo(iData.DataAccess, iData.Catalog);
        }
        else
          bError = true;
      }
      catch
      {
      }

      return result;
    }

    /// <summary>
    /// Reads InstallRoot under HKLM\SOFTWARE\Microsoft\.NETFramework, the folder that holds the
    /// versioned framework directories; callers append the version folder themselves.
    /// </summary>
    public static string GetNetFrameworkInstallRoot()
    {
      RegistryKey microsoftDotNetFrameworkKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\.NETFramework");
      if (microsoftDotNetFrameworkKey != null)
      {
        // Convert.ToString of a missing value gives an empty string, so a missing key and a
        // missing value both return "".
        return Convert.ToString(microsoftDotNetFrameworkKey.GetValue(@"InstallRoot"));
      }
      return "";
    }

    /// <summary>
    /// Points iData.DataAccess at the server and database the install will use, logs success, then
    /// runs CheckSQLProperties and reports any findings as a warning, and also in an information
    /// box unless the run is silent or the problem is fatal. Returns a Consts.SQLError code. Errors
    /// are logged as an error or a warning, chosen by bError, and the code reached so far is
    /// returned.
    /// </summary>
    public static int TestConnection(Setup.InstallData iData, bool bError)
    {
      string db = "";
      string sAux;
      int rValue = 0;

      try
      {
        bool _integrated;

        string _usuario = Consts.SQLLogins.logic;
        string _password = iData.pwdsage;

        _integrated = iData.Integrated;

        // For a new database the catalog doesn't exist yet, so the test connects to master. Client
        // installs, and custom installs with applications but no database, use the catalog itself.
        if (iData.NewDataBase)
        {
          if (Setup.InstallType == Setup.InstallTypeEnum.Client ||
              (Setup.InstallType == Setup.InstallTypeEnum.Custom &&
               (!Setup.DataCustom.Database && Setup.DataCustom.Applications)))
          {
            db = iData.Catalog;
          }
          else
          {
            db = Consts.SQLSystemDatabases.Master;
          }
        }
        else
        {
          db = iData.Catalog;
        }

        rValue = OpenDatabase(ref iData.DataAccess, iData.DataSource, db, _usuario, _password,
          false, _integrated);

        // OpenDatabase only builds the connection string and returns a code; a non-zero code is
        // turned into an exception so the catch below logs it with that code.
        if (rValue != 0)
        {
          sAux = "Error al establecer conexión con el servidor de SQL " + iData.DataSource;
          throw new Exception(sAux);
        }
        else
        {
          rValue = (int)Consts.SQLError.SQLOk;
        }

        if (rValue >= 0)
        {
          sAux = "Se ha comprobado la conexión con el servidor de SQL " + iData.DataSource;
          StackErrorCollection.AddInformation(Setup.InstallProcessEnum.Verificate, sAux);

          Boolean Abort = false;
          sAux = "";
          // Abort comes back true only when the server collation is not Latin1_General_CI_AI.
          if (!CheckSQLProperties(iData.DataAccess, ref sAux, false, ref Abort, iData.pwdsa, _integrated))
          {
            StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Verificate, 0, sAux, !Setup.SilentMode);
            if (!Setup.SilentMode && !Abort)
            {
              MessageBox.Show(sAux, Setup.Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            // In update mode a wrong collation is reported, but the returned code doesn't change.
            if (Abort && (Setup.InstallMode == Setup.InstallModeEnum.New))
              rValue = (int)Consts.SQLError.SQLWrongConfiguration;
          }
        }
      }
      catch (Exception ex)
      {
        if (bError)
          StackErrorCollection.AddError(Setup.InstallProcessEnum.Verificate, rValue, ex.Message, false);
        else
          StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Verificate, rValue, ex.Message, false);
      }

      return rValue;
    }

    /// <summary>
    /// Prepares pCon for pDataSource and pCatalog: it creates a DataAccess when pCon is null and
    /// replaces its connection string, but opens no connection. Returns 0 on success,
    /// SQLServerClientProviderErr when no DataAccess can be created, or a code mapped from the
    /// HRESULT of an error while setting the string. pThrow only controls logging of the attempt
    /// and of the error.
    /// </summary>
    public static int OpenDatabase(ref Sage.ClassConversion.Data.DataAccess pCon, string pDataSource, string pCatalog, string pUserId, string pPwd, bool pThrow, bool integrated)
    {
      string sAux = "";
      int rValue = 0;

      try
      {
        if (pThrow)
        {
          sAux = "Abriendo la conexión con base de datos " + pCatalog;
          StackErrorCollection.AddInformation(Setup.InstallProcessEnum.Verificate, sAux);
        }

        if (pCon == null)
          pCon = new Sage.ClassConversion.Data.DataAccess("");
      }
      catch
      {
        rValue = (int)Consts.SQLError.SQLServerClientProviderErr;
      }

      try
      {
        if (rValue == 0)
        {
          SqlConnectionStringBuilder sConn = new SqlConnectionStringBuilder();
          sConn.DataSource = pDataSource ?? "";
          sConn.InitialCatalog = pCatalog ?? "";

          if (!integrated)
          {
            sConn.UserID = pUserId ?? "";
            sConn.Password = pPwd ?? "";
          }
          else
            sConn.IntegratedSecurity = true;

          // ApplicationName is the program name that SQL Server shows for this connection's
          // sessions.
          sConn.ApplicationName = System.Windows.Forms.Application.ProductName ?? "";
          sConn.ConnectTimeout = Consts.SQLProperties.ConnectionTimeout;

          pCon.ConnectionString = sConn.ConnectionString;
        }
      }
      catch (Exception ex)
      {
        // The base exception's HRESULT picks the code: -2147467259 gives SQLInvalidServerDatabase,
        // -2147217843 gives SQLInvalidLoginPassword, and any other value gives SQLConnection.
        int errorNumber = ((ExternalException)ex.GetBaseException()).ErrorCode;

        if (errorNumber == -2147467259)
        {
          rValue = (int)Consts.SQLError.SQLInvalidServerDatabase;
        }
        else if (errorNumber == -2147217843)
        {
          rValue = (int)Consts.SQLError.SQLInvalidLoginPassword;
        }
        else
        {
          rValue = (int)Consts.SQLError.SQLConnection;
        }

        if (pThrow)
          StackErrorCollection.AddError(Setup.InstallProcessEnum.Verificate, rValue, ex.Message, !Setup.SilentMode);
      }

      return rValue;
    }

    /// <summary>
    /// Tests for a catalog by reading one row of its sysObjects through pCon, returning HasRows on
    /// success. On failure, the three listed HRESULTs count as a missing database and any other
    /// error counts as an existing one, so CheckNewDataBase then reports that the catalog is not
    /// new.
    /// </summary>
    public static bool ExistDatabase(Sage.ClassConversion.Data.DataAccess pCon, string pCatalog)
    {
      SqlDataReader oReader = null;
      try
      {
        // Any ']' inside the name is doubled, so a name like a]b stays one bracketed identifier.
        oReader = pCon.ExecuteReader("Select top 1 * from [" + (pCatalog ?? "").Replace("]", "]]") + "].dbo.sysObjects");
        return oReader.HasRows;
      }
      catch (Exception ex)
      {
        if (((ExternalException)ex.GetBaseException()).ErrorCode == -2147217865 ||
            ((ExternalException)ex.GetBaseException()).ErrorCode == -2147217900 ||
            ((ExternalException)ex.GetBaseException()).ErrorCode == -2146232060)
        {
          return false;
        }
        return true;
      }
      finally
      {
        try
        {
          if (oReader != null)
          {
            if (!oReader.IsClosed)
              oReader.Close();

            oReader.Dispose();
            oReader = null;
          }
        }
        catch { }
      }
    }

    /// <summary>
    /// Returns a DataSet with the sysDatabases row for pCatalog, with no rows for an unknown name,
    /// or null on error; single quotes are doubled for the string literal.
    /// </summary>
    public static DataSet GetCatalogInfo(Sage.ClassConversion.Data.DataAccess pCon, string pCatalog)
    {
      DataSet oDataSet = null;
      try
      {
        oDataSet = pCon.Execute("Select top 1 * from sysDatabases WHERE name = '" + (pCatalog ?? "").Replace("'", "''") + "'");
      }
      catch
      {
        oDataSet = null;
      }

      return oDataSet;
    }

    /// <summary>
    /// Checks the server behind pCon and collects one line per failed check in cMessage: product
    /// version, collation Latin1_General_CI_AI, mixed-mode security, ad hoc distributed queries,
    /// OLE automation and named pipes. Returns true when all pass; cMessage is written only when a
    /// check fails. Only the collation check sets Abort. With OnlyNewDatabase in update mode,
    /// nothing is checked and true is returned.
    /// </summary>
    public static bool CheckSQLProperties(Sage.ClassConversion.Data.DataAccess pCon, ref string cMessage,
      bool OnlyNewDatabase, ref bool Abort, string pwdsa, bool integrated)
    {
      SqlDataReader oReader = null;
      string sVersion = "0";
      string sIdioma = "";
      bool bProp = true;
      int nMinVersion = 800760;
      string sMinIdioma = "Latin1_General_CI_AI";
      int nModeMixedSecurity = 0;

      bProp = true;

      Abort = false;
      if (OnlyNewDatabase)
        if (Setup.InstallMode == Setup.InstallModeEnum.Update)
          return bProp;

      try
      {
        // Comprueba Propiedades Básicas
        string sSQL = "SELECT SERVERPROPERTY('productversion') as 'Versión', SERVERPROPERTY ('productlevel') as 'Service Pack', " +
            "SERVERPROPERTY ('edition') as 'Edición', SERVERPROPERTY ('collation') as 'Idioma', SERVERPROPERTY ('IsIntegratedSecurityOnly') as 'Seguridad'";
        oReader = pCon.ExecuteReader(sSQL);
        StringBuilder sb = new StringBuilder();

        if (oReader.HasRows)
        {
          oReader.Read();
          sVersion = oReader.GetString(0);
          oReader.GetString(1);
          oReader.GetString(2);
          sIdioma = oReader.GetString(3);
          // SERVERPROPERTY('IsIntegratedSecurityOnly') is 1 for Windows-only authentication and 0
          // for mixed mode, so any non-zero value fails the check.
          nModeMixedSecurity = Convert.ToInt32(oReader.GetValue(4));

          if (Convert.ToDouble(sVersion) < nMinVersion)
          {
            sb.AppendLine("La versión del servidor SQL Server: " + sVersion + ", es inferior a 'SQL 2000 Service Pack 3'.");
            bProp = false;
          }

          if (String.Compare(sMinIdioma, sIdioma, StringComparison.OrdinalIgnoreCase) != 0)
          {
            sb.AppendLine("El idioma del servidor SQL Server debe ser 'Latin1_General_CI_AI'.");
            bProp = false;
            Abort = true;
          }

          if (Convert.ToInt64(nModeMixedSecurity) != 0)
          {
            sb.AppendLine("La seguridad del servidor SQL Server debe estar en modo 'Mixta'.");
            bProp = false;
          }
        }

        // The reader is closed before the next commands, because a SqlConnection can't run another
        // command while a reader is open on it.
        if (!oReader.IsClosed)
          oReader.Close();
        oReader.Dispose();
        oReader = null;

        // CheckAdHoc and CheckOleAut turn their option on before reading it back, so running these
        // checks changes the server configuration.
        if (!CheckAdHoc(pCon))
        {
          sb.AppendLine("La compatibilidad con OPENROWSET y OPENDATASOURCE debe estar activada.");
          bProp = false;
        }

        if (!CheckOleAut(pCon))
        {
          sb.AppendLine("La automatización OLE debe estar activada.");
          bProp = false;
        }

        if (!CheckNamedPipes(pCon, pwdsa, integrated))
        {
          sb.AppendLine("Se recomienda la utilización de canalizaciones por nombre para las conexiones locales y remotas.");
          bProp = false;
        }

        if (!bProp)
        {
          sb.AppendLine("Revise la configuración del servidor SQL Server.");
          cMessage = sb.ToString();
        }
      }
      catch (Exception ex)
      {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(ex.Message);
        sb.AppendLine("Revise la configuración del servidor SQL Server.");
        cMessage = sb.ToString();
        bProp = false;
      }
      finally
      {
        if (oReader != null)
        {
          if (!oReader.IsClosed)
            oReader.Close();
          oReader.Dispose();
          oReader = null;
        }
      }

      return bProp;
    }

    /// <summary>
    /// Turns on 'show advanced options' and 'Ad Hoc Distributed Queries' through sp_configure with
    /// reconfigure, then reads the option back. Returns false only when the row is found and its
    /// config_value (the fourth column) is not 1. Any error, such as missing permission, returns
    /// true.
    /// </summary>
    private static bool CheckAdHoc(Sage.ClassConversion.Data.DataAccess pCon)
    {
      SqlDataReader oReader = null;
      bool bProp = true;

      try
      {
        // The advanced option can only be changed after 'show advanced options' is on, and each
        // change takes effect through reconfigure.
        pCon.ExecuteNonQuery("sp_configure 'show advanced options', 1");
        pCon.ExecuteNonQuery("reconfigure with override");
        pCon.ExecuteNonQuery("sp_configure 'Ad Hoc Distributed Queries', 1");
        pCon.ExecuteNonQuery("reconfigure with override");
        oReader = pCon.ExecuteReader("sp_configure 'Ad Hoc Distributed Queries'");
        if (oReader.HasRows)
        {
          oReader.Read();
          if ((String.Compare(oReader.GetString(0), "Ad Hoc Distributed Queries", StringComparison.OrdinalIgnoreCase) == 0))
          {
            // Convert.ToInt16 reads config_value, which reflects the value just set even before
            // the running value changes.
            if (Convert.ToInt16(oReader.GetValue(3)) != 1)
              bProp = false;
          }
        }
      }
      catch
      { }
      finally
      {
        if (oReader != null)
        {
          if (!oReader.IsClosed)
            oReader.Close();
          oReader.Dispose();
          oReader = null;
        }
      }

      return bProp;
    }

    /// <summary>
    /// Same steps as CheckAdHoc, for the 'Ole Automation Procedures' option; errors again return
    /// true.
    /// </summary>
    private static bool CheckOleAut(Sage.ClassConversion.Data.DataAccess pCon)
    {
      SqlDataReader oReader = null;
      bool bProp = true;

      try
      {
        pCon.ExecuteNonQuery("sp_configure 'show advanced options', 1");
        pCon.ExecuteNonQuery("reconfigure with override");
        pCon.ExecuteNonQuery("sp_configure 'Ole Automation Procedures', 1");
        pCon.ExecuteNonQuery("reconfigure with override");
        oReader = pCon.ExecuteReader("sp_configure 'Ole Automation Procedures'");
        if (oReader.HasRows)
        {
          oReader.Read();
          if ((String.Compare(oReader.GetString(0), "Ole Automation Procedures", true) == 0))
          {
            if (Convert.ToInt16(oReader.GetValue(3)) != 1)
              bProp = false;
          }
        }
      }
      catch
      { }
      finally
      {
        if (oReader != null)
        {
          if (!oReader.IsClosed)
            oReader.Close();
          oReader.Dispose();
          oReader = null;
        }
      }

      return bProp;
    }

    /// <summary>
    /// Reads net_library for the current session from sysprocesses and returns false when it is not
    /// Named Pipes. When pCon is not on master, a separate DataAccess for master is prepared as
    /// Consts.SQLLogins.sa with pwdsa. Errors return true.
    /// </summary>
    private static bool CheckNamedPipes(Sage.ClassConversion.Data.DataAccess pCon, string pwdsa, bool integrated)
    {
      bool bProp = true;
      Sage.ClassConversion.Data.DataAccess pSQL = null;
      SqlDataReader oReader = null;

      try
      {
        // Database is compared with master ignoring case; on master the caller's own connection is
        // queried.
        if ((string.Compare(pCon.Database, Consts.SQLSystemDatabases.Master, true) != 0))
          OpenDatabase(ref pSQL, pCon.DataSource, Consts.SQLSystemDatabases.Master, Consts.SQLLogins.sa, pwdsa, false, integrated);
        else
          pSQL = pCon;

        oReader = pSQL.ExecuteReader("SELECT hostname, loginame, net_library FROM SYSPROCESSES WHERE spid = (select @@spid)");
        if (oReader.HasRows)
        {
          oReader.Read();
          if (string.Compare(oReader.GetString(2).Trim(), "Named Pipes", true) != 0)
            bProp = false;
        }
      }
      catch
      { }
      finally
      {
        if (oReader != null)
        {
          if (!oReader.IsClosed)
            oReader.Close();
          oReader.Dispose();
          oReader = null;
        }
      }

      return bProp;

    }

    /// <summary>
    /// For an existing database, lists the other sessions on data.Catalog, excluding rows whose
    /// hostprocess is this process's id. Each session with a host name adds "host | program | login
    /// time" to sMessage, and server.catalog is appended to sServer. Returns true when the query
    /// returned rows and sMessage is non-empty afterwards, so text carried in from an earlier
    /// database also counts.
    /// </summary>
    public static bool CheckActiveUsers(Setup.InstallData data, ref string sMessage, ref string sServer)
    {
      SqlDataReader oReader = null;
      bool bProp = false;

      try
      {
        if (!data.NewDataBase)
        {
          StackErrorCollection.AddInformation("Comprobando si hay conexiones activas en " + data.DataSource + "." + data.Catalog);

          // Always uses SQL authentication here, unlike the Validate methods, which honour
          // Integrated and Setup.ASP.
          if (OpenDatabase(ref data.DataAccess, data.DataSource, data.Catalog, Consts.SQLLogins.logic, data.pwdsage, false, false) == 0)
          {
            string sSQL = "SELECT hostname, program_name, login_time from master..sysprocesses WHERE dbid = db_id('" + (data.Catalog ?? "").Replace("'", "''") + "') AND hostprocess <> " + Process.GetCurrentProcess().Id.ToString();
            oReader = data.DataAccess.ExecuteReader(sSQL);

            if (oReader.HasRows)
            {
              while (oReader.Read())
              {
                if (!string.IsNullOrEmpty(oReader[0].ToString().Trim()))
                {
                  if (!string.IsNullOrEmpty(sMessage))
                    sMessage += "\n";
                  sMessage += oReader[0].ToString().Trim() + " | " + oReader[1].ToString().Trim() + " | " + oReader[2].ToString().Trim();
                }
              }

              // sServer gets ",\n" between entries, so several databases are listed one per line.
              if (!string.IsNullOrEmpty(sMessage))
              {
                bProp = true;

                if (!string.IsNullOrEmpty(sServer))
                  sServer += ",\n";
                sServer += data.DataSource + "." + data.Catalog;
              }
            }
          }
        }
      }
      catch
      {
        bProp = false;
      }
      finally
      {
        if (oReader != null)
        {
          oReader.Close();
          oReader.Dispose();
        }
      }

      return bProp;
    }

    /// <summary>
    /// True when any item in Setup.DataList has active connections. The messages accumulate
    /// across all items in the shared ref strings.
    /// </summary>
    public static bool CheckActiveUsers(ref string sMessage, ref string sServer)
    {
      // Both texts are cleared here, so the per-database overload starts from empty text for the
      // first entry and appends for the rest.
      sMessage = "";
      sServer = "";

      bool bProp = false;
      foreach (Setup.InstallData item in Setup.DataList)
        bProp |= CheckActiveUsers(item, ref sMessage, ref sServer);

      return bProp;
    }

    /// <summary>
    /// For server installs, and custom installs that include the database, checks every database
    /// for other sessions. It reports them in a box owned by owner, or as a log warning when owner
    /// is null. Returns true when sessions were found; errors are swallowed and the value reached
    /// so far is returned.
    /// </summary>
    public static bool CheckActiveUsers(IWin32Window owner)
    {
      string sServer = "";
      string sMessage = "";
      bool bSalir = false;

      try
      {
        if ((Setup.InstallType == Setup.InstallTypeEnum.Server) ||
            (Setup.InstallType == Setup.InstallTypeEnum.Custom && Setup.DataCustom.Database))
        {
          if (CheckActiveUsers(ref sMessage, ref sServer))
          {
            if (owner != null)
            {
              Microsoft.SqlServer.MessageBox.ExceptionMessageBox eMessageBox;

              eMessageBox = new Microsoft.SqlServer.MessageBox.ExceptionMessageBox();
              eMessageBox.Caption = Setup.Caption;
              eMessageBox.Buttons = Microsoft.SqlServer.MessageBox.ExceptionMessageBoxButtons.OK;
              eMessageBox.Symbol = Microsoft.SqlServer.MessageBox.ExceptionMessageBoxSymbol.Warning;
              eMessageBox.Message = new Exception("Existen las siguientes conexiones activas en  " + sServer, new Exception(sMessage));
              eMessageBox.Show(owner);
            }
            else
            {
              string strMessage = "Existen las siguientes conexiones activas en  " + sServer + "\n" + sMessage;
              StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Install, 0, strMessage, false);
            }

            bSalir = true;
          }
        }
      }
      catch
      {
      }

      return bSalir;
    }

    #endregion

    #region ' Progress messages '

    /// <summary>
    /// Looks up a progress message in Setup.DataCfg: it goes through every Messages group that
    /// matches application and returns the trimmed Text of the first Message whose numeric Id
    /// equals index. Returns an empty string when there is no configuration, no match, or an Id
    /// that isn't numeric.
    /// </summary>
    public static string GetApliProgressText(string application, int index)
    {
      ConfigurationCfg configurationAux = Setup.DataCfg;
      if (configurationAux == null)
        return "";
      if (configurationAux.Setup == null)
        return "";

      try
      {
        foreach (ConfigurationCfgMessages item in Setup.DataCfg.Setup.Messages)
        {
          // Contains is case-sensitive: "ABC" matches a group with Apli "ABC,XYZ", but "abc" only
          // matches a group whose whole Apli equals it ignoring case.
          if (item.Apli.Contains(application) || (string.Compare(item.Apli, application, true) == 0))
          {
            foreach (ConfigurationCfgMessage itemMessage in item.Message)
            {
              if (Convert.ToInt32(itemMessage.Id) == index)
              {
                return itemMessage.Text.Trim();
              }
            }
          }
        }
        return "";
      }
      catch
      {
        return "";
      }
    }

    #endregion

    #region ' Gestión base de datos '

    /// <summary>
    /// Locks every user except user 1 by adding 10 to sysLocked where it is below 10. EnableUsers
    /// subtracts the 10 again, so a lock state of 0 or 1 survives the round trip: 1 becomes 11 and
    /// then 1. Errors are rethrown with a prefix, so the method either returns true or throws.
    /// </summary>
    public static bool DisableUsers(Sage.ClassConversion.Data.DataAccess dataAccess)
    {
      bool returnValue = false;

      try
      {
        // The < 10 guard keeps a second call from adding another 10.
        string sSQL = "UPDATE lsysUsuarios SET sysLocked = sysLocked + 10 WHERE sysUsuario <> 1 AND sysLocked < 10";
        dataAccess.ExecuteNonQuery(sSQL);
        returnValue = true;
      }
      catch (Exception ex1)
      {
        returnValue = false;
        throw new Exception("Desactivar usuarios activos en base de datos. " + ex1.Message);
      }

      return returnValue;
    }

    /// <summary>
    /// Reverses DisableUsers for values of 10 or more; values below 10 are left unchanged.
    /// </summary>
    public static bool EnableUsers(Sage.ClassConversion.Data.DataAccess dataAccess)
    {
      bool returnValue = false;

      try
      {
        string sSQL = "UPDATE lsysUsuarios SET sysLocked = sysLocked - 10 WHERE sysUsuario <> 1 AND sysLocked >= 10";
        dataAccess.ExecuteNonQuery(sSQL);
        returnValue = true;
      }
      catch (Exception ex1)
      {
        returnValue = false;
        throw new Exception("Activar usuarios activos en base de datos. " + ex1.Message);
      }

      return returnValue;
    }

    public static void DoConversionSP(Sage.ClassConversion.Data.DataAccess dataAccess)
    {
      SqlDataReader dataReader = null;
      try
      {
        // CREA EL PROCEDIMIENTO DE CONVERSIÓN DE LA BASE DE DATOS
        StringBuilder sbSQL = new StringBuilder();

        // Run as its own batch first, because CREATE PROCEDURE must be the only statement in its
        // batch.
        sbSQL.AppendLine("IF EXISTS (select name from sysobjects where xtype = 'P' and name = '" + ConversionProcedureName + "')");
        sbSQL.AppendLine("  DROP PROCEDURE " + ConversionProcedureName);
        dataAccess.ExecuteNonQuery(sbSQL.ToString());

        sbSQL = new StringBuilder();
        sbSQL.AppendLine("CREATE PROCEDURE [dbo].[" + ConversionProcedureName + "]");
        sbSQL.AppendLine("(");
        sbSQL.AppendLine("  @ID VARCHAR(40) = ''");
        sbSQL.AppendLine(")");
        // WITH ENCRYPTION keeps the procedure text out of the catalog views.
        sbSQL.AppendLine("WITH ENCRYPTION");
        sbSQL.AppendLine("AS");
        // @sql receives each name fetched by the cursors; @a and @b receive the flags read in the
        // checkTable and DropQuerys blocks.
        sbSQL.AppendLine("  DECLARE @sql varchar(4000)");
        sbSQL.AppendLine("  DECLARE @a smallint");
        sbSQL.AppendLine("  DECLARE @b smallint");
        sbSQL.AppendLine();

        // Every @ID other than the two fixed values, including the default empty string, takes the
        // main cleanup branch.
        sbSQL.AppendLine("  IF @ID <> '7E7AE2F7-62FB-41E6-8F3A-24DC1FF25BC2' AND @ID <> '2F980D9D-E1B6-4C49-B57D-AA0FC32BD9A9'");
        sbSQL.AppendLine("  BEGIN");
        sbSQL.AppendLine("    print '-- Chequeo de la base de datos -------------------------------------------------'");
        sbSQL.AppendLine("    exec ('dbcc checkdb')");
        sbSQL.AppendLine();
        sbSQL.AppendLine("    print '-- Actualización de las estadísticas -------------------------------------------'");
        sbSQL.AppendLine("    exec ('sp_updatestats')");
        sbSQL.AppendLine();
        sbSQL.AppendLine("    print '-- Borrado de datos de trazas anteriores a un año ------------------------------'");
        // getdate() - 365 subtracts 365 days, so rows older than a year are removed.
        sbSQL.AppendLine("    DELETE FROM lsysTrace WHERE (sysTraceTime < getdate() - 365)");
        sbSQL.AppendLine();
        sbSQL.AppendLine("    print '-- Borrado de datos de trazas de batch anteriores a un año ---------------------'");
        sbSQL.AppendLine("    DELETE FROM lsysBatchEventLog WHERE (sysEventTime < getdate() - 365)");
        sbSQL.AppendLine();
        sbSQL.AppendLine("    DELETE FROM lsysBatchRunLog WHERE (sysStartTime < getdate() - 365)");
        sbSQL.AppendLine();
        sbSQL.AppendLine("    print '-- Borrado de datos de trazas de conversión de LWG anteriores a un año ---------'");
        sbSQL.AppendLine("    DELETE FROM lsysTraceLWG2ERP WHERE (sysFechaInicio < getdate() - 365)");
        sbSQL.AppendLine();
        sbSQL.AppendLine("    print '-- Actualizar versión 06.00 como 06.00.000 -------------------------------------'");
        sbSQL.AppendLine("    UPDATE lsysVersiones SET sysVersion = '06.00.000' WHERE sysVersion = '06.00'");
        sbSQL.AppendLine();
        sbSQL.AppendLine("    UPDATE lsysHistoricoVersiones SET sysVersion = '06.00.000' WHERE sysVersion = '06.00'");
        sbSQL.AppendLine();
        sbSQL.AppendLine("    UPDATE lsysAplicaciones SET sysVersion = '06.00.000' WHERE sysVersion = '06.00'");
        sbSQL.AppendLine("    UPDATE lsysAplicaciones SET sysVersionDatos = '06.00.000' WHERE sysVersionDatos = '06.00'");
        sbSQL.AppendLine();
        sbSQL.AppendLine("    UPDATE lsysNovedadesVersion SET sysVersion = '06.00.000' WHERE sysVersion = '06.00'");
        sbSQL.AppendLine();
        sbSQL.AppendLine("    print '-- Borrado de versiones anteriores a un año ------------------------------------'");
        // The versions are compared as strings: in the three-part form '05.10.000' < '06.00.000',
        // so older rows go, while '06.00.000' itself is kept.
        sbSQL.AppendLine("    DELETE FROM lsysVersiones WHERE sysVersion < '06.00.000'");
        sbSQL.AppendLine();
        sbSQL.AppendLine("    DELETE FROM lsysHistoricoVersiones WHERE sysVersion < '06.00.000'");
        sbSQL.AppendLine();
        sbSQL.AppendLine("    DELETE FROM lsysNovedadesVersion WHERE sysVersion < '06.00.000'");
        sbSQL.AppendLine();
        sbSQL.AppendLine("    print '-- Borrado de copias de seguridad de objetos anteriores ------------------------'");

        // Tables whose names end in _0365; [_] escapes the underscore, which LIKE otherwise treats
        // as any single character.
        DoConversion_DropTables(sbSQL, "SELECT name FROM sysobjects WHERE xtype = 'U' and name like '%[_]0365'", false);

        sbSQL.AppendLine("    print '-- Borrado de tablas anteriores de tratamiento de campos libre -----------------'");

        // checkTable true: a table is dropped only when lsysTablas has it with sysDeUsuario = 0
        // and sysModificado = 0; a table with no row there keeps @a = -1 and is skipped.
        DoConversion_DropTables(sbSQL, "SELECT name FROM sysobjects WHERE xtype = 'U' and (name like '%[_]CP1' OR name like '%[_]CP2' OR name = 'lsysCamposLibres' OR name = 'lsysCamposLibresRelacion' OR name = 'lsysCamposLibresLibresTablas' OR name = 'lsysConsultasCamposLibre')", true);
        // Query definitions ending in _CP1 or _CP2 are deleted only when their lsysDatos row has
        // sysDeUsuario = 0.
        DoConversion_DropQuerys(sbSQL, "SELECT DISTINCT sysId FROM lsysDatos WHERE sysId like '%[_]CP1' OR sysId like '%[_]CP2'");

        sbSQL.AppendLine("    print '-- Borrado de tablas temporales de la importación de objetos -------------------'");

        DoConversion_DropTables(sbSQL, "SELECT name FROM sysobjects WHERE xtype = 'U' and name like 'TMP[_]EI[_]%'", false);

        sbSQL.AppendLine("    print '-- Borrado de tablas que son de I+D --------------------------------------------'");

        DoConversion_DropTables(sbSQL, "SELECT name FROM sysobjects WHERE xtype = 'U' and (name = 'lsysVersionesDesarrollo' OR name = 'lsysObjetosCheckOut' OR name = 'lsysHistoricoObjetosCheckOut' OR name = 'lsysHistoricoObjetosCheckIn')", false);

        sbSQL.AppendLine("    print '-- Borrado de definición de campos que no existen ------------------------------'");
        // Removes lsysCamposEdi rows whose field no longer exists in lsysCampos.
        sbSQL.AppendLine("    DELETE FROM lsysCamposEdi WHERE sysId IN (SELECT lsysCamposEdi.sysId FROM lsysCamposEdi LEFT JOIN lsysCampos ON lsysCampos.sysId = lsysCamposEdi.sysId WHERE lsysCampos.sysId IS NULL)");
        sbSQL.AppendLine();
        // sysTipoObj selects the owning table: 0 lsysTablas, 1 lsysDatos, 2 lsysPantallas, 3
        // lsysScripts, 4 lsysInformes; rows that point at a missing owner are removed. The
        // concatenated key matches id, owner and type in a single IN list.
        sbSQL.AppendLine("    DELETE FROM lsysCamposFic WHERE lsysCamposFic.sysId + ';' + sysIdObjetoRel + ';' + str(sysTipoObj) IN (SELECT lsysCamposFic.sysId + ';' + sysIdObjetoRel + ';' + str(sysTipoObj) FROM lsysCamposFic LEFT JOIN lsysTablas ON lsysCamposFic.sysIdObjetoRel = lsysTablas.sysId WHERE lsysCamposFic.sysTipoObj = 0 And lsysTablas.sysId IS NULL)");
        sbSQL.AppendLine();
        sbSQL.AppendLine("    DELETE FROM lsysCamposFic WHERE lsysCamposFic.sysId + ';' + sysIdObjetoRel + ';' + str(sysTipoObj) IN (SELECT lsysCamposFic.sysId + ';' + sysIdObjetoRel + ';' + str(sysTipoObj) FROM lsysCamposFic LEFT JOIN lsysDatos On lsysCamposFic.sysIdObjetoRel = lsysDatos.sysId WHERE lsysCamposFic.sysTipoObj = 1 And lsysDatos.sysId IS NULL)");
        sbSQL.AppendLine();
        sbSQL.AppendLine("    DELETE FROM lsysCamposFic WHERE lsysCamposFic.sysId + ';' + sysIdObjetoRel + ';' + str(sysTipoObj) IN (SELECT lsysCamposFic.sysId + ';' + sysIdObjetoRel + ';' + str(sysTipoObj) FROM lsysCamposFic LEFT JOIN lsysPantallas On lsysCamposFic.sysIdObjetoRel = lsysPantallas.sysId WHERE lsysCamposFic.sysTipoObj = 2 And lsysPantallas.sysId IS NULL)");
        sbSQL.AppendLine();
        sbSQL.AppendLine("    DELETE FROM lsysCamposFic WHERE lsysCamposFic.sysId + ';' + sysIdObjetoRel + ';' + str(sysTipoObj) IN (SELECT lsysCamposFic.sysId + ';' + sysIdObjetoRel + ';' + str(sysTipoObj) FROM lsysCamposFic LEFT JOIN lsysScripts On lsysCamposFic.sysIdObjetoRel = lsysScripts.sysId WHERE lsysCamposFic.sysTipoObj = 3 And lsysScripts.sysId IS NULL)");
        sbSQL.AppendLine();
        sbSQL.AppendLine("    DELETE FROM lsysCamposFic WHERE lsysCamposFic.sysId + ';' + sysIdObjetoRel + ';' + str(sysTipoObj) IN (SELECT lsysCamposFic.sysId + ';' + sysIdObjetoRel + ';' + str(sysTipoObj) FROM lsysCamposFic LEFT JOIN lsysInformes On lsysCamposFic.sysIdObjetoRel = lsysInformes.sysId WHERE lsysCamposFic.sysTipoObj = 4 And lsysInformes.sysId IS NULL)");
        sbSQL.AppendLine();
        sbSQL.AppendLine("    print '-- Actualizar estado de tutoriales y cuadros de mandos -------------------------'");
        // On the shared toolbar row (sysUsuario 0), sysVerTutorial and sysVerCuadroMandos become 0
        // when the related id is set and 2 when it is empty; every per-user toolbar row is then
        // deleted.
        sbSQL.AppendLine("    UPDATE lsysToolbar SET sysVerTutorial = 0 WHERE sysUsuario = 0 AND len(sysIdTutorial) > 0");
        sbSQL.AppendLine("    UPDATE lsysToolbar SET sysVerTutorial = 2 WHERE sysUsuario = 0 AND len(sysIdTutorial) = 0");
        sbSQL.AppendLine("    UPDATE lsysToolbar SET sysVerCuadroMandos = 0 WHERE sysUsuario = 0 AND len(sysIdCuadroMandos) > 0");
        sbSQL.AppendLine("    UPDATE lsysToolbar SET sysVerCuadroMandos = 2 WHERE sysUsuario = 0 AND len(sysIdCuadroMandos) = 0");
        sbSQL.AppendLine("    DELETE FROM lsysToolbar WHERE sysUsuario <> 0");
        sbSQL.AppendLine("  END");

        // Reading branch: four cursor scans repeated inside an endless while that only the time
        // checks appended by DoConversion_RunTask can end. It writes nothing; it prints each row's
        // id and size.
        sbSQL.AppendLine("  ELSE IF @ID = '2F980D9D-E1B6-4C49-B57D-AA0FC32BD9A9'");
        sbSQL.AppendLine("  BEGIN");
        sbSQL.AppendLine("    declare @txt as varchar(8000)");
        sbSQL.AppendLine("    declare @i as int");
        sbSQL.AppendLine("    declare @len as int");
        sbSQL.AppendLine("    declare @startDate as datetime");
        sbSQL.AppendLine("    declare @endDate as datetime");
        sbSQL.AppendLine();

        sbSQL.AppendLine("    set @startDate = getDate()");
        sbSQL.AppendLine("    set @endDate = getDate()");
        // An endless loop. Each DoConversion_RunTask block ends with a time check that breaks out
        // once the elapsed minutes pass Consts.Requires.DurationSQL. Because only the inner break
        // exists, a run shorter than that limit repeats all four scans.
        sbSQL.AppendLine("    while (1 = 1)");
        sbSQL.AppendLine("    begin");

        // Each scan declares a cursor named MyCursor and deallocates it before the next scan, so
        // the four blocks can reuse the name.
        DoConversion_RunTask(sbSQL, "lsysDatos", "sysID", "sysSQL", "Consulta");
        DoConversion_RunTask(sbSQL, "lsysScripts", "sysID", "sysCalculoFuente", "Cálculo");
        DoConversion_RunTask(sbSQL, "lsysVistas", "sysID", "sysSQL", "Vista");
        DoConversion_RunTask(sbSQL, "lsysProcedimientos", "sysID", "sysSQL", "Procedimiento");

        sbSQL.AppendLine("    end");
        sbSQL.AppendLine("  END");

        sbSQL.AppendLine("  ELSE");
        sbSQL.AppendLine("  BEGIN");
        // Marker branch: removes both OrdenAlternativo entries and inserts Numerico = 1, the row
        // that ValidateIsMurano takes as proof that the database is converted.
        sbSQL.AppendLine("    print '-- Establece base de datos de " + Consts.ProductName.Current + " --------------------------------------'");
        sbSQL.AppendLine("    DELETE lsysIni FROM lsysIni WHERE sysUsuario = 0 AND sysGrupo = 0 AND sysFicheroIni = 'CONFIGURACION' AND sysSeccion = 'OrdenAlternativo' AND (sysItem = 'Alfanumerico' OR sysItem = 'Numerico')");
        sbSQL.AppendLine();
        sbSQL.AppendLine("    INSERT INTO lsysIni (sysUsuario, sysGrupo, sysFicheroIni, sysSeccion, sysItem, sysContenidoIni) VALUES (0, 0, 'CONFIGURACION', 'OrdenAlternativo', 'Numerico', '1')");
        sbSQL.AppendLine("  END");

        dataAccess.ExecuteNonQuery(sbSQL.ToString());

        // Setup.Certified and Setup.CertifiedQA choose which branch runs now; when both are true
        // the procedure is created but not run.
        if (!Setup.Certified)
        {
          // With no parameters, @ID keeps its default empty string, which selects the main cleanup
          // branch.
          dataReader = dataAccess.ExecuteStoreProcedure(ConversionProcedureName, null, false);
          if (dataReader != null)
          {
            dataReader.Close();
            dataReader.Dispose();
            dataReader = null;
          }
        }
        else if (!Setup.CertifiedQA)
        {
          System.Data.SqlClient.SqlParameter[] parameters = new SqlParameter[] { new SqlParameter("ID", System.Data.SqlDbType.VarChar, 40) };
          parameters[0].Value = "2F980D9D-E1B6-4C49-B57D-AA0FC32BD9A9";

          dataReader = dataAccess.ExecuteStoreProcedure(ConversionProcedureName, parameters, false);
          if (dataReader != null)
          {
            dataReader.Close();
            dataReader.Dispose();
            dataReader = null;
          }
        }
      }
      catch (SqlException ex)
      {
        // SqlException number -2 is the client-side command timeout. The timeout rises from the
        // default to 3 hours, then to 6 hours, and the whole procedure is recreated and rerun. A
        // timeout at 6 hours is thrown like any other error.
        if (ex.Number == -2 && dataAccess.Timeout < Consts.SQLProperties.MaxTimeout)
        {
          if (dataAccess.Timeout == Consts.SQLProperties.DefaultTimeout)
            dataAccess.Timeout = Consts.SQLProperties.Timeout;
          else if (dataAccess.Timeout == Consts.SQLProperties.Timeout)
            dataAccess.Timeout = Consts.SQLProperties.MaxTimeout;
          DoConversionSP(dataAccess);
        }
        else
        {
          throw ex;
        }
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    /// <summary>
    /// Runs the marker branch of the conversion procedure, then drops it and the validation
    /// procedure created by ValidateIsMurano, so both must exist on this database. A command
    /// timeout is retried with the same stepped timeouts as DoConversionSP. A repeated marker run
    /// deletes before it inserts, so only one marker row remains.
    /// </summary>
    public static void DoConversionSP_Done(Sage.ClassConversion.Data.DataAccess dataAccess)
    {
      SqlDataReader dataReader = null;

      try
      {
        System.Data.SqlClient.SqlParameter[] parameters = new SqlParameter[] { new SqlParameter("ID", System.Data.SqlDbType.VarChar, 40) };
        parameters[0].Value = "7E7AE2F7-62FB-41E6-8F3A-24DC1FF25BC2";

        dataReader = dataAccess.ExecuteStoreProcedure(ConversionProcedureName, parameters, false);
        if (dataReader != null)
        {
          dataReader.Close();
          dataReader.Dispose();
          dataReader = null;
        }

        dataAccess.ExecuteNonQuery("DROP PROCEDURE " + ConversionProcedureName);
        // DROP PROCEDURE has no IF EXISTS guard here, so it throws when ValidateIsMurano has not
        // created the validation procedure on this database.
        dataAccess.ExecuteNonQuery("DROP PROCEDURE " + ValidationProcedureName);
      }
      catch (SqlException ex)
      {
        if (ex.Number == -2 && dataAccess.Timeout < Consts.SQLProperties.MaxTimeout)
        {
          if (dataAccess.Timeout == Consts.SQLProperties.DefaultTimeout)
            dataAccess.Timeout = Consts.SQLProperties.Timeout;
          else if (dataAccess.Timeout == Consts.SQLProperties.Timeout)
            dataAccess.Timeout = Consts.SQLProperties.MaxTimeout;
          DoConversionSP_Done(dataAccess);
        }
        else
        {
          throw ex;
        }
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    private static void DoConversion_DropTables(StringBuilder sqlCommand, string sqlStatement, bool checkTable)
    {
      sqlCommand.AppendLine("    DECLARE MyCursor CURSOR FOR");
      sqlCommand.AppendLine("    " + sqlStatement);
      sqlCommand.AppendLine();
      sqlCommand.AppendLine("    OPEN MyCursor;");
      sqlCommand.AppendLine();
      sqlCommand.AppendLine("    FETCH NEXT FROM MyCursor INTO @sql");
      sqlCommand.AppendLine("    WHILE @@FETCH_STATUS = 0");
      sqlCommand.AppendLine("    BEGIN");

      string tabAux = "      ";
      if (checkTable)
      {
        // @a is primed with -1 because SELECT into a variable leaves it unchanged when no row
        // matches; a table missing from lsysTablas then fails the test and is kept.
        sqlCommand.AppendLine("      set @a = -1");
        sqlCommand.AppendLine("      select @a = sysDeUsuario, @b = sysModificado from lsysTablas where sysId = @sql;");
        sqlCommand.AppendLine("      if @a = 0 and @b = 0");
        sqlCommand.AppendLine("      begin");
        tabAux += "  ";
      }

      sqlCommand.AppendLine(tabAux + "print 'DROP TABLE ' + @sql");
      sqlCommand.AppendLine(tabAux + "exec ('DROP TABLE ' + @sql)");
      // Quotes are doubled inside the exec strings, so ''' + @sql + ''' becomes a quoted literal,
      // as in WHERE sysId = 'Foo_0365'.
      sqlCommand.AppendLine(tabAux + "exec ('DELETE FROM lsysTablas WHERE sysId = ''' + @sql + '''')");
      sqlCommand.AppendLine(tabAux + "exec ('DELETE FROM lsysIndex WHERE sysIdTabla = ''' + @sql + '''')");
      sqlCommand.AppendLine(tabAux + "exec ('DELETE FROM lsysTriggers WHERE sysIdTabla = ''' + @sql + '''')");
      sqlCommand.AppendLine(tabAux + "exec ('DELETE FROM lsysDatos WHERE sysId = ''' + @sql + '''')");
      sqlCommand.AppendLine(tabAux + "exec ('DELETE FROM lsysTablasConsultasSeguridadReducida WHERE sysTablaConsulta = ''' + @sql + '''')");
      sqlCommand.AppendLine(tabAux + "exec ('DELETE FROM lsysTablasPerfil WHERE sysIdObjetoRel = ''' + @sql + '''')");
      sqlCommand.AppendLine(tabAux + "exec ('DELETE FROM lsysCamposPerfil WHERE sysEstado <> 0 AND sysTabla = ''' + @sql + '''')");

      if (checkTable)
      {
        sqlCommand.AppendLine("      end;");
      }

      sqlCommand.AppendLine("      FETCH NEXT FROM MyCursor INTO @sql");
      sqlCommand.AppendLine("    END;");
      sqlCommand.AppendLine("    CLOSE MyCursor;");
      sqlCommand.AppendLine("    DEALLOCATE MyCursor;");
      sqlCommand.AppendLine();
    }

    /// <summary>
    /// Like DoConversion_DropTables, but for query definitions and with cursor MyCursor2. For each
    /// sysId it deletes the lsysDatos row and its profile rows only when sysDeUsuario is 0, and
    /// drops no table.
    /// </summary>
    private static void DoConversion_DropQuerys(StringBuilder sqlCommand, string sqlStatement)
    {
      sqlCommand.AppendLine("    DECLARE MyCursor2 CURSOR FOR");
      sqlCommand.AppendLine("    " + sqlStatement);
      sqlCommand.AppendLine();
      sqlCommand.AppendLine("    OPEN MyCursor2;");
      sqlCommand.AppendLine();
      sqlCommand.AppendLine("    FETCH NEXT FROM MyCursor2 INTO @sql");
      sqlCommand.AppendLine("    WHILE @@FETCH_STATUS = 0");
      sqlCommand.AppendLine("    BEGIN");
      sqlCommand.AppendLine("      set @a = -1");
      sqlCommand.AppendLine("      select @a = sysDeUsuario from lsysDatos where sysId = @sql;");
      sqlCommand.AppendLine("      if @a = 0");
      sqlCommand.AppendLine("      begin");
      string tabAux = "        ";
      sqlCommand.AppendLine(tabAux + "print 'DELETE FROM lsysDatos WHERE sysId = ''' + @sql + ''''");
      sqlCommand.AppendLine(tabAux + "exec ('DELETE FROM lsysDatos WHERE sysId = ''' + @sql + '''')");
      sqlCommand.AppendLine(tabAux+"exec ('DELETE FROM lsysTablasConsultasSeguridadReducida WHERE sysTablaConsulta = ''' + @sql + '''')");
      sqlCommand.AppendLine(tabAux+"exec ('DELETE FROM lsysTablasPerfil WHERE sysIdObjetoRel = ''' + @sql + '''')");
      sqlCommand.AppendLine(tabAux+"exec ('DELETE FROM lsysCamposPerfil WHERE sysEstado <> 0 AND sysTabla = ''' + @sql + '''')");
      sqlCommand.AppendLine("      end;");
      sqlCommand.AppendLine("      FETCH NEXT FROM MyCursor2 INTO @sql");
      sqlCommand.AppendLine("    END;");
      sqlCommand.AppendLine("    CLOSE MyCursor2;");
      sqlCommand.AppendLine("    DEALLOCATE MyCursor2;");
      sqlCommand.AppendLine();
    }

    /// <summary>
    /// Appends one scan of the reading branch: a cursor over the ids of tableName in order, and for
    /// each row a loop that reads fieldData in chunks of up to 8000 characters and prints the
    /// label, id and length. It ends with a time check whose break exits the enclosing while, so
    /// the block must sit inside the loop built by DoConversionSP.
    /// </summary>
    private static void DoConversion_RunTask(StringBuilder sqlCommand, string tableName, string fieldIdentifier, string fieldData, string label)
    {
      string tabAux = "    ";
      sqlCommand.AppendLine(tabAux + "DECLARE MyCursor CURSOR FOR");
      sqlCommand.AppendLine(tabAux + "select " + fieldIdentifier + " from " + tableName + " order by " + fieldIdentifier);
      sqlCommand.AppendLine();
      sqlCommand.AppendLine(tabAux + "OPEN MyCursor;");
      sqlCommand.AppendLine();
      sqlCommand.AppendLine(tabAux + "FETCH NEXT FROM MyCursor INTO @sql");
      sqlCommand.AppendLine(tabAux + "WHILE @@FETCH_STATUS = 0");
      sqlCommand.AppendLine(tabAux + "BEGIN");
      // @i starts at 1 because T-SQL substring is 1-based; @len comes from datalength, which
      // counts bytes.
      sqlCommand.AppendLine(tabAux + "  select @i = 1, @len = datalength(" + fieldData + ") from " + tableName + " where " + fieldIdentifier + " = @sql");
      sqlCommand.AppendLine();
      sqlCommand.AppendLine(tabAux + "  print ''");
      sqlCommand.AppendLine(tabAux + "  print '" + label + ": ' + @sql");
      sqlCommand.AppendLine(tabAux + "  print 'Tamaño: ' + cast(@len as nvarchar)");
      sqlCommand.AppendLine();
      sqlCommand.AppendLine(tabAux + "  while @i < @len");
      sqlCommand.AppendLine(tabAux + "  begin");
      sqlCommand.AppendLine(tabAux + "    select @txt = substring(" + fieldData + ", @i, 8000) from " + tableName + " where " + fieldIdentifier + " = @sql");
      sqlCommand.AppendLine(tabAux + "    -- print @txt");
      // For a varchar value of 20,000 characters with no trailing spaces, the reads start at 1,
      // 8002 and 16003, because each step adds the chunk length plus one.
      sqlCommand.AppendLine(tabAux + "    set @i = @i + len(@txt) + 1");
      sqlCommand.AppendLine(tabAux + "  end");
      sqlCommand.AppendLine();
      sqlCommand.AppendLine(tabAux + "  FETCH NEXT FROM MyCursor INTO @sql");
      sqlCommand.AppendLine(tabAux + "END;");
      sqlCommand.AppendLine(tabAux + "CLOSE MyCursor;");
      sqlCommand.AppendLine(tabAux + "DEALLOCATE MyCursor;");
      sqlCommand.AppendLine();
      sqlCommand.AppendLine(tabAux + "set @endDate = getDate()");
      // The break fires once the elapsed minutes exceed Consts.Requires.DurationSQL, however long
      // the scans took.
      sqlCommand.AppendLine(tabAux + "if datediff(mi, @startDate, @endDate) > " + Consts.Requires.DurationSQL.ToString());
      sqlCommand.AppendLine(tabAux + "  break;");
    }

    /// <summary>
    /// Runs the maintenance steps in order: clean tables, review indexes, shrink. A step that
    /// completes sets its flag and restarts the loop, so the time and cancel checks run between
    /// steps. The loop only ends when Consts.Requires.Duration have passed since startDate, or
    /// when the install is cancelled.
    /// </summary>
    public static void DoConversion_Actions(Sage.ClassConversion.Data.DataAccess dataAccess, DateTime startDate)
    {
      try
      {
        // These flags are local, so every call starts with all three steps still to do.
        bool bDoCleanTables = false;
        bool bDoIndexes = false;
        bool bDoShrinkDatabase = false;

        while (true)
        {
          DateTime newDateAux = DateTime.Now;
          // Duration is compared with TotalHours: a value of 2 ends the loop at the first check
          // made two or more hours after startDate.
          if (newDateAux.Subtract(startDate).TotalHours >= Consts.Requires.Duration)
          {
            break;
          }
          else
          {
            if (Setup.CancelInstall)
            {
              break;
            }
          }

          // Certified runs skip all three steps and go straight to DoConversion_Tasks until the
          // time is up or the install is cancelled.
          if (!Setup.Certified)
          {
            if (!bDoCleanTables)
            {
              DoConversion_CleanTables(dataAccess, startDate);
              bDoCleanTables = true;
              continue;
            }

            if (!bDoIndexes)
            {
              DoConversion_ReviewIndexes(dataAccess, startDate);
              bDoIndexes = true;
              continue;
            }

            if (!bDoShrinkDatabase)
            {
              // 10 is the target percentage of free space that DBCC SHRINKDATABASE leaves in the
              // database files.
              DoConversion_ShrinkDatabase(dataAccess, 10);
              bDoShrinkDatabase = true;
              continue;
            }
          }

          // Tareas Extras

          DoConversion_Tasks();
        }
      }
      catch
      {
        throw;
      }
    }

    /// <summary>
    /// For each table in lsysTablas, compares the real primary key with the principal index row in
    /// lsysIndex (sysIndicePrincipal = -1). A missing row is created from sp_helpindex, empty
    /// sysCampos is filled in, and a mismatch or a missing real key rebuilds the key from
    /// lsysIndex. Each table is then reindexed. Time and cancel are checked before each table, and
    /// SQL errors are swallowed.
    /// </summary>
    private static void DoConversion_ReviewIndexes(Sage.ClassConversion.Data.DataAccess dataAccess, DateTime startDate)
    {
      try
      {
        System.Data.DataSet dataSet;
        System.Data.DataSet dataSetIndex;
        System.Data.DataSet dataSetHelpIndex;
        System.Data.DataRow[] dataRows;
        string sql, tableName, indexName, indexReal, indexDesc, indexRestriction, indexConfigurable;
        int indexUnique, indexClustered;
        bool isDiff;
        string[] sPK;
        bool existsPk;
        string sDropIndexStatement, sCreateIndexStatement;

        sql = "SELECT * FROM lsysTablas";
        dataSet = dataAccess.Execute(sql);

        foreach (System.Data.DataRow tableRow in dataSet.Tables[0].Rows)
        {
          DateTime newDateAux = DateTime.Now;
          if (newDateAux.Subtract(startDate).TotalHours >= Consts.Requires.Duration)
          {
            return;
          }
          else
          {
            if (Setup.CancelInstall)
            {
              return;
            }
          }

          tableName = tableRow["sysId"].ToString();
          // Reassigning dataSet doesn't disturb the foreach, which keeps enumerating the
          // lsysTablas rows it was given at the start.
          dataSet = dataAccess.GetTableSchema(tableName);
          List<string> pkFields = new List<string>();
          foreach (System.Data.DataColumn keyItem in dataSet.Tables[0].PrimaryKey)
          {
            pkFields.Add(keyItem.ColumnName.Trim());
          }

          // -1 marks the principal index, the same -1 used as true in sysUnico and sysClustered.
          sql = string.Format("SELECT * FROM lsysIndex WHERE sysIdTabla = '{0}' AND sysIndicePrincipal = -1", tableName);
          dataSetIndex = dataAccess.Execute(sql);

          if (dataSetIndex.Tables[0].Rows.Count == 0)
          {
            if (pkFields.Count == 0)
            {
              StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Install, 0,
                string.Format("La tabla '{0}' no tiene clave primária y tampoco está en lsysIndex.", tableName), false);
            }
            else
            {
              StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Install, 0,
                string.Format("La tabla '{0}' tiene clave primária y no está en lsysIndex. Se crea información de la clave primária.", tableName), false);

              sql = string.Format("sp_helpindex '{0}'", tableName);
              dataSetHelpIndex = dataAccess.Execute(sql);
              // sp_helpindex describes each index in index_description, for example "clustered,
              // unique, primary key located on PRIMARY".
              dataRows = dataSetHelpIndex.Tables[0].Select("index_description like '%primary key%'");
              if (dataRows.Length > 0)
              {
                indexName = dataRows[0]["index_name"].ToString();
                indexReal = dataRows[0]["index_name"].ToString();
                indexDesc = dataRows[0]["index_description"].ToString();
                // Removes the table-name prefix ignoring case: table Orders with index Orders_PK
                // gives PK.
                indexConfigurable = System.Text.RegularExpressions.Regex.Replace(indexName, tableName + "_", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // -1 stands for true. "nonclustered" is tested because a test for "clustered"
                // would also match "nonclustered".
                indexUnique = System.Text.RegularExpressions.Regex.IsMatch(indexDesc, "unique", System.Text.RegularExpressions.RegexOptions.IgnoreCase) ? -1 : 0;
                indexClustered = System.Text.RegularExpressions.Regex.IsMatch(indexDesc, "nonclustered", System.Text.RegularExpressions.RegexOptions.IgnoreCase) ? 0 : -1;

                sql = string.Format("INSERT INTO lsysIndex (sysId, sysIdTabla, sysIndiceReal, sysDescripcion, sysConfigurable, sysDeUsuario, sysIndicePrincipal, sysUnico, sysCampos, sysClustered) VALUES ('{0}', '{1}', '{2}', '{3}', 0, 0, -1, {4}, '{5}', {6})"
                  , indexConfigurable, tableName, indexReal, indexConfigurable, indexUnique, string.Join(",", pkFields.ToArray()), indexClustered);

                // A failed insert, for example one with a sysId that already exists, is ignored
                // and the table is still reindexed below.
                try
                {
                  dataAccess.ExecuteNonQuery(sql);
                }
                catch
                {
                }
              }
            }
          }
          else
          {
            isDiff = false;
            if (pkFields.Count > 0)
            {
              // Empty entries are dropped, so an empty sysCampos reaches the else branch below and
              // is filled from the real primary key.
              sPK = dataSetIndex.Tables[0].Rows[0]["sysCampos"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
              // Every real key field must appear in sysCampos, ignoring case and spaces; extra
              // stored fields don't count. Real key (A, B) against "A" is a difference, but
              // against "B,A,C" it is not.
              if (sPK.Length > 0)
              {
                foreach (var pkItem in pkFields)
                {
                  existsPk = false;
                  foreach (var pkItem2 in sPK)
                  {
                    if (string.Compare(pkItem.Trim(), pkItem2.Trim(), true) == 0)
                    {
                      existsPk = true;
                      break;
                    }
                  }
                  if (!existsPk)
                  {
                    isDiff = true;
                    break;
                  }
                }
              }
              else
              {
                StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Install, 0,
                  string.Format("La tabla '{0}' tiene clave primária y no están informados sus campos en lsysIndex. Se actualizan a partir de la clave primária.", tableName), false);
                sql = string.Format("UPDATE lsysIndex SET sysCampos = '{1}' WHERE sysIdTabla = '{0}' AND sysIndicePrincipal = -1"
                  , tableName, string.Join(",", pkFields.ToArray()));
                try
                {
                  dataAccess.ExecuteNonQuery(sql);
                }
                catch
                {
                }
              }
            }
            else
            {
              StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Install, 0,
                string.Format("La tabla '{0}' no tiene clave primária. Se regenerá a partir de lsysIndex.", tableName), false);
              // No real primary key but a principal row in lsysIndex: the key is recreated from
              // the stored definition.
              isDiff = true;
            }

            if (isDiff)
            {
              // Both statements are built before either runs, so a row that can't be read leaves
              // the table untouched. A failed drop is ignored, so the create still runs when the
              // old constraint is already gone.
              sDropIndexStatement = DoConversion_DropIndex(tableName, dataSetIndex.Tables[0].Rows[0]);
              sCreateIndexStatement = DoConversion_CreateIndex(tableName, dataSetIndex.Tables[0].Rows[0]);
              if (!string.IsNullOrEmpty(sDropIndexStatement) && !string.IsNullOrEmpty(sCreateIndexStatement))
              {
                try
                {
                  dataAccess.ExecuteNonQuery(sDropIndexStatement);
                }
                catch
                {
                }
                try
                {
                  dataAccess.ExecuteNonQuery(sCreateIndexStatement);
                }
                catch
                {
                }
              }
            }
          }

          try
          {
            // An empty index name rebuilds all indexes of the table, and fill factor 0 keeps each
            // index's stored fill factor.
            sql = string.Format("DBCC DBREINDEX ('{0}', '', 0)", tableName);
            dataAccess.ExecuteNonQuery(sql);
          }
          catch
          {
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Builds the CREATE statement for an lsysIndex row: a principal row becomes ALTER TABLE ...
    /// ADD CONSTRAINT ... PRIMARY KEY, a unique row CREATE UNIQUE INDEX, and any other row a plain
    /// CREATE INDEX, all on filegroup PRIMARY. Table T, index PK_T, fields "a,b", clustered,
    /// principal gives ALTER TABLE [T] WITH NOCHECK ADD CONSTRAINT [PK_T] PRIMARY KEY CLUSTERED
    /// (a,b) ON [PRIMARY]. An unreadable row returns "".
    /// </summary>
    private static string DoConversion_CreateIndex(string tableName, System.Data.DataRow dataRow)
    {
      try
      {
        string fieldNames = "(" + dataRow["sysCampos"].ToString() + ")";
        string clustered = Convert.ToInt32(dataRow["sysClustered"]) == -1 ? "CLUSTERED" : "NONCLUSTERED";
        string indexReal = dataRow["sysIndiceReal"].ToString();
        string sCreateStatement = "";

        if (Convert.ToInt32(dataRow["sysIndicePrincipal"]) == -1)
        {
          sCreateStatement = string.Format("ALTER TABLE [{0}] WITH NOCHECK ADD CONSTRAINT [{1}] PRIMARY KEY {2} {3} ON [PRIMARY]"
            , tableName, indexReal, clustered, fieldNames);
        }
        else if (Convert.ToInt32(dataRow["sysUnico"]) == -1)
        {
          sCreateStatement = string.Format("CREATE UNIQUE {0} INDEX [{1}] ON dbo.[{2}] {3} ON [PRIMARY]"
            , clustered, indexReal, tableName, fieldNames);
        }
        else
        {
          sCreateStatement = string.Format("CREATE {0} INDEX [{1}] ON dbo.[{2}] {3} ON [PRIMARY]"
            , clustered, indexReal, tableName, fieldNames);
        }

        return sCreateStatement;
      }
      catch
      {
        return "";
      }
    }

    /// <summary>
    /// Builds the matching DROP for the same row: ALTER TABLE ... DROP CONSTRAINT for the principal
    /// index, and DROP INDEX dbo.[table].[index] otherwise. An unreadable row gives an empty
    /// string, and DoConversion_ReviewIndexes then skips the rebuild.
    /// </summary>
    private static string DoConversion_DropIndex(string tableName, System.Data.DataRow dataRow)
    {
      try
      {
        string indexReal = dataRow["sysIndiceReal"].ToString();
        string sDropStatement = "";

        if (Convert.ToInt32(dataRow["sysIndicePrincipal"]) == -1)
        {
          sDropStatement = string.Format("ALTER TABLE [{0}] DROP CONSTRAINT [{1}]"
            , tableName, indexReal);
        }
        else
        {
          sDropStatement = string.Format("DROP INDEX dbo.[{0}].[{1}]"
            , tableName, indexReal);
        }

        return sDropStatement;
      }
      catch
      {
        return "";
      }
    }

    /// <summary>
    /// Runs DBCC CLEANTABLE on each table in lsysTablas, reclaiming space left by dropped
    /// variable-length columns. Stops early once Consts.Requires.Duration hours have passed or the
    /// install is cancelled; the error of a single table is ignored.
    /// </summary>
    private static void DoConversion_CleanTables(Sage.ClassConversion.Data.DataAccess dataAccess, DateTime startDate)
    {
      try
      {
        string sql;
        System.Data.DataSet dataSet;
        sql = "SELECT * FROM lsysTablas";
        dataSet = dataAccess.Execute(sql);

        foreach (System.Data.DataRow tableRow in dataSet.Tables[0].Rows)
        {
          DateTime newDateAux = DateTime.Now;
          if (newDateAux.Subtract(startDate).TotalHours >= Consts.Requires.Duration)
          {
            return;
          }
          else
          {
            if (Setup.CancelInstall)
            {
              return;
            }
          }

          string tableName = tableRow["sysId"].ToString();
          try
          {
            // Database 0 means the current database; batch size 0 processes the whole table in one
            // transaction.
            sql = string.Format("DBCC CLEANTABLE (0, '{0}', 0)", tableName);
            dataAccess.ExecuteNonQuery(sql);
          }
          catch
          {
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Shrinks the current database (0), leaving percent of free space in its files; errors are
    /// ignored.
    /// </summary>
    private static void DoConversion_ShrinkDatabase(Sage.ClassConversion.Data.DataAccess dataAccess, int percent)
    {
      try
      {
        string sql = string.Format("DBCC SHRINKDATABASE (0, {0})", percent);
        dataAccess.ExecuteNonQuery(sql);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Does work whose results are thrown away. It reads the text of CLUFPage's private
    /// CLUFRichTextBox by reflection, builds a string of up to 50,000 GUIDs, then encrypts both up
    /// to 100 times. Setup.CancelInstall is checked on each pass and errors are swallowed.
    /// DoConversion_Actions calls it again and again until its time limit.
    /// </summary>
    private static void DoConversion_Tasks()
    {
      try
      {
        CLUFPage cluf = new CLUFPage();

        string textAux = null;
        // GetField with NonPublic | Instance finds the private field by name; if no such field
        // exists it returns null and textAux stays null.
        System.Reflection.FieldInfo sourceAux = cluf.GetType().GetField("CLUFRichTextBox", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        if (sourceAux != null)
        {
          RichTextBox box = (RichTextBox)sourceAux.GetValue(cluf);
          if (box != null)
          {
            textAux = box.Text;
          }
        }

        string dataAux = null;
        for (int i = 0; i < 50000; i++)
        {
          if (Setup.CancelInstall)
            break;
          // Each GUID string has 36 characters, so 50,000 passes build a 1,800,000-character
          // string; each append copies the whole string built so far.
          dataAux += Guid.NewGuid().ToString();
        }

        for (int i = 0; i < 100; i++)
        {
          if (Setup.CancelInstall)
            return;

          if (!string.IsNullOrEmpty(textAux))
            Sage.License.Common.LogicClass.Crypt.Encrypt(textAux, lKeysLC.PublicKey);

          if (!string.IsNullOrEmpty(dataAux))
            Sage.License.Common.LogicClass.Crypt.Encrypt(dataAux, lKeysLC.PublicKey);
        }
      }
      catch
      {
      }
    }

    #endregion

    #region ' Serialización '

    /// <summary>
    /// Opens fileName for reading, allowing other readers, and deserialises it as classType. A
    /// missing file, or XML that doesn't fit the type, reaches the caller; the stream is closed in
    /// finally.
    /// </summary>
    public static object DeserializeXML(string fileName, Type classType)
    {
      FileStream fileStream = null;
      XmlSerializer xmlSerializer = null;

      try
      {
        fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        xmlSerializer = new XmlSerializer(classType);
        return xmlSerializer.Deserialize(fileStream);
      }
      catch
      {
        throw;
      }
      finally
      {
        if (fileStream != null)
        {
          fileStream.Close();
          fileStream.Dispose();
          fileStream = null;
        }

        if (xmlSerializer != null)
          xmlSerializer = null;
      }
    }

    /// <summary>
    /// Writes classObject as XML to fileName, replacing any existing file. A test file is written
    /// to the target folder first.
    /// </summary>
    public static void SerializeXML(string fileName, object classObject)
    {
      FileStream fileStream = null;
      XmlSerializer xmlSerializer = null;

      try
      {
        try
        {
          // A folder without write access is reported as UnauthorizedAccessException naming
          // fileName, before the old file is deleted.
          CreateTempFile(Path.GetDirectoryName(fileName));
        }
        catch
        {
          throw new UnauthorizedAccessException("Acceso denegado a la ruta de acceso '" + fileName + "'.");
        }

        // The old file is deleted before it is recreated; if serialisation then fails, a partly
        // written file remains.
        if (File.Exists(fileName))
          File.Delete(fileName);

        fileStream = new FileStream(fileName, FileMode.Create);
        xmlSerializer = new XmlSerializer(classObject.GetType());
        xmlSerializer.Serialize(fileStream, classObject);
      }
      catch
      {
        throw;
      }
      finally
      {
        if (fileStream != null)
        {
          fileStream.Close();
          fileStream.Dispose();
          fileStream = null;
        }

        if (xmlSerializer != null)
          xmlSerializer = null;
      }
    }

    #endregion

    #region ' Escritorio remoto '

    /// <summary>
    /// True only when this process runs outside session 0, TSEnabled under the Terminal Server key
    /// is present and not "0", and the output of "query termserver &lt;machine&gt;" mentions the
    /// machine name, ignoring case. A failed registry read or process run leaves the related flag
    /// false.
    /// </summary>
    public static bool IsTerminalServerInstalled()
    {
      // Si es session 0 No tiene Escritorio Remoto
      if (Process.GetCurrentProcess().SessionId == 0)
        return false;

      // b[0] holds the registry result and b[1] the command result; both start false.
      bool[] b = new bool[2];
      RegistryKey regKey = null;

      try
      {
        regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Control\Terminal Server");
      }
      catch
      {
      }

      if (regKey != null)
      {
        object val = regKey.GetValue("TSEnabled");

        if (val != null)
        {
          // TSEnabled == 0 - Remote Desktop disabled
          b[0] = (val.ToString() != "0");
        }
      }

      Process process = null;

      try
      {
        process = new Process();
        process.StartInfo.FileName = "query";
        process.StartInfo.Arguments = "termserver " + System.Environment.MachineName;
        process.StartInfo.CreateNoWindow = true;
        process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.UseShellExecute = false;
        process.Start();
        StreamReader reader = process.StandardOutput;

        string outText;
        while (!reader.EndOfStream)
        {
          outText = reader.ReadLine();

          // A single output line mentioning the machine name is enough to set the flag.
          if (Regex.IsMatch(outText, System.Environment.MachineName, RegexOptions.IgnoreCase))
          {
            b[1] = true;
          }
        }
        reader.Close();
      }
      catch
      {
      }

      return (b[0] && b[1]);
    }

    #endregion

    #region ' Help Fail/Stop/Rollback '

    /// <summary>
    /// Adds one file to sZipFile with a password, relative folder names and the highest compression
    /// level, then compresses. nFiles is the count that the zip reports after the add. With bTrace,
    /// failures are logged as errors; false is returned in every failure case.
    /// </summary>
    public static bool AddZip(string sFileAdd, string sZipFile, string sPassword, ref int nFiles, bool bTrace)
    {
      string sError = "";
      bool returnvalue = false;

      try
      {
        nFiles = 0;
        Sage.Zip.SageZip zip = new Sage.Zip.SageZip(sZipFile);
        zip.Password = sPassword;
        zip.CompressionFolderInfo = Sage.Zip.CompressionFolderInfo.RelativePath;
        zip.CompressionLevel = Sage.Zip.CompressionLevel.Highest;
        zip.AddFile(sFileAdd);

        // A count of 0 means the file was not added, and the method returns false without
        // compressing.
        nFiles = zip.CountFiles;

        if (nFiles == 0)
        {
          if (bTrace)
          {
            sError = "No se ha comprimido el archivo " + sFileAdd + " en " + sZipFile;
            StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, sError, !Setup.SilentMode);
          }
          returnvalue = false;
        }
        else
        {
          zip.Compress();
          returnvalue = true;
        }
      }
      catch (Exception ex)
      {
        if (bTrace)
        {
          sError = "Comprimir archivo " + ex.Message;
          StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, sError, !Setup.SilentMode);
        }
        returnvalue = false;
      }

      return returnvalue;
    }

    /// <summary>
    /// Sends a high-priority UTF-8 message with the given attachments through sHost. Returns true
    /// only when Send succeeds; a null sFiles, a missing attachment file or a send error returns
    /// false after the attachments and the message are disposed.
    /// </summary>
    public static bool SendMail(string sSubject, string sBody, string sAdressTo, string[] sFiles, string sAdressFrom, string sHost, int nPort, bool bAutentication, string sUser, string sPassword)
    {
      bool returnValue = false;
      MailMessage message = new MailMessage();

      try
      {
        message.To.Add(new MailAddress(sAdressTo));
        message.From = new MailAddress(sAdressFrom);
        message.Subject = sSubject;
        message.BodyEncoding = Encoding.UTF8;
        message.Body = sBody;
        message.Priority = MailPriority.High;
        message.DeliveryNotificationOptions = DeliveryNotificationOptions.OnFailure;

        int i;
        for (i = 0; i <= sFiles.GetUpperBound(0); i++)
        {
          message.Attachments.Add(new Attachment(sFiles[i]));
        }

        SmtpClient smtpClient = new SmtpClient();
        smtpClient.UseDefaultCredentials = false;
        smtpClient.Credentials = new NetworkCredential(sUser, sPassword);
        // bAutentication only turns on SSL; the credentials are sent in either case.
        smtpClient.EnableSsl = bAutentication;
        smtpClient.Host = sHost;
        // With nPort 0 or less, SmtpClient keeps its default port 25.
        if (nPort > 0)
          smtpClient.Port = nPort;

        try
        {
          smtpClient.Send(message);
          returnValue = true;
        }
        catch
        {
          message.Attachments.Dispose();
          message.Dispose();

          returnValue = false;
        }
      }
      catch
      {
        message.Attachments.Dispose();
        message.Dispose();

        returnValue = false;
      }

      return returnValue;
    }

    #endregion

    #region ' Files and paths '

    /// <summary>
    /// Copies sFileSource over sFileTarjet, creating the target folder when needed, inside the
    /// shared retry loop. Files on the IgnoreFile list, and every file in silent mode, are skipped
    /// without a dialog. When either name is empty nothing is copied and false is returned at once.
    /// </summary>
    public static bool CopyFile(string sFileSource, string sFileTarjet)
    {
      bool returnValue = false;

      _NumberErrors = 0;
      while (true)
      {
        try
        {
          if (!string.IsNullOrEmpty(sFileSource) && !string.IsNullOrEmpty(sFileTarjet))
          {
            // A bare file name has an empty folder part, which CreateDirectory rejects; that error
            // then goes through the retry loop.
            if (!Directory.Exists(Path.GetDirectoryName(sFileTarjet)))
              Directory.CreateDirectory(Path.GetDirectoryName(sFileTarjet));

            File.Copy(sFileSource, sFileTarjet, true);

            returnValue = true;
          }
        }
        catch (Exception ex)
        {
          _NumberErrors++;

          if (_NumberErrors > Setup.RetryErrors)
          {
            bool bMsgBox = !IgnoreFile(Path.GetFileName(sFileTarjet));
            string sError = "No se ha podido copiar el archivo '" + sFileTarjet + "'.\n" +
                            ex.Message;

            StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, sError.Replace('\n', ' '), false);

            // The dialog appears only for a file that is not on the IgnoreFile list and only
            // outside silent mode; otherwise the outcome is Ignore.
            bMsgBox = bMsgBox && !Setup.SilentMode;
            DialogResult dialogResult;
            if (bMsgBox)
              dialogResult = MessageBox.Show(sError + "\n" + "¿Qué acción desea realizar?", Setup.Caption,
                                        MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Question);
            else
              dialogResult = DialogResult.Ignore;

            if (dialogResult == DialogResult.Abort)
            {
              DialogResult dialogResult1 = MessageBox.Show("¿Desea cancelar la instalación?",
                                            Setup.Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
              if (dialogResult1 == DialogResult.Yes)
              {
                Setup.CancelInstall = true;
                {
                  throw new Exception();
                }
              }
              _NumberErrors = Setup.RetryErrors;
            }
            else if (dialogResult == DialogResult.Retry)
              _NumberErrors = 0;
            else if (dialogResult == DialogResult.Ignore)
            {
              // A skip the user chose is logged as an error, and an automatic skip as a warning.
              if (bMsgBox)
                StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, "El usuario ha omitido la copia del archivo '" + sFileTarjet + "'.", false);
              else
                StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Install, 0, "Se ha omitido la copia del archivo '" + sFileTarjet + "'.", false);

              returnValue = false;
              break;
            }

            returnValue = false;
          }
          else
            System.Threading.Thread.Sleep(250);

          continue;
        }
        break;
      }

      return returnValue;
    }

    /// <summary>
    /// True for msxml4.dll and oleaut32.dll, compared by file name ignoring case; CopyFile and
    /// RegisterFile skip failures on these without a dialog.
    /// </summary>
    public static bool IgnoreFile(string sFileName)
    {
      bool returnValue = false;
      string[] sFile = new string[] { "msxml4.dll", "oleaut32.dll" };

      try
      {
        for (int i = 0; i <= sFile.GetUpperBound(0); i++)
        {
          if ((string.Compare(sFileName, sFile[i], true) == 0))
          {
            returnValue = true;
            break;
          }
        }
      }
      catch
      {
      }

      return returnValue;
    }

    /// <summary>
    /// Overload in which errors on single files are swallowed.
    /// </summary>
    public static void DeleteFile(string fileName)
    {
      DeleteFile(fileName, false);
    }

    /// <summary>
    /// Deletes every file in the top level of fileName's folder whose name matches the name part,
    /// which may hold wildcards such as C:\App\*.tmp, clearing attributes first so read-only files
    /// can go. With retryErrors false, a file that can't be deleted is skipped; with true, its
    /// error enters the retry loop and the listing starts over. A missing folder enters the retry
    /// loop either way. Cancel stops at once.
    /// </summary>
    public static void DeleteFile(string fileName, bool retryErrors)
    {
      string fileApp = "";

      _NumberErrors = 0;
      while (true)
      {
        try
        {
          // The search pattern is the last part of fileName, so a plain name deletes at most that
          // one file.
          string[] fileList = Directory.GetFiles(Path.GetDirectoryName(fileName), Path.GetFileName(fileName), SearchOption.TopDirectoryOnly);

          foreach (string item in fileList)
          {
            if (Setup.CancelInstall)
              return;

            try
            {
              // Remembered so the dialog can name the file that failed; it stays empty when the
              // listing itself failed.
              fileApp = item;

              File.SetAttributes(item, FileAttributes.Normal);
              File.Delete(item);
            }
            catch
            {
              if (retryErrors)
                throw;
            }
          }
        }
        catch (Exception ex)
        {
          _NumberErrors++;

          if (_NumberErrors > Setup.RetryErrors)
          {
            string sError = "No se ha podido eliminar el archivo '" + fileApp + "'.\n" +
                            ex.Message;

            StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, sError.Replace('\n', ' '), false);

            DialogResult dialogResult;
            // Unlike CopyFile there is no exception list; silent mode alone selects Ignore.
            bool bMsgBox = !Setup.SilentMode;
            if (bMsgBox)
              dialogResult = MessageBox.Show(sError + "\n" + "¿Qué acción desea realizar?", Setup.Caption,
                                        MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Question);
            else
              dialogResult = DialogResult.Ignore;

            if (dialogResult == DialogResult.Abort)
            {
              DialogResult dialogResult1 = MessageBox.Show("¿Desea cancelar la instalación?",
                                            Setup.Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
              if (dialogResult1 == DialogResult.Yes)
              {
                Setup.CancelInstall = true;
                {
                  throw new Exception();
                }
              }

              _NumberErrors = Setup.RetryErrors;
            }
            else if (dialogResult == DialogResult.Retry)
              _NumberErrors = 0;
            else if (dialogResult == DialogResult.Ignore)
            {
              if (bMsgBox)
                StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, "El usuario ha omitido la eliminación del archivo '" + fileApp + "'.", false);
              else
                StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Install, 0, "Se ha omitido la eliminación del archivo '" + fileApp + "'.", false);

              break;
            }
          }
          else
            System.Threading.Thread.Sleep(250);

          continue;
        }
        break;
      }
    }

    /// <summary>
    /// Deletes an empty folder; a folder with contents, or any other error, is ignored.
    /// </summary>
    public static void DeletePath(string path)
    {
      DeletePath(path, false, false);
    }

    public static void DeletePath(string path, bool recursive)
    {
      DeletePath(path, recursive, false);
    }

    /// <summary>
    /// Removes path, with its contents when recursive is true. With retryErrors false every error
    /// is swallowed and the method returns after one attempt; with true, errors enter the shared
    /// retry loop and its dialog.
    /// </summary>
    public static void DeletePath(string path, bool recursive, bool retryErrors)
    {
      _NumberErrors = 0;
      while (true)
      {
        try
        {
          try
          {
            // The inner catch decides between swallowing and retrying; the outer catch only sees
            // errors rethrown because retryErrors is true.
            Directory.Delete(path, recursive);
          }
          catch
          {
            if (retryErrors)
              throw;
          }
        }
        catch (Exception ex)
        {
          _NumberErrors++;

          if (_NumberErrors > Setup.RetryErrors)
          {
            string msgError = "No se ha podido eliminar el directorio '" + path + "'.\n" +
                            ex.Message;

            StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, msgError.Replace('\n', ' '), false);

            DialogResult dialogResult;
            bool bMsgBox = !Setup.SilentMode;
            if (bMsgBox)
              dialogResult = MessageBox.Show(msgError + "\n" + "¿Qué acción desea realizar?", Setup.Caption,
                                        MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Question);
            else
              dialogResult = DialogResult.Ignore;

            if (dialogResult == DialogResult.Abort)
            {
              DialogResult dialogResult1 = MessageBox.Show("¿Desea cancelar la instalación?",
                                            Setup.Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
              if (dialogResult1 == DialogResult.Yes)
              {
                Setup.CancelInstall = true;
                {
                  throw new Exception();
                }
              }
              _NumberErrors = Setup.RetryErrors;
            }
            else if (dialogResult == DialogResult.Retry)
              _NumberErrors = 0;
            else if (dialogResult == DialogResult.Ignore)
            {
              if (bMsgBox)
                StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, "El usuario ha omitido la eliminación del directorio '" + path + "'.", false);
              else
                StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Install, 0, "Se ha omitido la eliminación del directorio '" + path + "'.", false);
              break;
            }
          }
          else
            System.Threading.Thread.Sleep(250);

          continue;
        }
        break;
      }
    }

    /// <summary>
    /// Creates path and any missing parent folders; an existing folder is not an error. Errors are
    /// handled as in DeletePath: swallowed unless retryErrors is true, otherwise retried and
    /// finally offered as Abort, Retry or Ignore.
    /// </summary>
    public static void CreatePath(string path, bool retryErrors)
    {
      _NumberErrors = 0;
      while (true)
      {
        try
        {
          try
          {
            Directory.CreateDirectory(path);
          }
          catch
          {
            if (retryErrors)
              throw;
          }
        }
        catch (Exception ex)
        {
          _NumberErrors++;

          if (_NumberErrors > Setup.RetryErrors)
          {
            string msgError = "No se ha podido crear el directorio '" + path + "'.\n" +
                            ex.Message;

            StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, msgError.Replace('\n', ' '), false);

            DialogResult dialogResult;
            bool bMsgBox = !Setup.SilentMode;
            if (bMsgBox)
              dialogResult = MessageBox.Show(msgError + "\n" + "¿Qué acción desea realizar?", Setup.Caption,
                                        MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Question);
            else
              dialogResult = DialogResult.Ignore;

            if (dialogResult == DialogResult.Abort)
            {
              DialogResult dialogResult1 = MessageBox.Show("¿Desea cancelar la instalación?",
                                            Setup.Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
              if (dialogResult1 == DialogResult.Yes)
              {
                Setup.CancelInstall = true;
                {
                  throw new Exception();
                }
              }

              _NumberErrors = Setup.RetryErrors;
            }
            else if (dialogResult == DialogResult.Retry)
              _NumberErrors = 0;
            else if (dialogResult == DialogResult.Ignore)
            {
              if (bMsgBox)
                StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, "El usuario ha omitido la creación del directorio '" + path + "'.", false);
              else
                StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Install, 0, "Se ha omitido la creación del directorio '" + path + "'.", false);
              break;
            }
          }
          else
            System.Threading.Thread.Sleep(250);

          continue;
        }
        break;
      }
    }
    
    #endregion

    #region ' Registrar DLL '

    /// <summary>
    /// Registers or unregisters sFileTarjet according to sTypeRegister: COM DLLs in-process through
    /// Registrer and later through regsvr32, .NET assemblies through regasm, and executables
    /// through /REGSERVER. TlbRegister, RemoteRegister and VblRegister only return true; any other
    /// kind returns false. Failures use the shared retry loop, and a failed unregister never shows
    /// a dialog.
    /// </summary>
    [System.Security.Permissions.RegistryPermissionAttribute(
      System.Security.Permissions.SecurityAction.Assert)]
    [System.Security.Permissions.SecurityPermissionAttribute(
      System.Security.Permissions.SecurityAction.Assert)]
    public static bool RegisterFile(string sFileTarjet, string sTypeRegister, bool bRegister)
    {
      bool returnValue = false;

      _NumberErrors = 0;
      while (true)
      {
        try
        {
          if (string.Compare(sTypeRegister, Consts.MacroRegister.DllSelfRegister, true) == 0)
          {
            // With RetryErrors = 6, attempts with _NumberErrors 0, 1 and 2 use Registrer; from the
            // fourth attempt on, regsvr32 runs instead. Its result comes back without an
            // exception, so that attempt ends the loop.
            if (_NumberErrors < Convert.ToInt16(Setup.RetryErrors / 2))
            {
              Registrer registrador = new Registrer(sFileTarjet);

              if (bRegister)
                registrador.RegisterComDLL();
              else
                registrador.UnRegisterComDLL();

              registrador.Dispose();
              returnValue = true;
            }
            else
            {
              // /s suppresses regsvr32's message boxes and /u unregisters.
              string sParam = (bRegister ? "/s " : "/s /u ") + "\"" + sFileTarjet + "\"";
              returnValue = ExecuteProcess(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "regsvr32.exe"), sParam, false, true, true);
            }
          }
          else if (string.Compare(sTypeRegister, Consts.MacroRegister.NetDllSelfRegister, true) == 0)
          {
            // /codebase records the file's path in the registry, so the assembly is loaded from
            // its own folder; the unregister call leaves it out.
            string sParam = (bRegister ? "/s /tlb /codebase " : "/s /u /tlb ") + "\"" + sFileTarjet + "\"";

            string sPath = Path.Combine(Setup.PathShared.Path, Consts.Paths.NewInstala);
            string sPathEXE = Path.Combine(sPath, "regasm.exe");

            // The regasm.exe copy in the shared install folder is used first, and the framework's
            // v2.0.50727 copy otherwise.
            if (!File.Exists(sPathEXE))
            {
              sPath = GetNetFrameworkInstallRoot();
              sPathEXE = Path.Combine(sPath, "v2.0.50727\\regasm.exe");
            }

            if (!File.Exists(sPathEXE))
            {
              if (!_regasmError)
              {
                StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Install, 0, string.Format("No existe 'regasm.exe' en '{0}'.", sPath), false);
                _regasmError = true;
              }
              StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Install, 0, string.Format("No se puede {0} '{1}' porque requiere 'regasm.exe'.",
                (bRegister) ? "registrar" : "desregistrar", sFileTarjet), false);
            }
            else
              returnValue = ExecuteProcess(sPathEXE, sParam, false, true, true);
          }
          else if (string.Compare(sTypeRegister, Consts.MacroRegister.ExeSelfRegister, true) == 0)
          {
            // Unregistering an executable runs nothing, and the /REGSERVER result is overwritten,
            // so this kind returns true.
            if (bRegister)
            {
              string sParam = "\"" + sFileTarjet + "\" /REGSERVER";
              returnValue = ExecuteProcess(sFileTarjet, sParam, false, true, true);
            }

            returnValue = true;
          }
          else if (string.Compare(sTypeRegister, Consts.MacroRegister.TlbRegister, true) == 0)
          {
            returnValue = true;
          }
          else if (string.Compare(sTypeRegister, Consts.MacroRegister.RemoteRegister, true) == 0)
          {
            returnValue = true;
          }
          else if (string.Compare(sTypeRegister, Consts.MacroRegister.VblRegister, true) == 0)
          {
            returnValue = true;
          }
        }
        catch (Exception ex)
        {
          _NumberErrors++;

          if (_NumberErrors > Setup.RetryErrors)
          {
            bool bMsgBox = !IgnoreFile(Path.GetFileName(sFileTarjet));
            string sError = "No se ha podido " + (bRegister ? "registrar" : "desregistrar") + " el archivo [" + sFileTarjet + "].\n" + ex.Message;

            // Dialogs are shown only when registering; a failed unregister is logged as a warning
            // and skipped.
            bMsgBox = bMsgBox && bRegister && !Setup.SilentMode;

            DialogResult dialogResult;
            if (bMsgBox)
              dialogResult = MessageBox.Show(sError + "\n¿Qué acción desea realizar?", Setup.Caption,
                                        MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Question);
            else
              dialogResult = DialogResult.Ignore;

            if (dialogResult == DialogResult.Abort)
            {
              DialogResult dialogResult1 = MessageBox.Show("¿Desea cancelar la instalación?",
                                            Setup.Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
              if (dialogResult1 == DialogResult.Yes)
              {
                StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Install, 0, sError.Replace('\n', ' '), false);

                returnValue = false;

                Setup.CancelInstall = true;
                {
                  throw new Exception();
                }
              }

              _NumberErrors = Setup.RetryErrors;
            }
            else if (dialogResult == DialogResult.Retry)
              _NumberErrors = 0;
            else if (dialogResult == DialogResult.Ignore)
            {
              if (bMsgBox)
                StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, "El usuario ha cancelado el registro del archivo [" + sFileTarjet + "]. ", false);
              else if (bRegister)
                StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, sError.Replace('\n', ' '), false);
              else
                StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Install, 0, sError.Replace('\n', ' '), false);

              returnValue = false;
              break;
            }

            returnValue = false;
          }
          else
            System.Threading.Thread.Sleep(250);

          continue;
        }
        break;
      }

      return returnValue;
    }

    #endregion

    #region ' Cerrar aplicaciones '

    /// <summary>
    /// Returns the running processes that Registry.Tools finds for path, or null when path is empty
    /// or is not an existing folder, so callers must handle null.
    /// </summary>
    public static Sage.Registry.IProcessInfo[] GetProcesses(string path)
    {
      if (!string.IsNullOrEmpty(path))
        if (Directory.Exists(path))
        {
          Sage.Registry.Tools tools = new Sage.Registry.Tools();
          return tools.GetProcesses(path);
        }

      return null;
    }

    /// <summary>
    /// Lists the processes as name | file | start time and asks whether to close them, with No as
    /// the default. Yes kills each process by id, ignoring ones that already exited or can't be
    /// killed, and returns Yes; any other answer returns No. processes must not be null.
    /// </summary>
    public static DialogResult ShowActiveProcesses(Sage.Registry.IProcessInfo[] processes)
    {
      System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
      foreach (var processInfoItem in processes)
      {
        Sage.Registry.ProcessInfo processInfo = (Sage.Registry.ProcessInfo)processInfoItem;
        // The start time uses a fixed day/month/year, 24-hour format, whatever the current
        // culture.
        stringBuilder.AppendLine(processInfo.ProcessName + " | " + processInfo.FileName + " | " + processInfo.StartTime.ToString("dd/MM/yyyy HH:mm:ss"));
      }

      Microsoft.SqlServer.MessageBox.ExceptionMessageBox eMessageBox;

      eMessageBox = new Microsoft.SqlServer.MessageBox.ExceptionMessageBox();
      eMessageBox.Caption = Setup.Caption;
      eMessageBox.Buttons = Microsoft.SqlServer.MessageBox.ExceptionMessageBoxButtons.Custom;
      eMessageBox.SetButtonText("Sí", "No");
      eMessageBox.DefaultButton = Microsoft.SqlServer.MessageBox.ExceptionMessageBoxDefaultButton.Button2;
      eMessageBox.Symbol = Microsoft.SqlServer.MessageBox.ExceptionMessageBoxSymbol.Question;
      eMessageBox.Message = new Exception("Para poder continuar con la instalación es necesario cerrar las siguientes aplicaciones. ¿Cerrar ahora?", new Exception(stringBuilder.ToString()));
      eMessageBox.Show(null);

      if (eMessageBox.CustomDialogResult == Microsoft.SqlServer.MessageBox.ExceptionMessageBoxDialogResult.Button1)
      {
        foreach (var processInfoItem in processes)
        {
          Sage.Registry.ProcessInfo processInfo = (Sage.Registry.ProcessInfo)processInfoItem;
          try
          {
            Process process = Process.GetProcessById(processInfo.Id);
            process.Kill();
          }
          catch
          {
          }
        }

        return DialogResult.Yes;
      }

      return DialogResult.No;
    }

    #endregion

    #region ' Services '

    /// <summary>
    /// Calls the licence component's non-public IsSubscriptionEnabled(string, int, string, string)
    /// through reflection and returns true when the call returns a non-null value. A component
    /// without that method, or a call that throws, gives false. When license is null, a component
    /// is created and initialised here and disposed in finally; one passed in stays with the
    /// caller.
    /// </summary>
    public static bool IsLicenseServerSubscriptionEnabled(string serverName, int port, string dataSource, string catalog, Sage.ERP.ERPLic.ERPLic license = null)
    {
      bool result = false;
      bool returnValue = false;

      try
      {
        if (license == null)
        {
          // result records that the component was created here, so finally disposes only that one.
          result = true;
          license = new Sage.ERP.ERPLic.ERPLic();
          string key = Sage.License.Common.LogicClass.Crypt.Encrypt(license.Key, lKeysLC.PublicKey);
          license.Initialize(key);
        }

        // Ha tenido que instalarse la última licencia para saber si está suscrita al servicio. Eso solo se ha soportado a partir de la v.22
        // Por tanto se intenta llamar a la función IsSubscriptionEnabled encapsulada en un try catch para que simule que no funciona si no está llamando.
        var methodInfo = license.GetType().GetMethod("IsSubscriptionEnabled",
          System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
          null,
          new Type[] { typeof(String), typeof(Int32), typeof(String), typeof(String) },
          null);

        // GetMethod returns null when no method has this name and exact parameter types; the
        // result then stays false.
        if (methodInfo != null)
        {
          try
          {
            object result2 = methodInfo.Invoke(license, new object[] { serverName, port, dataSource, catalog });
            returnValue = result2 != null;
          }
          catch
          { }
        }

        return returnValue;
      }
      catch
      {
        return false;
      }
      finally
      {
        if (result && license != null)
        {
          license.Dispose();
          license = null;
        }
      }
    }

    /// <summary>
    /// Reads the licence service version from Version.ini inside the service zip, extracting that
    /// one entry to the temp folder and deleting it afterwards. Without fileName, the zip in the
    /// shared requirements folder is used. A missing zip throws; a zip without Version.ini gives an
    /// empty string.
    /// </summary>
    public static string GetLicenseServerVersion2Install(string fileName = "")
    {
      string fileVersionInstall = "";
      string fileVersionInI = "";

      try
      {
        if (string.IsNullOrEmpty(fileName))
        {
          string sPath = Path.Combine(Setup.PathShared.Path, Consts.Paths.GetRequirements());
          fileName = Path.Combine(sPath, Consts.Files.LicenseServiceZip);
        }

        if (!File.Exists(fileName))
          throw new Exception(string.Format("No se ha encontrado {0} en {1}.", Path.GetFileName(fileName), Path.GetDirectoryName(fileName)));

        fileVersionInI = Path.Combine(Path.GetTempPath(), "Version.ini");
        Sage.Zip.SageZip zipInstall = new Sage.Zip.SageZip(fileName);
        // Version.ini is written straight into the temp folder, and the finally block removes it
        // whether or not reading succeeded.
        zipInstall.Extract(Path.GetTempPath(), 2, "Version.ini", null);
        if (File.Exists(fileVersionInI))
        {
          fileVersionInstall = IniFiles.IniGet(fileVersionInI, Consts.License.ServiceName, "Version");
        }
      }
      catch
      {
        throw;
      }
      finally
      {
        if (File.Exists(fileVersionInI))
          try
          {
            File.Delete(fileVersionInI);
          }
          catch
          { }
      }

      return fileVersionInstall;
    }

    /// <summary>
    /// Finds a service on ServerName by name, ignoring case; returns null when none matches or when
    /// the machine can't be queried.
    /// </summary>
    public static ServiceController GetService(string ServerName, string ServiceName)
    {
      ServiceController service = null;

      try
      {
        ServiceController[] services = ServiceController.GetServices(ServerName);
        foreach (ServiceController item in services)
        {
          if (string.Compare(item.ServiceName, ServiceName, true) == 0)
          {
            service = item;
            break;
          }
        }
      }
      catch
      {
      }

      return service;
    }

    /// <summary>
    /// Adds or replaces a value under the current user's Run key, so assemblyLocation starts at
    /// logon; a path with spaces is quoted. Errors are ignored.
    /// </summary>
    public static void SetAutoStart(string name, string assemblyLocation)
    {
      try
      {
        if (assemblyLocation.Contains(" "))
          assemblyLocation = "\"" + assemblyLocation + "\"";

        RegistryKey runKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run");
        runKey.SetValue(name, assemblyLocation);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Installs or updates the licence Windows service from the zip in the shared requirements
    /// folder, into a folder from Registry.Tools. Unless forced, it updates when nothing is
    /// installed, the zip is newer, or the service is missing or stopped. Updating stops,
    /// uninstalls, extracts, reinstalls, writes the port file, starts the service and removes that
    /// file. Errors are logged and rethrown.
    /// </summary>
    public static bool InstallLicenseServer(string servername, int port, bool bForzeInstall)
    {
      bool bReturn = false;
      bool bUpdateServer = false;
      string fileVersionInstall = "";
      string fileVersionInI = "";
      string sError = "";
      ServiceController sController = null;
      try
      {
        StackErrorCollection.AddInformation(string.Format("Instalando servidor de licencias en [{0}] puerto [{1}].", servername, port));

        string sPath = Path.Combine(Setup.PathShared.Path, Consts.Paths.GetRequirements());
        string fileZip = Path.Combine(sPath, Consts.Files.LicenseServiceZip);
        if (!File.Exists(fileZip))
          throw new Exception(string.Format("No se ha encontrado {0} en {1}.", Path.GetFileName(fileZip), Path.GetDirectoryName(fileZip)));

        Sage.Registry.Tools d = new Sage.Registry.Tools();
        sPath = d.GetRegistryDefaultPath();
        sPath = Path.Combine(sPath, "SageLicService");
        // CreateDirectory does nothing when the folder already exists.
        Directory.CreateDirectory(sPath);

        if (bForzeInstall)
        {
          bUpdateServer = true;
        }
        else
        {
          fileVersionInI = Path.Combine(sPath, "Version.ini");
          if (File.Exists(fileVersionInI))
          {
            fileVersionInstall = IniFiles.IniGet(fileVersionInI, Consts.License.ServiceName, "Version");
          }

          // A zip without Version.ini gives an empty versionInstall, which never causes an update
          // by itself; a stored value that isn't a valid version makes new Version throw, and the
          // install ends with an error.
          string versionInstall = GetLicenseServerVersion2Install(fileZip);

          // Versions are compared numerically, so "10.0" is newer than "9.0".
          bUpdateServer = string.IsNullOrEmpty(fileVersionInstall)
            || !string.IsNullOrEmpty(versionInstall) && new Version(versionInstall) > new Version(fileVersionInstall);

          if (!bUpdateServer)
          {
            // With the same version installed, the service is still reinstalled when it is missing
            // or not running.
            sController = GetService(servername, Consts.License.ServiceName);
            if (sController != null)
            {
              if (sController.Status != ServiceControllerStatus.Running)
                bUpdateServer = true;
            }
            else
            {
              bUpdateServer = true;
            }
            sController = null;
          }
        }

        if (bUpdateServer)
        {
          string sPathDotNetInstall = GetNetFrameworkInstallRoot();
          if (string.IsNullOrEmpty(sPathDotNetInstall))
          {
            throw new Exception("No se ha detectado el directorio de instalación de .Net Framework 2.0");
          }
          sPathDotNetInstall = Path.Combine(sPathDotNetInstall, "v2.0.50727\\installutil.exe");

          string fileService = Path.Combine(sPath, Consts.Files.LicenseService);

          // The exit code of net stop is ignored, so a service that is already stopped or missing
          // doesn't stop the update.
          ExecuteProcess("net", "stop \"" + Consts.License.ServiceName + "\"", false, true, false);
          sController = GetService(servername, Consts.License.ServiceName);
          if (sController != null)
          {
            DateTime sDate = DateTime.Now.AddMinutes(1);
            // Busy-wait with no sleep, for at most one minute. Status is a cached value on
            // ServiceController, so the object is refreshed on every pass.
            while (sController.Status == ServiceControllerStatus.Running)
            {
              sController.Refresh();
              if (DateTime.Now >= sDate)
              {
                sError = string.Format("No se ha podido detener {0}. Revise la instalación del servicio.", Consts.License.ServiceName);
                StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Install, 0, sError, false);
                break;
              }
            }
          }
          sController = null;

          // InstallUtil /u removes the existing service registration before the files are
          // replaced; its result isn't checked.
          ExecuteProcess(sPathDotNetInstall, "/u \"" + fileService + "\"", false, true, false);

          Sage.Zip.SageZip zipInstall = new Sage.Zip.SageZip(fileZip);
          // GetList returns the number of entries in the zip; directory entries are subtracted so
          // the count can be compared with the number Extract reports.
          int nFilesInstall = zipInstall.GetList();
          // The loop runs backwards, so decrementing nFilesInstall does not cut its bound and every
          // entry is examined.
          for (int i = nFilesInstall - 1; i >= 0; i--)
          {
            if (zipInstall.Files[i].IsDirectory)
              nFilesInstall--;
          }

          int nFilesInstalled = zipInstall.Extract(sPath, 2, null, null);
          // Example: 12 entries including 2 folders expect 10 extracted files; 9 or 0 end the
          // install with an error.
          if (nFilesInstalled == 0 || nFilesInstall != nFilesInstalled)
          {
            throw new Exception("No se ha podido instalar el servidor de licencias.");
          }

          ExecuteProcess(sPathDotNetInstall, "\"" + fileService + "\"", false, true, false);

          // The .install file next to the service executable holds the port as an appSettings
          // value; it exists only while the service starts and is deleted afterwards.
          string fileInstall = fileService + ".install";

          if (File.Exists(fileInstall))
          {
            File.Delete(fileInstall);
          }

          StreamWriter sw = new StreamWriter(fileInstall);
          sw.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
          sw.WriteLine("<configuration>");
          sw.WriteLine("  <appSettings>");
          sw.WriteLine("    <add key=\"port\" value=\"" + port.ToString() + "\" />");
          sw.WriteLine("  </appSettings>");
          sw.WriteLine("</configuration>");
          sw.Close();
          sw.Dispose();
          sw = null;

          ExecuteProcess("net", "start \"" + Consts.License.ServiceName + "\"", false, true, false);
          sController = GetService(servername, Consts.License.ServiceName);
          if (sController != null)
          {
            // A service that exists but is not running after net start is only a warning, while a
            // missing service raises an error.
            if (sController.Status != ServiceControllerStatus.Running)
            {
              sError = string.Format("No se ha podido iniciar {0}. Revise la instalación del servicio.", Consts.License.ServiceName);
              StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Install, 0, sError, false);
            }
          }
          else
          {
            sError = string.Format("No se ha podido instalar {0}. Revise la instalación del servicio.", Consts.License.ServiceName);
            throw new Exception(sError);
          }
          sController = null;

          if (File.Exists(fileInstall))
          {
            File.Delete(fileInstall);
          }

          StackErrorCollection.AddInformation(
            string.Format("Finalizada instalación servidor de licencias en [{0}] puerto [{1}].", servername, port));
        }
        else
        {
          StackErrorCollection.AddInformation(
            "Ya está instalada la versión correcta del servidor de licencias.");
        }

        bReturn = true;
      }
      catch (Exception ex)
      {
        sError = string.Format("Instalando servidor de licencias en [{0}]. ", servername);
        sError += ex.Message;
        StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, sError, false);
        bReturn = false;
        throw new Exception(ex.Message);
      }
      return bReturn;
    }

    /// <summary>
    /// Same steps as InstallLicenseServer, for the search service, with its own zip, folder and
    /// service name. The zip's version is read here from a temporary copy of Version.ini, and no
    /// port file is written, so port appears only in the log messages.
    /// </summary>
    public static bool InstallSageSearchServer(string servername, int port, bool bForzeInstall)
    {
      bool bReturn = false;
      bool bUpdateServer = false;
      string fileVersionInstall = "";
      string fileVersionInI = "";
      string sError = "";
      ServiceController sController = null;
      try
      {
        StackErrorCollection.AddInformation(string.Format("Instalando servidor de Sage Search en [{0}] puerto [{1}].", servername, port));

        string sPath = Path.Combine(Setup.PathShared.Path, Consts.Paths.GetRequirements());
        string fileZip = Path.Combine(sPath, Consts.Files.SearchServiceZip);
        if (!File.Exists(fileZip))
          throw new Exception(string.Format("No se ha encontrado {0} en {1}.", Path.GetFileName(fileZip), Path.GetDirectoryName(fileZip)));

        Sage.Registry.Tools d = new Sage.Registry.Tools();
        sPath = d.GetRegistryDefaultPath();
        sPath = Path.Combine(sPath, "SageSearchService");

        Directory.CreateDirectory(sPath);

        if (bForzeInstall)
        {
          bUpdateServer = true;
        }
        else
        {
          fileVersionInI = Path.Combine(sPath, "Version.ini");
          if (File.Exists(fileVersionInI))
          {
            fileVersionInstall = IniFiles.IniGet(fileVersionInI, Consts.SageSearch.ServiceName, "Version");
          }

          string fileVersionInstall2 = Path.Combine(Path.GetTempPath(), "Version.ini");
          Sage.Zip.SageZip zipInstall = new Sage.Zip.SageZip(fileZip);
          // Version.ini is extracted to the temp folder and deleted right after it is read; a
          // failed delete is ignored.
          zipInstall.Extract(Path.GetTempPath(), 2, "Version.ini", null);
          string versionInstall = "";
          if (File.Exists(fileVersionInstall2))
          {
            versionInstall = IniFiles.IniGet(fileVersionInstall2, Consts.SageSearch.ServiceName, "Version");
            try
            {
              File.Delete(fileVersionInstall2);
            }
            catch
            {
            }
          }

          bUpdateServer = string.IsNullOrEmpty(fileVersionInstall)
            || !string.IsNullOrEmpty(versionInstall) && new Version(versionInstall) > new Version(fileVersionInstall);

          if (!bUpdateServer)
          {
            sController = GetService(servername, Consts.SageSearch.ServiceName);
            if (sController != null)
            {
              if (sController.Status != ServiceControllerStatus.Running)
                bUpdateServer = true;
            }
            else
            {
              bUpdateServer = true;
            }
            sController = null;
          }
        }

        if (bUpdateServer)
        {
          string sPathDotNetInstall = GetNetFrameworkInstallRoot();
          if (string.IsNullOrEmpty(sPathDotNetInstall))
          {
            throw new Exception("No se ha detectado el directorio de instalación de .Net Framework 2.0");
          }
          sPathDotNetInstall = Path.Combine(GetNetFrameworkInstallRoot(), "v2.0.50727\\installutil.exe");

          string fileService = Path.Combine(sPath, Consts.Files.SearchService);

          ExecuteProcess("net", "stop \"" + Consts.SageSearch.ServiceName + "\"", false, true, false);
          sController = GetService(servername, Consts.SageSearch.ServiceName);
          if (sController != null)
          {
            DateTime sDate = DateTime.Now.AddMinutes(1);
            while (sController.Status == ServiceControllerStatus.Running)
            {
              sController.Refresh();
              if (DateTime.Now >= sDate)
              {
                sError = string.Format("No se ha podido detener {0}. Revise la instalación del servicio.", Consts.SageSearch.ServiceName);
                StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Install, 0, sError, false);
                break;
              }
            }
          }
          sController = null;

          ExecuteProcess(sPathDotNetInstall, "/u \"" + fileService + "\"", false, true, false);

          Sage.Zip.SageZip zipInstall = new Sage.Zip.SageZip(fileZip);
          int nFilesInstall = zipInstall.GetList();
          // Directory entries are subtracted as in InstallLicenseServer before the extracted count
          // is compared.
          for (int i = nFilesInstall - 1; i >= 0; i--)
          {
            if (zipInstall.Files[i].IsDirectory)
              nFilesInstall--;
          }

          int nFilesInstalled = zipInstall.Extract(sPath, 2, null, null);
          if (nFilesInstalled == 0 || nFilesInstall != nFilesInstalled)
          {
            throw new Exception("No se ha podido instalar el servidor de Sage Search.");
          }

          ExecuteProcess(sPathDotNetInstall, "\"" + fileService + "\"", false, true, false);

          ExecuteProcess("net", "start \"" + Consts.SageSearch.ServiceName + "\"", false, true, false);
          sController = GetService(servername, Consts.SageSearch.ServiceName);
          if (sController != null)
          {
            if (sController.Status != ServiceControllerStatus.Running)
            {
              sError = string.Format("No se ha podido iniciar {0}. Revise la instalación del servicio.", Consts.SageSearch.ServiceName);
              StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Install, 0, sError, false);
            }
          }
          else
          {
            sError = string.Format("No se ha podido instalar {0}.", Consts.SageSearch.ServiceName);
            throw new Exception(sError);
          }
          sController = null;

          StackErrorCollection.AddInformation(
            string.Format("Finalizada instalación servidor de Sage Search en [{0}] puerto [{1}].", servername, port));
        }
        else
        {
          StackErrorCollection.AddInformation(
            "Ya está instalada la versión correcta del servidor de Sage Search.");
        }

        bReturn = true;
      }
      catch (Exception ex)
      {
        sError = string.Format("Instalando servidor de Sage Search en [{0}]. ", servername);
        sError += ex.Message;
        StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, sError, false);
        bReturn = false;
        throw new Exception(ex.Message);
      }
      return bReturn;
    }

    /// <summary>
    /// Builds the licence file path for the first data entry, in the shared folder:
    /// ERP$server$catalog.lic, or ERP$server.lic when that file is missing, with backslashes in the
    /// server name turned into '$'. Server SRV\SQL and catalog DB1 give ERP$SRV$SQL$DB1.lic. The
    /// fallback path is returned whether or not the file exists.
    /// </summary>
    public static string GetLicenseFile()
    {
      Setup.InstallData data = Setup.GetDataElement(0);

      string fileName = Path.Combine(Setup.PathShared.Path,
          string.Format("ERP${0}${1}.lic", NormalizeInstanceName(data.DataSource), data.Catalog));

      if (!File.Exists(fileName))
        fileName = Path.Combine(Setup.PathShared.Path,
          string.Format("ERP${0}.lic", NormalizeInstanceName(data.DataSource)));

      return fileName;
    }
    
    #endregion

    #region ' Validación '

    /// <summary>
    /// Checks the admin password of each entry in Setup.DataList and stops at the first false; an
    /// empty list returns false. A wrong password throws from the per-entry method, and the
    /// exception reaches the caller.
    /// </summary>
    public static bool ValidateUserAdmin()
    {
      bool bReturn = false;

      try
      {
        foreach (Setup.InstallData item in Setup.DataList)
        {
          bReturn = ValidateUserAdmin(item);
          if (!bReturn)
            break;
        }
      }
      catch
      {
        bReturn = false;
        throw;
      }

      return bReturn;
    }
    
    /// <summary>
    /// For an existing database, reads user 1's stored password, decrypts it and compares it
    /// case-sensitively with data.pwdapp, throwing an exception on a mismatch. A new database
    /// passes. A non-zero code from OpenDatabase, or no row for user 1, returns false without an
    /// exception.
    /// </summary>
    public static bool ValidateUserAdmin(Setup.InstallData data)
    {
      bool bReturn = false;
      SqlDataReader dataReader = null;

      try
      {
        if (!data.NewDataBase)
        {
          // Integrated security is used when the entry asks for it or when Setup.ASP is set.
          if (OpenDatabase(ref data.DataAccess, data.DataSource, data.Catalog, Consts.SQLLogins.logic, data.pwdsage, false, (data.Integrated || Setup.ASP)) == 0)
          {
            string sql = "SELECT sysPassword FROM lsysUsuarios WHERE sysUsuario = 1";
            dataReader = data.DataAccess.ExecuteReader(sql);

            if (dataReader.HasRows)
            {
              dataReader.Read();
              string cryptPassword = dataReader[0].ToString();
              string decryptPassword = Sage.License.Common.LogicClass.Crypt.Decrypt(cryptPassword, 42037);

              bReturn = (string.Compare(decryptPassword, data.pwdapp) == 0);
              if (!bReturn)
              {
                throw new Exception(string.Format("La contraseña del usuario administrador de la aplicación para la base de datos [{0}] es incorrecta.", data.Catalog));
              }
            }
          }
          else
          {
            bReturn = false;
          }
        }
        else
        {
          bReturn = true;
        }
      }
      catch
      {
        bReturn = false;
        throw;
      }
      finally
      {
        if (dataReader != null)
        {
          dataReader.Close();
          dataReader.Dispose();
        }
      }

      return bReturn;
    }

    /// <summary>
    /// Runs ValidateIsMurano for each entry in Setup.DataList and stops at the first false; an
    /// empty list returns false. An already converted database throws, and the exception reaches
    /// the caller.
    /// </summary>
    public static bool ValidateIsMurano()
    {
      bool bReturn = false;

      try
      {
        foreach (Setup.InstallData item in Setup.DataList)
        {
          bReturn = ValidateIsMurano(item);
          if (!bReturn)
            break;
        }
      }
      catch
      {
        bReturn = false;
        throw;
      }

      return bReturn;
    }

    /// <summary>
    /// Recreates the validation procedure on an existing database and runs it. If it returns a row,
    /// the marker written by DoConversionSP's marker branch is present, and an exception saying the
    /// database is already converted is thrown. A new database passes, and a non-zero code from
    /// OpenDatabase returns false. The procedure stays in the database until DoConversionSP_Done
    /// drops it.
    /// </summary>
    public static bool ValidateIsMurano(Setup.InstallData data)
    {
      bool bReturn = false;
      SqlDataReader dataReader = null;

      try
      {
        if (!data.NewDataBase)
        {
          if (OpenDatabase(ref data.DataAccess, data.DataSource, data.Catalog, Consts.SQLLogins.logic, data.pwdsage, false, (data.Integrated || Setup.ASP)) == 0)
          {
            // CREA LA VALIDACIÓN DE LA BASE DE DATOS
            StringBuilder sbSQL = new StringBuilder();

            sbSQL.AppendLine("IF EXISTS (select name from sysobjects where xtype = 'P' and name = '" + ValidationProcedureName + "')");
            sbSQL.AppendLine("  DROP PROCEDURE " + ValidationProcedureName);
            data.DataAccess.ExecuteNonQuery(sbSQL.ToString());

            sbSQL = new StringBuilder();
            sbSQL.AppendLine("CREATE PROCEDURE [dbo].[" + ValidationProcedureName + "]");
            sbSQL.AppendLine("WITH ENCRYPTION");
            sbSQL.AppendLine("AS");
            sbSQL.AppendLine("  SELECT sysContenidoIni FROM lsysIni WHERE sysUsuario = 0");
            sbSQL.AppendLine("  AND sysGrupo = 0 AND sysFicheroIni = 'CONFIGURACION'");
            sbSQL.AppendLine("  AND sysSeccion = 'OrdenAlternativo' AND sysItem = 'Numerico'");
            data.DataAccess.ExecuteNonQuery(sbSQL.ToString());

            dataReader = data.DataAccess.ExecuteStoreProcedure(ValidationProcedureName, null, true);

            // Any row counts, whatever sysContenidoIni holds.
            if (dataReader != null && dataReader.HasRows)
            {
              throw new Exception(string.Format("La base de datos [{0}] ya ha sido convertida a {1}.", data.Catalog, Consts.ProductName.Current));
            }
            bReturn = true;
          }
          else
          {
            bReturn = false;
          }
        }
        else
        {
          bReturn = true;
        }
      }
      catch
      {
        bReturn = false;
        throw;
      }
      finally
      {
        if (dataReader != null)
        {
          dataReader.Close();
          dataReader.Dispose();
        }
      }

      return bReturn;
    }

    /// <summary>
    /// Requires every database in Setup.DataList to report at least Consts.Requires.Version in
    /// lsysIni. Returns true, or throws naming the first catalog that is too old; an empty list
    /// returns true.
    /// </summary>
    public static bool ValidateVersionInstalled()
    {
      bool bReturn = false;

      try
      {
        string vAux;
        Version v;

        foreach (Setup.InstallData item in Setup.DataList)
        {
          vAux = LoadVersionInstalled(item);
          // A missing value becomes "0.0" and fails any non-zero requirement. "06.00.000" parses
          // as 6.0.0 and passes a requirement of "6.0", because a missing build part ranks below
          // 0.
          if (string.IsNullOrEmpty(vAux))
            vAux = "0.0";
          v = new Version(vAux);
          if (v.CompareTo(new Version(Consts.Requires.Version)) < 0)
            throw new Exception(string.Format("Se requiere tener instalada la versión {0} en la base de datos [{1}].", Consts.Requires.Version, item.Catalog));
        }

        bReturn = true;
      }
      catch
      {
        bReturn = false;
        throw;
      }

      return bReturn;
    }

    /// <summary>
    /// Reads VersionActual from the General/InstalarVersion section of lsysIni for an existing
    /// database. Returns an empty string for a new database, a failed OpenDatabase, a missing row
    /// or an error; an error is also logged, and shown unless the run is silent.
    /// </summary>
    public static string LoadVersionInstalled(Setup.InstallData data)
    {
      string sVersion = "";
      SqlDataReader dataReader = null;

      try
      {
        if (!data.NewDataBase)
        {
          if (OpenDatabase(ref data.DataAccess, data.DataSource, data.Catalog, Consts.SQLLogins.logic, data.pwdsage, false, (data.Integrated || Setup.ASP)) == 0)
          {
            string sql = "SELECT sysContenidoIni FROM lsysIni WHERE sysUsuario = 0 AND sysGrupo = 0 AND sysFicheroIni = 'General' AND sysSeccion = 'InstalarVersion' AND sysItem = 'VersionActual'";
            dataReader = data.DataAccess.ExecuteReader(sql);

            if (dataReader != null && dataReader.HasRows)
            {
              dataReader.Read();
              sVersion = dataReader.GetValue(0).ToString();
            }
          }
        }
      }
      catch (Exception ex)
      {
        string strMessage = "Obtener versiones BBDD. " + ex.Message;
        StackErrorCollection.AddError(Setup.InstallProcessEnum.Verificate, 0, strMessage, !Setup.SilentMode);
      }
      finally
      {
        if (dataReader != null)
        {
          dataReader.Close();
          dataReader.Dispose();
        }
      }

      return sVersion;
    }
    
    #endregion
  }
}
