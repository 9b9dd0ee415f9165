// Sustituto de los objetos del registro de instalación de Sage.Registry.dll (no disponible):
// llevan los valores que el programa lee y escribe; el resto de miembros de las interfaces no
// se usa aquí.
using System;
using System.Collections.Generic;

namespace Sage.Registry
{
	public class SageRegistry : ISageRegistry
	{
		public string Name { get; set; }
		public string Version { get; set; }
		public ISageRegistryGlobal Global { get; set; } = new SageRegistryGlobal();
		public ISageRegistryLocal Local { get; set; }
		public DateTime LastWriteTime { get; set; }
		public ModeType Mode { get; set; }
		public string FileName { get; set; }
		public IRemoteConnection RemoteConnection { get { return null; } }
		public void Copy(ISageRegistry o) { throw new NotSupportedException(); }
		public bool HasChange() { throw new NotSupportedException(); }
		public void Updated() { throw new NotSupportedException(); }
		public bool HasFileChanged() { throw new NotSupportedException(); }
	}

	public class SageRegistryGlobal : ISageRegistryGlobal
	{
		public ISageRegistryConnection Connection { get; set; } = new SageRegistryConnection();
		public ISageRegistryLicense License { get; set; } = new SageRegistryLicense();
		public ISageRegistrySearch Search { get; set; }
		public ISageRegistryPaths Paths { get; set; } = new SageRegistryPaths();
		public ISageRegistryApplications[] Applications { get; set; } = new ISageRegistryApplications[0];
		public ISageRegistrySageAPI SageAPI { get; set; }
		public ISageRegistryASP ASP { get; set; }
		public ISageRegistrySageID SageID { get; set; }
		public ISageRegistryInstall Install { get; set; }
		public ISageRegistryLiveUpdate LiveUpdate { get; set; }
		public ISageRegistryPlatform Platform { get; set; }
		public ISageRegistryScheduler Scheduler { get; set; }
		public ISageRegistry Registry { get { return null; } }
		public ISageRegistryApplications AddApplication(string name, string version) { throw new NotSupportedException(); }
		public void Copy(ISageRegistryGlobal o) { throw new NotSupportedException(); }
		public ISageRegistryApplications GetApplication(string name) { throw new NotSupportedException(); }
		public bool HasChange() { throw new NotSupportedException(); }
		public ISageRegistryApplications[] SortedApplications(string sortExpression) { throw new NotSupportedException(); }
		public void Updated() { throw new NotSupportedException(); }
		public void RestoreApplications(ISageRegistryUser registryUser = null) { throw new NotSupportedException(); }
	}

	public class SageRegistryConnection : ISageRegistryConnection
	{
		public string Catalog { get; set; }
		public string DataSource { get; set; }
		public int Integrated { get; set; }
		public string Module { get; set; }
		public string MultipleConnection { get; set; }
		public string Network { get; set; }
		public string Provider { get; set; }
		public string SSPI { get; set; }
		public bool HasSSPI { get { return !string.IsNullOrEmpty(SSPI); } }
		public void Copy(ISageRegistryConnection o) { throw new NotSupportedException(); }
		public string GetValue(string name) { throw new NotSupportedException(); }
		public bool HasChange() { throw new NotSupportedException(); }
		public bool IsNull(string name) { throw new NotSupportedException(); }
		public void SetValue(string name, string value) { throw new NotSupportedException(); }
		public void Updated() { throw new NotSupportedException(); }
		public string GetConnectionString(string serverName = null, string catalog = null, bool integrated = false) { throw new NotSupportedException(); }
	}

	public class SageRegistryLicense : ISageRegistryLicense
	{
		public int IsPortatil { get; set; }
		public int Port { get; set; }
		public int ProcessMethod { get; set; }
		public string Server { get; set; }
		public int Type { get; set; }
		public void Copy(ISageRegistryLicense o) { throw new NotSupportedException(); }
		public bool HasChange() { throw new NotSupportedException(); }
		public void Updated() { throw new NotSupportedException(); }
	}

	public class SageRegistrySearch : ISageRegistrySearch
	{
		public int Port { get; set; }
		public string Server { get; set; }
		public void Copy(ISageRegistrySearch o) { throw new NotSupportedException(); }
		public bool HasChange() { throw new NotSupportedException(); }
		public void Updated() { throw new NotSupportedException(); }
	}

	public class SageRegistryPaths : ISageRegistryPaths
	{
		public string DefaultPathData { get; set; }
		public string DefaultPathTemp { get; set; }
		public string PathPrograms { get; set; }
		public string PathServer { get; set; }
		public string DefaultPathUser { get; set; }
		public void Copy(ISageRegistryPaths o) { throw new NotSupportedException(); }
		public string GetValue(string name) { throw new NotSupportedException(); }
		public bool HasChange() { throw new NotSupportedException(); }
		public bool IsNull(string name) { throw new NotSupportedException(); }
		public void SetValue(string name, string value) { throw new NotSupportedException(); }
		public void Updated() { throw new NotSupportedException(); }
	}

	public class SageRegistryApplications : ISageRegistryApplications
	{
		public string Name { get; set; }
		public string Version { get; set; }
		public void Copy(ISageRegistryApplications o) { throw new NotSupportedException(); }
		public bool HasChange() { throw new NotSupportedException(); }
		public void Updated() { throw new NotSupportedException(); }
		public bool Compare(ISageRegistryApplications o) { throw new NotSupportedException(); }
	}

	public class SageRegistryUser : ISageRegistryUser
	{
		public string UserName { get; set; }
		public string PathServer { get; set; }
		public string PathTemp { get; set; }
		public ISageRegistryConnection Connection { get; set; } = new SageRegistryConnection();
		public string CommandLine { get; set; }
		public string Id { get; set; }
		public ISageRegistryLogins[] Logins { get; set; }
		public bool LowResolutionCounter { get; set; }
		public string TraceFile { get; set; }
		public string TraceMode { get; set; }
		public string WorkstationID { get; set; }
		public ISageRegistry Registry { get; set; }
		public string FileName { get; set; }
		public string PathUser { get; set; }
		public void Updated() { throw new NotSupportedException(); }
		public ISageRegistryLogins AddLogin(string dataSource, string catalog, string date) { throw new NotSupportedException(); }
		public void Copy(ISageRegistryUser o) { throw new NotSupportedException(); }
		public ISageRegistryLogins GetLogin(string dataSource, string catalog) { throw new NotSupportedException(); }
		public string[] GetLoginCatalog(string dataSource, string sortExpression) { throw new NotSupportedException(); }
		public string[] GetLoginDataSource(string sortExpression) { throw new NotSupportedException(); }
		public int GetLoginIndex(string dataSource, string catalog) { throw new NotSupportedException(); }
		public string GetValue(string name) { throw new NotSupportedException(); }
		public bool HasChange() { throw new NotSupportedException(); }
		public bool IsNull(string name) { throw new NotSupportedException(); }
		public void SetValue(string name, string value) { throw new NotSupportedException(); }
		public ISageRegistryLogins[] SortedLogins(string sortExpression) { throw new NotSupportedException(); }
		public bool HasFileChanged() { throw new NotSupportedException(); }
	}
}
