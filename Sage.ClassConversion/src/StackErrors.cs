/*
 * Writes a static error log as an ISO-8859-1 XML file: a Setup root holding one Errors element per
 * session, each with Info entries. Open starts a session. A missing or empty file gets the XML
 * header and root, while an existing file has its trailing </Setup> cut off so a new Errors block
 * can be appended. AddError, AddWarning and AddInformation write through AddErrorWarning only
 * while the shared writer is open. Close writes the Errors and Setup end tags, so calls go Open,
 * then Add calls, then Close.
 */
#region Using Directives

using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using Sage.Registry;

#endregion

namespace Sage.ClassConversion
{
	class StackError
	{
		public StackError()
		{
		}
	}
    
	class StackErrorCollection
	{
		/// <summary>
		/// Nombre del fich.
		/// </summary>
		public static string FileName
		{
			get
			{ 
				return _fileName;
			}
		}
        
		#region Constructores
        
		public static void Open(string fileName, bool create)
		{
			if(create){
				// With create set, the file is made empty, so the following Open writes a fresh
				// header.
				Directory.CreateDirectory(Path.GetDirectoryName(fileName));
				FileStream fs = new FileStream(fileName, FileMode.Create);
				fs.Close();
			}

			Open(fileName);
		}
        
		public static void Open(string fileName)
		{   
			// Closing an open writer first adds its end tags, so the previous file is left
			// complete before switching.
			if(_file != null){
				Close();
			}

			_fileName = fileName;
            
			FileInfo f = new FileInfo(fileName);
			if(!f.Exists || f.Length == 0){
				_file = new StreamWriter(fileName, false, System.Text.Encoding.GetEncoding("iso-8859-1"));
				_file.WriteLine("<?xml version=\"1.0\" encoding=\"iso-8859-1\"?>");
				_file.WriteLine("<Setup Version=\"1\">");
				_file.WriteLine(string.Format("\t<Errors Date=\"{0}\">", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")));
				_file.Flush();
			}else{
				// Scans back one byte at a time from the end, gathering bytes from a '>' up to the
				// '<' that opens that tag. For a file ending "</Errors>\r\n</Setup>\r\n", the
				// bytes "\n" and "\r" are skipped, "</Setup>" is collected, and the file is cut at
				// its '<'. This leaves the old Errors block ready for a new one. If no </Setup> is
				// met, nothing is cut.
				FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite);
				fs.Seek(0, SeekOrigin.End);
				byte[] d = new byte[1];
				List<byte> l = new List<byte>();
				bool inTag = false;
				string sTag;
				while (fs.Position > 0)
				{
					fs.Position--;	// Posición anterior: Desplazamiento de 1 byte.
					fs.Read(d, 0, 1);
					if (d[0] == 0x3E)	// Es el carácter ">".
						inTag = true;
					if (inTag)
						l.Insert(0, d[0]);	// Si comenzó la lectura de un tag, se inserta el byte en la primera posición.
					if (d[0] == 0x3C)	// Es el carácter "<".
					{
						inTag = false;
						sTag = System.Text.Encoding.GetEncoding("iso-8859-1").GetString(l.ToArray());						
						if(string.Compare(sTag, "</Setup>", true) == 0)
						{	// Significa que este tag debe ser eliminado del Xml ya cargado.							
							// (la posición actual de lectura se corresponde con el tag anterior al corte requerido).
							fs.SetLength(fs.Position - 1);
							break;
						}
					}
					// Undoes the advance made by Read, so each pass moves exactly one byte back.
					fs.Position--;
				}
					
				fs.Close();
				// Opened in append mode, after the truncation above.
				_file = new StreamWriter(fileName, true, System.Text.Encoding.GetEncoding("iso-8859-1"));
				_file.WriteLine(string.Format("\t<Errors Date=\"{0}\">", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")));
				_file.Flush();
			}            
		}
        
		#endregion
        
		#region Escritura de tags

		public static void Close(){
			try
			{
				if (_file != null)
				{
					_file.WriteLine("\t</Errors>");
					_file.WriteLine("</Setup>");
					_file.Flush();
					_file.Close();
					_file.Dispose();
					_file = null;
				}
			}
			catch
			{
			}
		}

		public static void AddError(Setup.InstallProcessEnum Process, int Error, string Description, bool bShow)
		{
			if(_file != null){
				// HasErrors is set only when the error is logged. Without an open file, the
				// message box is shown whatever bShow says.
				Setup.HasErrors = true;
				AddErrorWarning(Process, Error, Description, TraceStatusEnum.Error);
			}else{
				bShow = true;
			}

			if(bShow)
      {
        string sDescription = GetTitle(Process) + "\n\r" + Description;
        System.Windows.Forms.MessageBox.Show(sDescription, Setup.Caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
      }
		}

		public static void AddWarning(Setup.InstallProcessEnum Process, int Error, string Description, bool bShow)
		{
			if(_file != null){
				AddErrorWarning(Process, Error, Description, TraceStatusEnum.Warning);
			}else{
				// AddWarning never shows a message box.
				bShow = true;
			}
		}

    public static void AddInformation(string Description)
    {
      // Defaults the process to Install.
      AddInformation(Setup.InstallProcessEnum.Install, Description);
    }
    
    public static void AddInformation(Setup.InstallProcessEnum Process, string Description)
		{
			if(_file != null){
				AddErrorWarning(Process, 0, Description, TraceStatusEnum.Information);
			}
		}
        
		#region Tools

		private static void AddErrorWarning(Setup.InstallProcessEnum Process, int Error, string Description, TraceStatusEnum Type)
		{
			if(_file != null)
			{
				// Each line is stamped with the local time and flushed at once. For example,
				// Install, 5, and a "b" with the type Error give Process="Install" Number="5"
				// Type="Error" Description="a &apos;b&apos;", because Escape also turns single
				// quotes into &apos;.
				string FmtStr = "dd/MM/yyyy HH:mm:ss";
				string d;
				DateTime date = DateTime.Now;
				d = date.ToString(FmtStr);
				// The Number attribute is left out when Error is 0. Double quotes in Description
				// become single quotes, and '<', '>', '&' and quotes are escaped, so the attribute
				// stays well formed.
				_file.WriteLine(string.Format("\t\t<Info Process=\"{0}\" {1} Type=\"{2}\" Description=\"{3}\" Date=\"{4}\"/>",
					Process, (Error != 0 ? 
                    "Number=\"" + Error.ToString() + "\"" : 
                    ""), 
                    System.Enum.GetName(typeof(TraceStatusEnum), Type),
					System.Security.SecurityElement.Escape(Description.Replace('"', '\'')), d));
				_file.Flush();
			}
		}

		/// <summary>
		/// Gives the Spanish heading used in error message boxes; any other process value gets an
		/// empty string.
		/// </summary>
		private static string GetTitle(Setup.InstallProcessEnum Process)
		{
			string s = "";

			switch(Process)
			{
			case Setup.InstallProcessEnum.Configurate:
				s = "Configurar";
				break;
			case Setup.InstallProcessEnum.Install:
				s = "Instalar";
				break;
			case Setup.InstallProcessEnum.Initialize:
				s = "Inicializar";
				break;
			case Setup.InstallProcessEnum.Terminate:
				s = "Finalizar";
				break;
			case Setup.InstallProcessEnum.Verificate:
				s = "Verificar";
				break;
			}

			return s;
		}

		#endregion

		#endregion
		#region Definiciones

		/// <summary>
		/// Holds the path from the last Open call; it stays empty until Open is first called.
		/// </summary>
		static private string _fileName = "";		
		/// <summary>
		/// Estructura abierta.
		/// </summary>
		static private TextWriter _file = null;

		/// <summary>
		/// Niveles de error trazables
		/// </summary>
		public enum TraceStatusEnum{
			/// <summary>
			/// Only the member name is written to the Type attribute; the numbers never reach the
			/// file.
			/// </summary>
			Warning = 0,
			Error,
			Information,
		}

		#endregion
	}
}
