/*
 * Drives the Class2Murano setup wizard page by page on a prepared machine. Each test calls Machine
 * to lay out an installation, then Run or Ui to open the wizard and act on it, finding controls by
 * name and pressing buttons or clicking links. Dialogs collects the texts of the messages shown
 * during a run, and the DialogResult values passed to Run answer them in order. Tests that reach
 * the server pages start a TCP listener on port 14330 that does nothing with the connections it
 * takes, so SQL Server steps fail in a known way, and stop it in finally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Sage.ClassConversion;
using Sage.UI;
using Xunit;
using static Sage.Tests.Harness;

namespace Sage.Tests
{
	public class ProgramTests
	{
		[Fact]
		public void Start_OpensWizardOnFirstPage_WritesLog()
		{
			// Machine without arguments prepares a machine where every prerequisite holds, as the
			// next test shows.
			Machine();
			string caption = null, page = null;
			// Setup.Execute only returns once the wizard is closed, so the timer, started before
			// it, is what inspects and closes the visible wizard.
			Ui(() =>
			{
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
				timer.Tick += (s, e) =>
				{
					// The caption == null check makes the tick act only once; later ticks find it
					// already set.
					foreach (Form form in Forms())
						if (form is SetupWizard && form.Visible && caption == null)
						{
							caption = form.Text;
							page = Active((SetupWizard) form).Name;
							// Closing asks whether to leave setup; the Yes given to Ui answers it,
							// and it must be the only dialog.
							form.Close();
						}
				};
				timer.Start();
				Setup.Execute(new string[0]);
			}, DialogResult.Yes);
			Assert.Equal("Instalación de Class2Murano", caption);
			Assert.Equal("PrevPage", page);
			Assert.Equal(new[] { "¿Desea salir de la instalación?" }, Dialogs);
			Assert.Contains("Se han cumplido todos los prerrequisitos.", File.ReadAllText(StackErrorCollection.FileName));
		}

		[Fact]
		public void PrevPage_PreparedInstallation_PassesEveryCheck()
		{
			Machine();
			Run(wizard =>
			{
				// On success label1 carries the message and linkLabel1 stays hidden.
				Assert.Equal("Se han cumplido todos los prerrequisitos.", Find<Label>(wizard, "label1").Text);
				Assert.False(Find<LinkLabel>(wizard, "linkLabel1").Visible);
				Press(wizard, "NextButton");
				Assert.Equal("CLUFPage", Active(wizard).Name);
			});
		}

		[Theory]
		[InlineData("zip", "label1", "No existe la instalación del sistema de suscripciones", "")]
		[InlineData("product", "label0", "No se ha detectado una instalación de Logic Class en este equipo.", "Preparar equipo como servidor de servicios")]
		[InlineData("current", "label0", "Ya tiene instalado Sage Murano en este equipo.", "Convertir otras bases de datos")]
		[InlineData("registry", "label0", "No existe el archivo de configuración", "Preparar equipo como servidor de servicios")]
		public void PrevPage_MissingPrerequisite_ShowsMessageAndLink(string fault, string label, string message, string link)
		{
			// Machine's argument sets the product found on the machine: Contabilidad for the
			// missing Logic Class case, Sage Murano for the already-installed case, Logic Class
			// for the others.
			Machine(fault == "product" ? "Contabilidad" : fault == "current" ? "Sage Murano" : "Logic Class");
			// The zip and registry cases delete one file after preparing the machine, so only that
			// one check fails.
			if (fault == "zip")
				File.Delete(Path.Combine(Installation, "Requirements", "SageSubscriptions.zip"));
			if (fault == "registry")
				File.Delete(new Sage.Registry.Tools().RegistryFile);
			Run(wizard =>
			{
				Assert.Contains(message, Find<Label>(wizard, label).Text);
				LinkLabel linkLabel = Find<LinkLabel>(wizard, "linkLabel1");
				// An empty expected link means the link must be hidden.
				Assert.Equal(link, linkLabel.Visible ? linkLabel.Text : "");
				// Any failed check hides NextButton, so the wizard cannot move past PrevPage.
				Assert.False(Find<Button>(wizard, "NextButton").Visible);
			});
		}

		[Fact]
		public void PrevPage_ConvertOtherDatabasesLink_GoesToFolders()
		{
			Machine("Sage Murano");
			Run(wizard =>
			{
				Click(Find<LinkLabel>(wizard, "linkLabel1"));
				Assert.Equal("PathPage", Active(wizard).Name);
				// The link turns setup into database conversion only and jumps straight to
				// PathPage.
				Assert.True(Setup.OnlyConvertDatabases);
			});
		}

		// Recorre PrevPage y CLUFPage (aceptando los términos) hasta InstallTypePage
		private static void ToInstallType(SetupWizard wizard)
		{
			Press(wizard, "NextButton");
			Find<CheckBox>(wizard, "CLUFCheckBox").Checked = true;
			Press(wizard, "NextButton");
		}

		// Instalación personalizada sólo de archivos de aplicación, hasta ServerPage
		private static void ToServer(SetupWizard wizard)
		{
			ToInstallType(wizard);
			Find<RadioButton>(wizard, "customRadioButton").Checked = true;
			Press(wizard, "NextButton");
			Find<CheckBox>(wizard, "filesappCheckBox").Checked = true;
			Press(wizard, "NextButton");
			Assert.Equal("PathPage", Active(wizard).Name);
			Press(wizard, "NextButton");
			Assert.Equal("ServerPage", Active(wizard).Name);
		}

		[Fact]
		public void CLUFPage_TextFromConfiguration_AcceptGatesNext()
		{
			Machine();
			Run(wizard =>
			{
				Press(wizard, "NextButton");
				Assert.Equal("Términos de la prueba.", Find<RichTextBox>(wizard, "CLUFRichTextBox").Text);
				// NextButton stays hidden until the terms box is ticked.
				Assert.False(Find<Button>(wizard, "NextButton").Visible);
				Find<CheckBox>(wizard, "CLUFCheckBox").Checked = true;
				Press(wizard, "NextButton");
				Assert.Equal("InstallTypePage", Active(wizard).Name);
			});
		}

		[Theory]
		[InlineData("serverRadioButton", "Server", "PathPage")]
		[InlineData("customRadioButton", "Custom", "CustomPage")]
		public void InstallTypePage_StoresTypeAndRoutes(string radio, string type, string next)
		{
			Machine();
			Run(wizard =>
			{
				ToInstallType(wizard);
				Find<RadioButton>(wizard, radio).Checked = true;
				// Checking a radio button stores the type in Setup.InstallType at once, before
				// Next is pressed.
				Assert.Equal(type, Setup.InstallType.ToString());
				Press(wizard, "NextButton");
				Assert.Equal(next, Active(wizard).Name);
			}, DialogResult.No);
		}

		[Fact]
		public void CustomPage_RefusesNothingChosen_AndDatabaseWithoutApplications()
		{
			Machine();
			Run(wizard =>
			{
				ToInstallType(wizard);
				Find<RadioButton>(wizard, "customRadioButton").Checked = true;
				Press(wizard, "NextButton");
				// The second Next, on CustomPage with nothing ticked, is refused with the first
				// message below and keeps the page.
				Press(wizard, "NextButton");
				Assert.Equal("CustomPage", Active(wizard).Name);
				Find<CheckBox>(wizard, "updateBDCheckBox").Checked = true;
				CheckBox files = Find<CheckBox>(wizard, "filesappCheckBox");
				Assert.True(files.Checked);
				// Unticking application files while database conversion is ticked is refused: the
				// box stays checked and the second message is shown.
				files.Checked = false;
				Assert.True(files.Checked);
			});
			Assert.Equal(new[] { "No ha seleccionado ningún elemento a instalar.", "No se permite convertir una base de datos sin instalar los archivos de aplicación." }, Dialogs);
		}

		[Fact]
		public void PathPage_ValidatesFolders_SharedSizeRule_ThenMovesOn()
		{
			Machine();
			Run(wizard =>
			{
				ToInstallType(wizard);
				Find<RadioButton>(wizard, "serverRadioButton").Checked = true;
				// These sizes feed the page's free-space figures; with a shared size of 0 the
				// shared free-space label must be green.
				Setup.PathShared.Size = 0;
				Setup.PathDatabase.Size = 50;
				// With the server type chosen, this Next goes from InstallTypePage to PathPage.
				Press(wizard, "NextButton");
				Assert.Equal("PathPage", Active(wizard).Name);
				Assert.Equal(System.Drawing.Color.Green, Find<Label>(wizard, "installPathSharedSizeFree").ForeColor);
				// Dejar vacía la carpeta de temporales y pasar a otro campo no la valida todavía
				TextBox temp = Find<TextBox>(wizard, "installPathTempTextBox");
				temp.Focus();
				Pump();
				temp.Text = "";
				Find<TextBox>(wizard, "installPathSharedTextBox").Focus();
				Pump();
				Assert.Empty(Dialogs);
				Assert.False(temp.Focused);
				// The empty folder is caught only here, on Next: the first dialog, answered OK,
				// keeps PathPage.
				Press(wizard, "NextButton");
				Assert.Equal("PathPage", Active(wizard).Name);
				Find<TextBox>(wizard, "installPathTempTextBox").Text = Path.Combine(Root, "Temp");
				// With the folder set, Next shows a question ending in "¿Desea continuar?",
				// answered Yes, and moves to ServerPage.
				Press(wizard, "NextButton");
				Assert.Equal("ServerPage", Active(wizard).Name);
			}, DialogResult.OK, DialogResult.Yes);
			Assert.Equal("Debe informar una carpeta.", Dialogs[0]);
			Assert.Contains("¿Desea continuar?", Dialogs[1]);
		}
	
		[Fact]
		public void ServerPage_UnreachableServer_StaysWithMessage()
		{
			Machine();
			List<bool> grids = new List<bool>();
			TcpListener sql = Listen(14330, client => { });
			try
			{
				Run(wizard =>
				{
					ToInstallType(wizard);
					Find<RadioButton>(wizard, "serverRadioButton").Checked = true;
					// The first two Nexts reach ServerPage; the third tries the SQL server behind
					// the listener, fails, and the page stays with the SQL Server error as the
					// second dialog.
					Press(wizard, "NextButton");
					Press(wizard, "NextButton");
					Press(wizard, "NextButton");
					Assert.Equal("ServerPage", Active(wizard).Name);
					// Opciones avanzadas, cerrada con el botón de la ventana, se abre de nuevo con su lista
					for (int i = 0; i < 2; i++)
					{
						System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
						timer.Tick += (s, e) =>
						{
							Form advanced = Forms().Find(f => f is AdvancedServer && f.Visible);
							if (advanced == null)
								return;
							// Stopping the timer first makes it handle exactly one window.
							timer.Stop();
							grids.Add(Find<DataGridView>(advanced, "installServersGridView").Visible);
							advanced.Close();
						};
						timer.Start();
						Click(Find<LinkLabel>(wizard, "installServerAdvanced"));
					}
				}, DialogResult.Yes);
			}
			finally
			{
				sql.Stop();
			}
			Assert.EndsWith("Revise la configuración del servidor SQL Server.\n", Dialogs[1]);
			Assert.Equal(new[] { true, true }, grids);
		}

		[Fact]
		public void ServerPage_ConvertOnly_RejectedCatalog_StaysWithoutAsking()
		{
			Machine("Sage Murano");
			TcpListener sql = Listen(14330, client => { });
			try
			{
				Run(wizard =>
				{
					Click(Find<LinkLabel>(wizard, "linkLabel1"));
					Press(wizard, "NextButton");
					// EmpresaDemo ends in Demo, which catalog validation rejects; the page stays
					// and the third and last dialog carries that message.
					Find<ComboBox>(wizard, "installBBDDComboBox").Text = "EmpresaDemo";
					Press(wizard, "NextButton");
					Assert.Equal("ServerPage", Active(wizard).Name);
				}, DialogResult.OK, DialogResult.Yes);
			}
			finally
			{
				sql.Stop();
			}
			Assert.Equal(3, Dialogs.Count);
			Assert.EndsWith("no puede acabar con las letras 'Demo'.\n", Dialogs[2]);
		}

		[Fact]
		public void ServerSearch_FailingOnItsThread_ShowsTheErrorAndGivesThePageBack()
		{
			Machine();
			TcpListener sql = Listen(14330, client => { });
			try
			{
				Run(wizard =>
				{
					// La lista de servidores tal como queda tras desplegarla, con la entrada de búsqueda
					ToServer(wizard);
					ComboBox servers = Find<ComboBox>(wizard, "installServerComboBox");
					servers.DataSource = new List<string> { "<Buscar...>" };
					Assert.Equal(3, Dialogs.Count);
					Assert.Equal("127.0.0.1,14330", servers.Text);
					Assert.True(Active(wizard).Parent.Enabled);
					Press(wizard, "NextButton");
					Assert.Equal("LicensePage", Active(wizard).Name);
					// The licence server list repeats the same search on LicensePage, bringing the
					// dialog count to five.
					Find<ComboBox>(wizard, "installServerLicenseComboBox").DataSource = new List<string> { "<Buscar...>" };
					Assert.Equal(5, Dialogs.Count);
					Assert.True(Active(wizard).Parent.Enabled);
				}, DialogResult.OK, DialogResult.Yes);
			}
			finally
			{
				sql.Stop();
			}
		}

		// Con el servidor SQL en un puerto que corta la conexión, hasta LicensePage
		private static void ToLicense(SetupWizard wizard)
		{
			ToServer(wizard);
			Press(wizard, "NextButton");
			Assert.Equal("LicensePage", Active(wizard).Name);
		}

		[Fact]
		public void LicensePage_RefusingServer_OffersToGoOnWithoutLicence()
		{
			Machine();
			TcpListener sql = Listen(14330, client => { });
			try
			{
				Run(wizard =>
				{
					ToLicense(wizard);
					// Getting the module from the refusing server fails, giving the fourth dialog.
					Find<Button>(wizard, "getModuleButton").PerformClick();
					// Next then reports the licence file as missing; the last answer, No, keeps
					// LicensePage, and Tools records a LicCommonException as the last licence
					// error.
					Press(wizard, "NextButton");
					Assert.Equal("LicensePage", Active(wizard).Name);
					Assert.IsType<Sage.License.Common.LicCommonException>(Tools.LastErrorCheckLicense);
				}, DialogResult.OK, DialogResult.Yes, DialogResult.OK, DialogResult.OK, DialogResult.No);
			}
			finally
			{
				sql.Stop();
			}
			Assert.StartsWith("No se ha podido obtener el módulo.", Dialogs[3]);
			Assert.StartsWith("Archivo de licencias no encontrado o incorrecto.", Dialogs[4]);
		}

		[Fact]
		public void ProgressPage_ApplicationsRun_ReplacesProgramsAndSavesRegistry()
		{
			Machine();
			// Suscripciones instaladas en una versión anterior a la del paquete
			string subscriptions = Path.Combine(Bin, "Sage", "Subscripciones");
			if (Directory.Exists(subscriptions))
				Directory.Delete(subscriptions, true);
			Write(Path.Combine(subscriptions, "Version.ini"), "[SageGesLic]\nVersion=9.0.0\n");
			// Harness.Zip takes entry names and contents in pairs after the zip path.
			Harness.Zip(Path.Combine(Installation, "Requirements", "SageSubscriptions.zip"), "Version.ini", "[SageGesLic]\nVersion=10.0.0\n", "SageGesLic.exe", "suscripciones");
			// Murano2.exe es una carpeta, y su copia falla (Mono copiaría dentro de ella si no tuviera
			// ya una carpeta con el nombre del origen), hasta que una copia ha fallado y se han borrado
			// los archivos extraídos: el reintento debe volver a extraerlos.
			string blocker = Path.Combine(Programs, "Murano2.exe");
			Directory.CreateDirectory(Path.Combine(blocker, "sgPlatformM.dll"));
			// Background watcher: once Murano.exe is in Programs and the extraction folder under
			// Temp is gone, or after 60 s, it removes the blocking folder so the retried copy of
			// Murano2.exe can succeed.
			new Thread(() =>
			{
				string extracted = Path.Combine(Root, "Temp", Setup.InstallName);
				DateTime limit = DateTime.Now.AddSeconds(60);
				while (DateTime.Now < limit && !(File.Exists(Path.Combine(Programs, "Murano.exe")) && !Directory.Exists(extracted)))
					Thread.Sleep(10);
				Directory.Delete(blocker, true);
			}) { IsBackground = true }.Start();
			TcpListener sql = Listen(14330, client => { });
			string result = null;
			try
			{
				Run(wizard =>
				{
					ToLicense(wizard);
					Press(wizard, "NextButton");
					// WaitFor polls until the install running on another thread reaches
					// ResultPage.
					WaitFor(() => Active(wizard).Name == "ResultPage");
					result = Find<Label>(wizard, "resultLabel").Text;
				}, DialogResult.OK, DialogResult.Yes, DialogResult.OK, DialogResult.Yes, DialogResult.Ignore);
			}
			finally
			{
				sql.Stop();
			}
			Assert.Contains("No se ha podido crear accesos directos.", Dialogs[4]);
			Assert.Equal("La instalación ha finalizado con incidencias.", result);
			// Both programs must hold the new content, the tray program must be present and
			// registered under the current user's Run key, subscriptions updated, and the saved
			// registry must hold the name, search port 9990 and the user's temp folder.
			Assert.Equal("nuevo", File.ReadAllText(Path.Combine(Programs, "Murano.exe")));
			Assert.Equal("nuevo", File.ReadAllText(blocker));
			Assert.Equal("bandeja", File.ReadAllText(Path.Combine(Programs, "MuranoTray.exe")));
			Assert.Equal(Path.Combine(Programs, "MuranoTray.exe"), Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").GetValue("Sage Murano Tray"));
			Assert.Equal("suscripciones", File.ReadAllText(Path.Combine(subscriptions, "SageGesLic.exe")));
			Sage.Registry.Tools tools = new Sage.Registry.Tools();
			Sage.Registry.ISageRegistry registry = tools.LoadRegistry();
			Assert.Equal("Sage Murano", registry.Name);
			Assert.Equal(9990, registry.Global.Search.Port);
			Assert.Equal(Path.Combine(Root, "Temp"), tools.LoadRegistryUser(registry, tools.UserName).PathTemp);
			// El log de incidencias, con textos de error que llevan '<', es XML válido
			StackErrorCollection.Close();
			using (Stream log = File.OpenRead(StackErrorCollection.FileName))
				Assert.Contains(System.Xml.Linq.XDocument.Load(log).Descendants("Info"), info => info.Attribute("Description").Value.Contains("<unknown"));
		}

		[Theory]
		[InlineData("MASTER", "bases de datos de sistema: master, model, msdb, tempdb, distribution.")]
		[InlineData("ssgedemo", "demostración SSGEDemo.")]
		[InlineData("EmpresaDemo", "no puede acabar con las letras 'Demo'.")]
		public void ValidateCatalog_RejectsReservedNames(string catalog, string message)
		{
			// Each reserved name must throw; only the end of the message is compared. MASTER and
			// ssgedemo differ in case from master and SSGEDemo, so the names are matched
			// regardless of case.
			Assert.EndsWith(message, Assert.ThrowsAny<Exception>(() => Tools.ValidateCatalog(catalog)).Message);
		}

		[Fact]
		public void ConnectionStringWithoutDatabase_ErrorLeavesThePasswordOut()
		{
			// The connection string has no database part; both the parser and DataAccess.Database
			// must throw an ArgumentException whose message leaves the password out.
			string connection = "Data Source=127.0.0.1,14330;User ID=logic;Password=secreta";
			Assert.DoesNotContain("secreta", Assert.Throws<ArgumentException>(() => Sage.ClassConversion.Data.ParseConnectionString.GetDatabase(connection)).Message);
			Assert.DoesNotContain("secreta", Assert.Throws<ArgumentException>(() => new Sage.ClassConversion.Data.DataAccess(connection).Database).Message);
		}
	
		[Fact]
		public void LicenseServerOnly_FromPrevPageLink_RunsInstallAndShowsOutcome()
		{
			// Equipo sin instalación: no hay archivo de registro
			Machine();
			// With no registry file, PrevPage offers the licence server link, which leads straight
			// to LicensePage.
			File.Delete(new Sage.Registry.Tools().RegistryFile);
			string result = null;
			Run(wizard =>
			{
				Click(Find<LinkLabel>(wizard, "linkLabel1"));
				Assert.Equal("LicensePage", Active(wizard).Name);
				Press(wizard, "InstallButton");
				WaitFor(() => Active(wizard).Name == "ResultPage");
				result = Find<Label>(wizard, "resultLabel").Text;
			}, DialogResult.Yes);
			// The log must record the licence server install for this machine, and Setup.Finish
			// must be set.
			Assert.Contains("Instalando servidor de licencias en [" + Environment.MachineName + "]", File.ReadAllText(StackErrorCollection.FileName));
			Assert.True(Setup.Finish);
			Assert.Equal("La instalación ha finalizado con incidencias.", result);
		}
	
		[Fact]
		public void ProgressPage_ClosingTheWindow_AsksAndCancels()
		{
			Machine();
			TcpListener sql = Listen(14330, client => { });
			bool cancelled = false, open = false;
			try
			{
				Run(wizard =>
				{
					ToLicense(wizard);
					// PerformClick starts the install; closing the wizard while it runs asks the
					// fifth question, answered Yes, which sets CancelInstall but keeps the wizard
					// open until it reaches ResultPage.
					Find<Button>(wizard, "NextButton").PerformClick();
					wizard.Close();
					cancelled = Setup.CancelInstall;
					open = !wizard.IsDisposed && wizard.Visible;
					WaitFor(() => Active(wizard).Name == "ResultPage");
				}, DialogResult.OK, DialogResult.Yes, DialogResult.OK, DialogResult.Yes, DialogResult.Yes, DialogResult.Ignore);
			}
			finally
			{
				sql.Stop();
			}
			Assert.Equal("¿Desea cancelar la instalación?", Dialogs[4]);
			Assert.True(cancelled);
			Assert.True(open);
		}

		[Fact]
		public void ResultPage_ViewLogAndSendIncidentsBySmtp()
		{
			Machine("Contabilidad");
			List<string> mails = new List<string>();
			// The SMTP listener on port 14325 stores each mail it receives in mails.
			TcpListener smtp = Smtp(14325, mails);
			try
			{
				Run(wizard =>
				{
					Click(Find<LinkLabel>(wizard, "linkLabel1"));
					Press(wizard, "InstallButton");
					WaitFor(() => Active(wizard).Name == "ResultPage");
					// Mono no puede abrir aquí un documento con el programa del escritorio: la llamada
					// llega a abrir el log existente y falla en Process.Start.
					Exception open = Assert.ThrowsAny<Exception>(() => Click(Find<LinkLabel>(wizard, "viewLog")));
					Assert.IsType<System.ComponentModel.Win32Exception>(open.InnerException);
					System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
					timer.Tick += (s, e) =>
					{
						Form mail = Forms().Find(f => f is MailConfig && f.Visible);
						if (mail == null)
							return;
						timer.Stop();
						// The first accept, with a non-numeric port, fails to send the log; after
						// the port is fixed the test mail goes to the user's address and the log
						// mail to Setup.MailAddress.
						Find<TextBox>(mail, "emailTextBox").Text = "usuario@equipo.example";
						Find<TextBox>(mail, "serverTextBox").Text = "127.0.0.1";
						Find<TextBox>(mail, "portTextBox").Text = "puerto";
						Find<Button>(mail, "acceptButton").PerformClick();
						Find<TextBox>(mail, "portTextBox").Text = "14325";
						Find<Button>(mail, "testButton").PerformClick();
						Find<Button>(mail, "acceptButton").PerformClick();
					};
					timer.Start();
					Click(Find<LinkLabel>(wizard, "sendLog"));
				}, DialogResult.Yes);
			}
			finally
			{
				smtp.Stop();
			}
			Assert.Equal(new[] { "No se ha podio enviar el archivo de incidencias.", "El correo de prueba se ha enviado correctamente.", "El archivo de incidencias se ha enviado correctamente." }, Dialogs.GetRange(1, 3));
			Assert.StartsWith("<usuario@equipo.example>\n", mails[0]);
			Assert.StartsWith("<" + Setup.MailAddress + ">\n", mails[1]);
			// The attachment starts after the blank line that follows the zip's name and ends at
			// the next MIME boundary; once line breaks are removed it is Base64 for a zip whose
			// log entry must be encrypted.
			string attachment = mails[1].Substring(mails[1].IndexOf("\n\n", mails[1].IndexOf(Path.GetFileName(StackErrorCollection.FileName).Replace(".log", ".zip"))) + 2);
			attachment = attachment.Substring(0, attachment.IndexOf("--")).Replace("\n", "");
			using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(new MemoryStream(Convert.FromBase64String(attachment))))
				Assert.True(zip[Path.GetFileName(StackErrorCollection.FileName)].UsesEncryption);
		}

		[Fact]
		public void PrevPage_RunningPrograms_ListedAndEnded()
		{
			Machine();
			string sleep = Path.Combine(Programs, "sleep");
			// A copy of sleep inside Programs runs as an application the prerequisite check must
			// detect.
			File.Copy("/bin/sleep", sleep);
			Process.Start("chmod", "+x " + sleep).WaitForExit();
			Process running = Process.Start(sleep, "60");
			try
			{
				Run(wizard =>
				{
					LinkLabel link = Find<LinkLabel>(wizard, "linkLabel1");
					Assert.Equal("Se han detectado aplicaciones en ejecución", link.Text);
					Assert.False(Find<Button>(wizard, "NextButton").Visible);
					// The link ends the listed programs and shows NextButton; the dialog must name
					// the copy's path and the process must exit within 5 s.
					Click(link);
					Assert.True(Find<Button>(wizard, "NextButton").Visible);
				}, DialogResult.Yes);
				Assert.Contains(sleep, Dialogs[0]);
				Assert.True(running.WaitForExit(5000));
			}
			finally
			{
				// If the process is still running, it is killed so it does not outlive the test.
				if (!running.HasExited)
					running.Kill();
			}
		}
	}
}
