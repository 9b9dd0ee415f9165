// Sustituto de Sage.Registry.Tools de Sage.Registry.dll (no disponible). El registro global y el
// de cada usuario se guardan como ficheros XML en la carpeta de este ensamblado
// (GetRegistryDefaultPath): SageRegistry.xml y SageRegistry.<usuario>.xml. Sólo hacen trabajo
// real los miembros que usan el programa y Config.GetTools; el resto no se admite.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;

namespace Sage.Registry
{
	public class Tools : ITools
	{
		private string _registryFile;

		public string RegistryFile
		{
			get { return _registryFile ?? Path.Combine(GetRegistryDefaultPath(), "SageRegistry.xml"); }
			set { _registryFile = value; }
		}

		public string UserName
		{
			get { return Environment.UserName; }
		}

		public object[] InheritConfig { get; set; }

		public string GetRegistryDefaultPath()
		{
			return Path.GetDirectoryName(typeof(Tools).Assembly.Location);
		}

		public ISageRegistry LoadRegistry()
		{
			SageRegistry registry = new SageRegistry { FileName = RegistryFile };
			XElement root = File.Exists(registry.FileName) ? XElement.Load(registry.FileName) : new XElement("Registry");
			Read(root, registry);
			Read(root.Element("Connection"), registry.Global.Connection);
			Read(root.Element("License"), registry.Global.License);
			Read(root.Element("Paths"), registry.Global.Paths);
			if (root.Element("Search") != null)
				Read(root.Element("Search"), registry.Global.Search = new SageRegistrySearch());
			List<ISageRegistryApplications> applications = new List<ISageRegistryApplications>();
			foreach (XElement item in root.Elements("Application"))
			{
				SageRegistryApplications application = new SageRegistryApplications();
				Read(item, application);
				applications.Add(application);
			}
			registry.Global.Applications = applications.ToArray();
			return registry;
		}

		public ISageRegistryUser LoadRegistryUser(ISageRegistry registry, string userID)
		{
			SageRegistryUser user = new SageRegistryUser { UserName = userID, Registry = registry };
			user.FileName = Path.Combine(Path.GetDirectoryName(RegistryFile), "SageRegistry." + userID + ".xml");
			XElement root = File.Exists(user.FileName) ? XElement.Load(user.FileName) : new XElement("User");
			Read(root, user);
			Read(root.Element("Connection"), user.Connection);
			return user;
		}

		public void SaveRegistryGlobal(ISageRegistry registry)
		{
			XElement root = Write("Registry", registry);
			root.Add(Write("Connection", registry.Global.Connection), Write("License", registry.Global.License), Write("Paths", registry.Global.Paths));
			if (registry.Global.Search != null)
				root.Add(Write("Search", registry.Global.Search));
			foreach (ISageRegistryApplications application in registry.Global.Applications)
				root.Add(Write("Application", application));
			root.Save(RegistryFile);
		}

		public void SaveRegistryUser(ISageRegistryUser registryUser)
		{
			XElement root = Write("User", registryUser);
			root.Add(Write("Connection", registryUser.Connection));
			root.Save(registryUser.FileName);
		}

		public IProcessInfo[] GetProcesses(string path, bool wmi = true, bool allSessions = false)
		{
			List<IProcessInfo> list = new List<IProcessInfo>();
			string folder = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			foreach (Process process in Process.GetProcesses())
			{
				try
				{
					string fileName = process.MainModule.FileName;
					if (fileName.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
						list.Add(new ProcessInfo(process, fileName));
				}
				catch
				{}
			}
			return list.ToArray();
		}

		// Guarda como atributos las propiedades de texto y números del objeto
		private static XElement Write(string name, object o)
		{
			XElement element = new XElement(name);
			foreach (System.Reflection.PropertyInfo property in o.GetType().GetProperties())
			{
				object value = property.CanWrite && property.Name != "FileName" && (property.PropertyType == typeof(string) || property.PropertyType == typeof(int)) ? property.GetValue(o, null) : null;
				if (value != null)
					element.SetAttributeValue(property.Name, value);
			}
			return element;
		}

		// Los valores de texto que el fichero no tiene se leen vacíos, nunca null
		private static void Read(XElement element, object o)
		{
			foreach (System.Reflection.PropertyInfo property in o.GetType().GetProperties())
			{
				if (property.CanWrite && property.PropertyType == typeof(string) && property.GetValue(o, null) == null)
					property.SetValue(o, "", null);
			}
			if (element == null)
				return;
			foreach (XAttribute attribute in element.Attributes())
			{
				System.Reflection.PropertyInfo property = o.GetType().GetProperty(attribute.Name.LocalName);
				if (property != null && property.CanWrite)
					property.SetValue(o, Convert.ChangeType(attribute.Value, property.PropertyType), null);
			}
		}

		public string ComputerName { get { throw new NotSupportedException(); } }
		public ISageRegistryUser CreateCurrentUser(ISageRegistry registry) { throw new NotSupportedException(); }
		public ISageRegistryUser CreateUser(ISageRegistry registry, string userID) { throw new NotSupportedException(); }
		public ModeType CreationMode { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public bool ExistFile(string fileName) { throw new NotSupportedException(); }
		public bool ExistPath(string path) { throw new NotSupportedException(); }
		public string[] GetDirectories(string path, string searchPattern, bool includeSubdirectories) { throw new NotSupportedException(); }
		public string[] GetFiles(string path, string searchPattern, bool includeSubdirectories) { throw new NotSupportedException(); }
		public string GetLongPath(string path) { throw new NotSupportedException(); }
		public string GetPathTemp() { throw new NotSupportedException(); }
		public string GetProcessFileName(int id) { throw new NotSupportedException(); }
		public string GetRegistryDefaultFile() { throw new NotSupportedException(); }
		public string GetRegistryDefaultUserPath() { throw new NotSupportedException(); }
		public string GetShortPath(string path) { throw new NotSupportedException(); }
		public bool IsASP() { throw new NotSupportedException(); }
		public bool IsTerminalServer() { throw new NotSupportedException(); }
		public bool IsTerminalServerAppInstallMode() { throw new NotSupportedException(); }
		public bool IsTerminalServerInstalled() { throw new NotSupportedException(); }
		public void KillProcess(int id) { throw new NotSupportedException(); }
		public string RegistryUserFile { get; set; }
		public void SaveRegistry(ISageRegistry registry) { throw new NotSupportedException(); }
		public void ShowConfigurationForm() { throw new NotSupportedException(); }
		public string[] GetSqlServers(bool reload = false) { throw new NotSupportedException(); }
		public string[] GetSqlCatalogs(string serverName, string userName, string password, bool integrated, int defaultTimeout = 120) { throw new NotSupportedException(); }
		public int IsAssemblyRegistered(string progID) { throw new NotSupportedException(); }
		public string GetGlobalConnectionString(string applicationName = "", int connectionTimeout = 15, string workstationID = "") { throw new NotSupportedException(); }
		public string GetCurrentUserConnectionString(string applicationName = "", int connectionTimeout = 15, string workstationID = "") { throw new NotSupportedException(); }
		public string GetConnectionString(string serverName, string catalog, string applicationName = "", int connectionTimeout = 15, string workstationID = "") { throw new NotSupportedException(); }
		public string LicGetSageInfo(string dataSource, string pathServer, string pathPrograms) { throw new NotSupportedException(); }
		public void LicSaveSageInfo(string dataSource, string password, string pathServer, string pathPrograms, string module) { throw new NotSupportedException(); }
		public string[] LicGetSageInfo2(string dataSource, string pathServer, string pathPrograms) { throw new NotSupportedException(); }
		public void LicSaveSageInfo2(string dataSource, string password, string pathServer, string pathPrograms, string module, string loginName = "logic") { throw new NotSupportedException(); }
		public void RestoreApplications(ISageRegistry registry, ISageRegistryUser registryUser) { throw new NotSupportedException(); }
		public void TraceEvent(string source, TraceEventTypeEnum severity, int id, string message) { throw new NotSupportedException(); }
		public string LicGetModuleLicense(string serverName, int port) { throw new NotSupportedException(); }
		public string[] GetDataInfo(string dataSource, string pathServer, bool force = true, string serverName = "", int port = -1) { throw new NotSupportedException(); }
		public void SaveDataInfo(string dataSource, string loginName, string password, string module, string pathServer = "", string userName = "", string computerName = "", string sessionGuid = "", string oldPassword = "", string serverName = "", int port = -1) { throw new NotSupportedException(); }
		public bool IsAzureEnvironment() { throw new NotSupportedException(); }
		public ICrypt GetCrypt() { throw new NotSupportedException(); }
		public IERPLic GetERPLic() { throw new NotSupportedException(); }
		public ISessions GetSessions(string path, int processID = -1) { throw new NotSupportedException(); }
		public bool PreserveRegistry { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public void ShowProgressForm(string message) { throw new NotSupportedException(); }
		public void HideProgressForm() { throw new NotSupportedException(); }
		public bool SaveAsync { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public bool IsEnableUAC() { throw new NotSupportedException(); }
		public bool IsEnableVirtualization() { throw new NotSupportedException(); }
		public bool IsRunAsAdministrator() { throw new NotSupportedException(); }
		public void SetRemoteProvider(ISageRegistry registry, ISageRegistryUser user = null) { throw new NotSupportedException(); }
		public void ShowConfigurationForm2(string permission = "") { throw new NotSupportedException(); }
		public RemoteServiceStatus StartService(string serviceName, int wait = 0, string remoteServer = "", int remotePort = 0) { throw new NotSupportedException(); }
		public RemoteServiceStatus StopService(string serviceName, int wait = 0, string remoteServer = "", int remotePort = 0) { throw new NotSupportedException(); }
		public RemoteServiceStatus RestartService(string serviceName, int wait = 0, string remoteServer = "", int remotePort = 0) { throw new NotSupportedException(); }
	}

	public class ProcessInfo : IProcessInfo
	{
		public ProcessInfo(Process process, string fileName)
		{
			FileName = fileName;
			Id = process.Id;
			ProcessName = process.ProcessName;
			StartTime = process.StartTime;
		}

		public string FileName { get; private set; }
		public int Id { get; private set; }
		public string ProcessName { get; private set; }
		public DateTime StartTime { get; private set; }
		public IntPtr Handle { get { throw new NotSupportedException(); } }
		public IntPtr MainWindowHandle { get { throw new NotSupportedException(); } }
		public string MainWindowTitle { get { throw new NotSupportedException(); } }
		public bool Responding { get { throw new NotSupportedException(); } }
		public int SessionId { get { throw new NotSupportedException(); } }
		public int CompareStartTime(IProcessInfo process) { throw new NotSupportedException(); }
	}
}
