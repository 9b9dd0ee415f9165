/*
 * Declares the main COM-visible service contract and the enums it uses. It covers registry and
 * user settings load and save, file and process queries, SQL Server discovery and connection
 * strings, licence and data info calls, Windows service control, and forms. Several methods create
 * or return the other registry interfaces, which ties them together.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Sage.Registry
{
    /// <summary>
    /// Because the interface is dual, early-bound clients call members by vtable slot in
    /// declaration order and late-bound clients call them by name, so members must not be reordered
    /// or renamed, only appended.
    /// </summary>
    [ComVisible(true)]
    [Guid("4F7517A7-5B87-4D10-9128-A4E8A1991640")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ITools
    {
        string ComputerName { get; }
        ISageRegistryUser CreateCurrentUser(ISageRegistry registry);
        ISageRegistryUser CreateUser(ISageRegistry registry, string userID);
        ModeType CreationMode { get; set; }
        bool ExistFile(string fileName);
        bool ExistPath(string path);
        string[] GetDirectories(string path, string searchPattern, bool includeSubdirectories);
        string[] GetFiles(string path, string searchPattern, bool includeSubdirectories);
        string GetLongPath(string path);
        string GetPathTemp();
        /// <summary>
        /// Optional defaults such as wmi = true are compiled into each C# caller, so changing one
        /// here does not affect callers that are already built.
        /// </summary>
        IProcessInfo[] GetProcesses(string path, bool wmi = true, bool allSessions = false);
        string GetProcessFileName(Int32 id);
        string GetRegistryDefaultFile();
        string GetRegistryDefaultPath();
        string GetRegistryDefaultUserPath();
        string GetShortPath(string path);
        Boolean IsASP();
        Boolean IsTerminalServer();
        Boolean IsTerminalServerAppInstallMode();
        Boolean IsTerminalServerInstalled();
        void KillProcess(int id);
        ISageRegistry LoadRegistry();
        ISageRegistryUser LoadRegistryUser(ISageRegistry registry, string userID); 
        string RegistryFile { get; set; }
        string RegistryUserFile { get; set; }
        void SaveRegistry(ISageRegistry registry);
        void SaveRegistryGlobal(ISageRegistry registry);
        void SaveRegistryUser(ISageRegistryUser registryUser); 
        void ShowConfigurationForm();
        string UserName { get; }
        string[] GetSqlServers(bool reload = false);
        string[] GetSqlCatalogs(string serverName, string userName, string password, bool integrated, int defaultTimeout = 120);
        int IsAssemblyRegistered(string progID);

        /// <summary>
        /// The three connection-string builders share applicationName, connectionTimeout and
        /// workstationID defaults; only GetConnectionString receives a server and catalog
        /// explicitly.
        /// </summary>
        string GetGlobalConnectionString(string applicationName = "", int connectionTimeout = 15, string workstationID = "");
        string GetCurrentUserConnectionString(string applicationName = "", int connectionTimeout = 15, string workstationID = "");
        string GetConnectionString(string serverName, string catalog, string applicationName = "", int connectionTimeout = 15, string workstationID = "");
        /// <summary>
        /// Each licence query has a second variant that returns string[] instead of one string, and
        /// the second save variant adds loginName with its own default.
        /// </summary>
        string LicGetSageInfo(string dataSource, string pathServer, string pathPrograms);
        void LicSaveSageInfo(string dataSource, string password, string pathServer, string pathPrograms, string module);
        string[] LicGetSageInfo2(string dataSource, string pathServer, string pathPrograms);
        void LicSaveSageInfo2(string dataSource, string password, string pathServer, string pathPrograms, string module, string loginName = "logic");
        void RestoreApplications(ISageRegistry registry, ISageRegistryUser registryUser);
        void TraceEvent(string source, TraceEventTypeEnum severity, int id, string message);
        string LicGetModuleLicense(string serverName, int port);
        string[] GetDataInfo(string dataSource, string pathServer, bool force = true, string serverName = "", int port = -1);
        /// <summary>
        /// Every parameter after module is optional, with strings defaulting to empty and port to
        /// -1, which matches GetDataInfo's serverName and port defaults.
        /// </summary>
        void SaveDataInfo(
            string dataSource,
            string loginName,
            string password,
            string module,
            string pathServer = "",
            string userName = "",
            string computerName = "",
            string sessionGuid = "",
            string oldPassword = "",
            string serverName = "",
            int port = -1
        );
        bool IsAzureEnvironment();

        ICrypt GetCrypt();
        IERPLic GetERPLic();
        /// <summary>
        /// An object array is marshalled to COM as a SAFEARRAY of VARIANTs.
        /// </summary>
        object[] InheritConfig { get; set; }
        ISessions GetSessions(string path, int processID = -1);
        Boolean PreserveRegistry { get; set; }
        void ShowProgressForm(string message);
        void HideProgressForm();
        Boolean SaveAsync { get; set; }
        bool IsEnableUAC();
        bool IsEnableVirtualization();
        bool IsRunAsAdministrator();
        void SetRemoteProvider(ISageRegistry registry, ISageRegistryUser user = null);
        void ShowConfigurationForm2(string permission = "");

        /// <summary>
        /// All three service methods share one signature and report a RemoteServiceStatus;
        /// remoteServer and remotePort default to empty and zero.
        /// </summary>
        RemoteServiceStatus StartService(string serviceName, int wait = 0, string remoteServer = "", int remotePort = 0);
        RemoteServiceStatus StopService(string serviceName, int wait = 0, string remoteServer = "", int remotePort = 0);
        RemoteServiceStatus RestartService(string serviceName, int wait = 0, string remoteServer = "", int remotePort = 0);
    }
    /// <summary>
    /// The values are implicit, UniqueFile 0 and MultipleFiles 1, and these are the numbers COM
    /// clients see for CreationMode.
    /// </summary>
    [ComVisible(true)]
    public enum ModeType
    {
        UniqueFile,
        MultipleFiles
    }



    /// <summary>
    /// ComVisible(false) leaves this enum out of the COM type library, so only .NET code can use
    /// it.
    /// </summary>
    [ComVisible(false)]
    public enum ProcessAsyncState
    {
        Unstarted,
        Running,
        Cancelled,
        Aborted,
        Stopped,
        Waiting
    }



    /// <summary>
    /// The values equal those of the System.Diagnostics.TraceEventType members with the same names,
    /// so an int cast between the two keeps its meaning.
    /// </summary>
    [ComVisible(true)]
    public enum TraceEventTypeEnum
    {
        Critical = 1,
        Error = 2,
        Warning = 4,
        Information = 8,
        Verbose = 16,
    }
    /// <summary>
    /// The explicit numbers keep each member's meaning for COM clients that pass integers, even if
    /// the members are reordered.
    /// </summary>
    [ComVisible(true)]
    public enum ServiceNames
    {
        License = 0,
        Search = 1,
        Scheduler = 2,
        LiveUpdate = 3,
        API = 4,
        SageID = 5
    }

    /// <summary>
    /// Values 1 to 7 equal the System.ServiceProcess.ServiceControllerStatus members of the same
    /// names, while NotInstalled = 0 has no counterpart there. The Description attributes hold
    /// display text that System.ComponentModel can read.
    /// </summary>
    [ComVisible(true)]
    public enum RemoteServiceStatus
    {
        [Description("No detectado")]
        NotInstalled = 0,
        
        [Description("Detenido")]
        Stopped = 1,

        [Description("Iniciando")]
        StartPending = 2,

        [Description("Deteniendo")]
        StopPending = 3,

        [Description("En ejecución")]
        Running = 4,

        [Description("Reanudando")]
        ContinuePending = 5,

        [Description("Pausando")]
        PausePending = 6,

        [Description("Pausado")]
        Paused = 7
    }
}
