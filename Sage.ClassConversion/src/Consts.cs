/*
 * Collects the setup's fixed names and numbers as nested classes of constants: product and file
 * names, folder names, service ports and names, SQL database and login names, SQL timeouts, result
 * codes and registration macros. The Current properties fix which product is active. Paths builds
 * folder paths below the installation folder. SQLSystemDatabases checks a catalog name against the
 * server's built-in databases.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Sage.ClassConversion
{
	class Consts
	{
		internal class ProductName
		{
			internal const string LogicClass = "Logic Class";
			internal const string ClassExpress = "Class Express";
			internal const string Murano = "Sage Murano";
			internal const string Despachos = "Sage Despachos";
			/// <summary>
			/// Returns one fixed product name; Files.Current likewise returns one fixed executable
			/// name, and the two getters should name the same product.
			/// </summary>
			internal static string Current 
			{
				get 
				{ 
					return Murano;
				}
			}
		}
		
		internal class Files
		{
			internal const string LogicClass = "Logic.exe";
			internal const string Murano = "Murano.exe";
            internal const string MuranoTray = "MuranoTray.exe";
            internal const string Despachos = "Despachos.exe";
            internal const string DespachosTray = "DespachosTray.exe";
			/// <summary>
			/// DLL file names listed alongside the executable constants above, one for each of the
			/// five executables.
			/// </summary>
			internal const string HiddenLogicClass = "sgPlatformL.dll";
			internal const string HiddenMurano = "sgPlatformM.dll";
		    internal const string HiddenMuranoTray = "sgTrayM.dll";
            internal const string HiddenDespachos = "sgPlatformD.dll";
            internal const string HiddenDespachosTray = "sgTrayD.dll";
			internal const string InstalarClassCfg= "InstalarClass.cfg";
			internal const string InstalarMuranoCfg = "InstalarMurano.cfg";
            internal const string InstalarDespachosCfg = "InstalarMurano.cfg";
			internal const string InstalarCfg = "Instalar.cfg";            
			internal const string ContentsTxt = "contents.txt";
			internal const string LicenseService = "Sage.LicService.exe";
			internal const string LicenseServiceZip = "SageLicService.zip";
			internal const string SearchService = "Sage.Search.Service.exe";
			internal const string SearchServiceZip = "SageSearchService.zip";
			internal const string FilesZip = "Files.zip";

			internal static string Current 
			{
				get 
				{ 
					return Murano;
				}
			}
		}
		
		internal class Requires
		{
			internal const string Version = "07.00.000";
			internal const string VersionMaster = "07.00.000";
			internal const double Duration = 1.5;
			/// <summary>
			/// Value in minutes, kept longer than the default in case reconnecting to the database
			/// is slow.
			/// </summary>
			internal const int DurationSQL = 30;	// In case it takes long to reconnect to the database
		}

		internal class Paths
		{
			internal const string Instala = "Instala";
			internal const string NewInstala = "Installation";
			internal const string Licenses = "Claves";
			internal const string Master = "Master";
			internal const string Update = "Update";
			internal const string Requirements = "Requirements";
			internal const string Util = "UTIL";
			internal const string Docs = "DOCS";
			internal const string Entorno = "Entorno";

			/// <summary>
			/// Gives a relative path, "Installation\Master" on Windows; callers must combine it
			/// with a root folder to get an absolute path.
			/// </summary>
			internal static string GetMaster()
			{
				return System.IO.Path.Combine(NewInstala, Master);
			}

			internal static string GetUpdate()
			{
				return System.IO.Path.Combine(NewInstala, Update);
			}

			internal static string GetRequirements()
			{
				return System.IO.Path.Combine(NewInstala, Requirements);
			}
		}

		internal class License
		{
			/// <summary>
			/// Ports are kept as strings, not integers.
			/// </summary>
			internal const string Port = "8888";
			internal const string ServiceName = "Sage License Service";
		}

		internal class SageSearch
		{
			internal const string Port = "9990";
			internal const string ServiceName = "Sage Search Service";
		}

		internal class SQLSystemDatabases
		{
			internal const string Master = "master";
			internal const string Model = "model";
			internal const string Msdb = "msdb";
			internal const string Tempdb = "tempdb";
			internal const string Distribution = "distribution";
			internal static bool IsSystemDatabase(string catalog)
			{
				// The ignore-case flag makes "MASTER" or "TempDB" match; a null catalog compares
				// below every name, so it returns false.
				return string.Compare(catalog, Consts.SQLSystemDatabases.Master, true) == 0
					|| string.Compare(catalog, Consts.SQLSystemDatabases.Model, true) == 0
					|| string.Compare(catalog, Consts.SQLSystemDatabases.Msdb, true) == 0
					|| string.Compare(catalog, Consts.SQLSystemDatabases.Tempdb, true) == 0
					|| string.Compare(catalog, Consts.SQLSystemDatabases.Distribution, true) == 0;
			}
			/// <summary>
			/// A hand-written copy of the five constants above, to be updated whenever that set
			/// changes.
			/// </summary>
			internal static string List()
			{
				return "master, model, msdb, tempdb, distribution";
			}
		}

		internal class SQLUserDatabases
		{
            internal const string Data = "SSGEData";
            internal const string Demo = "SSGEDemo";
		}

		internal class SQLLogins
		{
			internal const string sa = "sa";
			internal const string logic = "logic";
		}

		internal class SQLProperties
		{
			internal const string Provider = "SQLOLEDB";
			internal const int ConnectionTimeout = 300;
			internal const int DefaultTimeout = 30;
			/// <summary>
			/// MaxTimeout is exactly twice Timeout (21600 = 2 × 10800).
			/// </summary>
			internal const int Timeout = 10800;
			internal const int MaxTimeout = 21600;
		}
		/// <summary>
		/// Result codes of the SQL checks: 0 or above is a usable connection.
		/// </summary>
		internal enum SQLError
		{
			SQLOkWithWarning = 1,
			SQLOk = 0,
			SQLServerClientProviderErr = -1,
			SQLInvalidServerDatabase = -2,
			SQLInvalidLoginPassword = -3,
			SQLDatabaseAlreadyExists = -4,
			SQLConnection = -5,
			SQLWrongConfiguration = -6
		}
		/// <summary>
		/// Code page of the files shared with the older programs.
		/// </summary>
		internal const int LocalEncoding = 1252;
		/// <summary>
		/// Letters a catalog name may not end with.
		/// </summary>
		internal const string SQLSufixDatabase = "Demo";
		internal class MacroRegister
		{
			/// <summary>
			/// Each token includes its dollar sign and parentheses, so comparisons must use the
			/// full $(NAME) text.
			/// </summary>
			internal const string DllSelfRegister = "$(DLLSELFREGISTER)";
			internal const string NetDllSelfRegister = "$(NETDLLSELFREGISTER)";
			internal const string ExeSelfRegister = "$(EXESELFREGISTER)";
			internal const string TlbRegister = "$(TLBREGISTER)";
			internal const string RemoteRegister = "$(REMOTE)";
			internal const string VblRegister = "$(VBLREGISTER)";
		}
	}
}
