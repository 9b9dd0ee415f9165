/*
 * Describes, as classes for XmlSerializer, an XML document whose root element is named
 * Configuration. The root holds application name and version attributes, a BootStrap element with
 * a list of Requirements, and a Setup element. Setup nests paths, sizes, install flags, messages,
 * shortcuts and optional sections. Each class has a public parameterless constructor, which
 * XmlSerializer needs to build objects when reading. The other constructors fill fields when a
 * document is built in code. Numbers and booleans passed to them are stored as strings, so every
 * value in the XML stays plain text.
 */
using System;
using System.Xml.Serialization;
using System.Globalization;
using System.IO;

namespace Sage.ClassConversion
{
	/// <summary>
	/// The root element name comes from this attribute, not from the class name, so renaming the
	/// class does not change the XML.
	/// </summary>
	[XmlRoot("Configuration", IsNullable=false)]
	public class ConfigurationCfg
	{
		[XmlAttribute("AppName")]
		public string AppName;
		[XmlAttribute("ExeName")]
		public string ExeName;
		[XmlAttribute("Version")]
		public string Version;
		[XmlAttribute("Master")]
		public string Master;
		[XmlAttribute("VersionMaster")]
		public string VersionMaster;
		[XmlAttribute("VersionMinima")]
		public string VersionMinima;
		[XmlElement("BootStrap")]
		public ConfigurationCfgBootStrap BootStrap;
		[XmlElement("Setup")]
		public ConfigurationCfgSetup Setup;
		
		/// <summary>
		/// Leaves every field null; XmlSerializer uses this constructor and then sets the fields
		/// from the XML.
		/// </summary>
		public ConfigurationCfg(){}

		public ConfigurationCfg(string sAppName, string sExeName, string sVersion,
			string sMaster, string sVersionMaster, string sVersionMinima, ConfigurationCfgBootStrap oBootStrap, ConfigurationCfgSetup oSetup)
		{
			AppName = sAppName; 
			ExeName = sExeName; 
			Version = sVersion; 
			Master = sMaster; 
			VersionMaster = sVersionMaster; 
			VersionMinima = sVersionMinima;
			BootStrap = oBootStrap;
			Setup = oSetup;
		}
	}
	
	public class ConfigurationCfgBootStrap
	{
		[XmlAttribute("Version")]
		public string Version;
		/// <summary>
		/// Written as a Requirements wrapper element with one Requirement child per array entry; a
		/// null array writes no wrapper at all.
		/// </summary>
		[XmlArray("Requirements"),XmlArrayItem("Requirement")]
		public Requirement[] Requirement;

		public ConfigurationCfgBootStrap(){}

		public ConfigurationCfgBootStrap( string sVersion, Requirement[] oRequirement)
		{
			Version= sVersion;
			this.Requirement = oRequirement;
		}
	}

	public class Requirement
	{
		[XmlAttribute("Name")]
		public string Name;
		[XmlAttribute("Version")]
		public string Version;
		/// <summary>
		/// Kept as raw text; nothing here parses it into a boolean.
		/// </summary>
		[XmlAttribute("Instalable")]
		public string Instalable;
		/// <summary>
		/// These three are child elements rather than attributes, so each architecture's value is
		/// element text under Requirement.
		/// </summary>
		[XmlElement("x86")]
		public string x86;
		[XmlElement("x64")]
		public string x64;
		[XmlElement("x86W2K3SP1")]
		public string x86W2K3SP1;
		
		public Requirement(){}

		public Requirement(string sName, string sVersion, string sInstalable, string sx86, string sx64, string sx86W2K3SP1)
		{
			Name = sName; 
			Version = sVersion; 
			Instalable = sInstalable; 
			this.x86 = sx86; 
			this.x64 = sx64; 
			this.x86W2K3SP1 = sx86W2K3SP1;
		}
	}

	public class ConfigurationCfgSetup
	{
		[XmlArray("Shortcuts"),XmlArrayItem("Shortcut")]
		public ConfigurationCfgShortcut[] Shortcut;
		[XmlElement("Paths")]
		public ConfigurationCfgPaths Paths;
		[XmlElement("PathSizes")]
		public ConfigurationCfgPathSizes PathSizes;
		[XmlElement("ASP")]
		public ConfigurationCfgASP ASP;
		[XmlElement("Tema")]
		public string Tema;
		[XmlElement("LicenseType")]
		public string LicenseType;
		[XmlElement("Master")]
		public ConfigurationCfgMaster Master;
		[XmlElement("Demo")]
		public ConfigurationCfgDemo Demo;
		[XmlElement("OnlineDocument")]
		public ConfigurationCfgOnlineDocument OnlineDocument;
		[XmlElement("Express")]
		public ConfigurationCfgExpress Express;
		[XmlElement("MailLog")]
		public ConfigurationCfgMailLog MailLog;
		/// <summary>
		/// The wrapper is AppMessages and each item is a Messages element, which groups the message
		/// entries of one Apli value.
		/// </summary>
		[XmlArray("AppMessages"),XmlArrayItem("Messages")]
		public ConfigurationCfgMessages[] Messages;
		[XmlElement("EULA")]
		public ConfigurationCfgEULA EULA;


		public ConfigurationCfgSetup(){}

		/// <summary>
		/// Demo, OnlineDocument, Express and EULA are left null by this constructor.
		/// </summary>
		public ConfigurationCfgSetup(ConfigurationCfgPaths oPaths, ConfigurationCfgPathSizes oPathSizes, ConfigurationCfgASP oASP, string sTema, int nLicenseType, ConfigurationCfgMaster oMaster, ConfigurationCfgMailLog oMailLog,
			ConfigurationCfgMessages[] oMessages, ConfigurationCfgShortcut[] oShortcut)
		{
			// LicenseType is an int on the way in but text in the XML; for example, 2 becomes "2".
			Paths = oPaths; PathSizes = oPathSizes; ASP = oASP; Tema = sTema; LicenseType = nLicenseType.ToString(); Master = oMaster; MailLog = oMailLog; Messages = oMessages; Shortcut = oShortcut;
		}
	}

	public class ConfigurationCfgPaths
	{
		[XmlElement("Path")]
		public string Path;
		[XmlElement("PathShared")]
		public string PathShared;
		[XmlElement("PathTemp")]
		public string PathTemp;
		public ConfigurationCfgPaths(){}

		public ConfigurationCfgPaths(string sPath, string sPathShared, string sPathTemp)
		{
			Path = sPath; PathShared = sPathShared; PathTemp= sPathTemp;
		}
	}

	public class ConfigurationCfgMaster
	{
		[XmlElement("ZipName")]
		public string ZipName;
		[XmlElement("Name")]
		public string Name;
		public ConfigurationCfgMaster(){}

		public ConfigurationCfgMaster(string sZipName, string sName)
		{
			ZipName = sZipName; Name = sName;
		}
	}

	public class ConfigurationCfgDemo
	{
		[XmlElement("ZipName")]
		public string ZipName;
		[XmlElement("Name")]
		public string Name;
		public ConfigurationCfgDemo(){}

		public ConfigurationCfgDemo(string sZipName, string sName)
		{
			ZipName = sZipName; Name = sName;
		}
	}
	
	public class ConfigurationCfgPathSizes
	{
		/// <summary>
		/// The XML names Path, PathShared and PathTemp match those in ConfigurationCfgPaths, while
		/// the field names end in Size; only the attribute decides the element name.
		/// </summary>
		[XmlElement("Path")]
		public string PathSize;
		[XmlElement("PathBBDD")]
		public string PathBBDDSize;
		[XmlElement("PathShared")]
		public string PathSharedSize;
		[XmlElement("PathTemp")]
		public string PathTempSize;

		public ConfigurationCfgPathSizes(){}

		public ConfigurationCfgPathSizes(int nPathSize, int nPathBBDDSize, int nPathSharedSize, int nPathTempSize)
		{
			// Each size becomes its decimal text; for example, 500 is stored as "500".
			PathSize = nPathSize.ToString(); PathBBDDSize = nPathBBDDSize.ToString(); 
			PathSharedSize = nPathSharedSize.ToString(); PathTempSize = nPathTempSize.ToString();
		}
	}

	public class ConfigurationCfgASP
	{
		[XmlElement("Install")]
		public string Install;
		[XmlElement("OnlyData")]
		public string OnlyData;
		
		public ConfigurationCfgASP(){}

		public ConfigurationCfgASP(bool bInstall, bool bOnlyData)
		{
			// Writes lowercase "true"/"false", the XML boolean form; bool.ToString would give
			// "True"/"False" instead.
			Install = bInstall ? "true" : "false"; OnlyData = bOnlyData ? "true" : "false";
		}
	}

	public class ConfigurationCfgMailLog
	{
		[XmlElement("Address")]
		public string Address;

		public ConfigurationCfgMailLog(){}

		public ConfigurationCfgMailLog(string sAddress){ Address = sAddress;
		}
	}

	public class ConfigurationCfgMessages
	{
		[XmlAttribute("Apli")]
		public string Apli;
		/// <summary>
		/// With XmlElement on an array and no XmlArray, each entry is a repeated Message element
		/// directly under Messages, with no wrapper element.
		/// </summary>
		[XmlElement("Message", IsNullable=false)]
		public ConfigurationCfgMessage[] Message;

		public ConfigurationCfgMessages(){}

		public ConfigurationCfgMessages( string sApli, ConfigurationCfgMessage[] oMessage)
		{
			Apli= sApli; Message = oMessage;
		}
	}

	public class ConfigurationCfgMessage
	{
		[XmlAttribute("Id")]
		public string Id;
		[XmlAttribute("Text")]
		public string Text;
		private CultureInfo cInf = new CultureInfo("es-ES",false);

		public ConfigurationCfgMessage(){}
		
		public ConfigurationCfgMessage(int nId, string sText)
		{
			Id = nId.ToString();
			Text = sText; 
		}
	}

	public class ConfigurationCfgShortcut
	{
		/// <summary>
		/// The XML attribute names are Name and ExeName even though the fields carry an s prefix.
		/// </summary>
		[XmlAttribute("Name")]
		public string sName;
		[XmlAttribute("ExeName")]
		public string sExeName;

		public ConfigurationCfgShortcut(){}
		
		public ConfigurationCfgShortcut(string sTitle, string sFileName)
		{
			sName = sTitle; sExeName = sFileName;
		}
	}

	public class ConfigurationCfgEULA
	{
		[XmlElement("Message")]
		public string Message;
		#region ConfigurationCfgEULA()

		public ConfigurationCfgEULA() { }

		#endregion
	}

	/// <summary>
	/// XmlRoot only matters if this class is serialized on its own; when nested, the XmlElement on
	/// the parent field sets the element name.
	/// </summary>
	[XmlRoot("Configuration", IsNullable=false)]
	public class ConfigurationCfgOnlineDocument
	{
		[XmlElement("Url")]
		public string Url;
		#region ConfigurationCfgOnlineDocument()

		public ConfigurationCfgOnlineDocument() { }

		#endregion
	}

	[XmlRoot("Configuration", IsNullable=false)]
	public class ConfigurationCfgExpress
	{
		/// <summary>
		/// Entries are written as repeated InstallParam elements directly inside Express, with no
		/// wrapper element.
		/// </summary>
		[XmlElement("InstallParam", typeof(ConfigurationCfgExpressInstallParam))]
		public ConfigurationCfgExpressInstallParam[] InstallParam;

		#region ConfigurationCfgExpress()

		public ConfigurationCfgExpress() { }

		#endregion
	}

	[XmlRoot("Configuration", IsNullable=false)]
	public class ConfigurationCfgExpressInstallParam
	{
		[XmlAttribute("SQLName")]
		public string SQLName;
		/// <summary>
		/// The element's text content maps to Parameters, and SQLName comes from an attribute on
		/// the same element.
		/// </summary>
		[XmlText]
		public string Parameters;

		#region ConfigurationCfgExpressInstallParam()

		public ConfigurationCfgExpressInstallParam() { }

		#endregion
	}
}
