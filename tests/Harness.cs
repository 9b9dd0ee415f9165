/*
 * Machine resets every static field of the program's assembly and rebuilds a sample installation
 * and registry file under Root, so it runs before each scenario. Run then starts Setup.Execute
 * inside Ui, finds the visible SetupWizard with a polling timer and hands it to the scenario,
 * which drives pages through Press, Click, Find, Active, Pump and WaitFor. Ui owns a separate STA
 * thread whose timer answers message boxes from a queue and records their text. Listen and Smtp
 * give loopback servers for network steps. Dialogs, Answers and the temporary folder are shared
 * statics, which is why the assembly disables parallel tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Sage.ClassConversion;
using Sage.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sage.Tests
{
	/// <summary>
	/// Prepara en una carpeta temporal lo que el programa lee del equipo, ejecuta el código de
	/// interfaz en su propio hilo y contesta los MessageBox que abre el programa.
	/// </summary>
	static class Harness
	{
		/// <summary>
		/// Machine deletes this whole folder on each call, so everything beneath it belongs to the
		/// tests.
		/// </summary>
		public static readonly string Root = Path.Combine(Path.GetTempPath(), "sage-tests");
		public static readonly string Programs = Path.Combine(Root, "Programs");
		public static readonly string Installation = Path.Combine(Root, "Shared", "Installation");
		/// <summary>
		/// Both are cleared at the start of each Ui call, so Dialogs only holds the texts from the
		/// latest run.
		/// </summary>
		public static readonly List<string> Dialogs = new List<string>();
		private static readonly Queue<DialogResult> Answers = new Queue<DialogResult>();

		public static string Bin
		{
			get { return Path.GetDirectoryName(typeof(Harness).Assembly.Location); }
		}

		// Instalación de ejemplo y su registro junto a Sage.Registry.dll
		public static void Machine(string product = "Logic Class")
		{
			// Estado del programa como en un arranque nuevo: campos estáticos a su valor inicial
			StackErrorCollection.Close();
			// Open generic types are skipped because their static fields cannot be set through
			// reflection.
			foreach (Type type in typeof(Setup).Assembly.GetTypes())
			{
				if (type.ContainsGenericParameters)
					continue;
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (!field.IsLiteral)
						field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
				// Rerunning the static constructor restores the fields that have initializers;
				// types are handled one at a time, in GetTypes order.
				if (type.TypeInitializer != null)
					type.TypeInitializer.Invoke(null, null);
			}
			if (Directory.Exists(Root))
				Directory.Delete(Root, true);
			Write(Path.Combine(Programs, "Logic.exe"), "viejo");
			Directory.CreateDirectory(Path.Combine(Root, "Data"));
			Directory.CreateDirectory(Path.Combine(Root, "Temp"));
			Write(Path.Combine(Installation, "Instalar.cfg"), "<Configuration Version=\"07.00.000\"><Setup><EULA><Message>Términos de la prueba.</Message></EULA></Setup></Configuration>");
			Write(Path.Combine(Installation, "Master", "contents.txt"), "[Aplica1]\nVersion=07.00.000\n");
			Write(Path.Combine(Installation, "Master", "Entorno", "contents.txt"), "[Aplica1]\nVersion=07.00.000\n");
			// The arguments after the file name are name and content pairs, so this archive holds
			// two files under Murano/.
			Zip(Path.Combine(Installation, "Master", "Entorno", "Files.zip"), "Murano/sgPlatformM.dll", "nuevo", "Murano/sgTrayM.dll", "bandeja");
			Zip(Path.Combine(Installation, "Requirements", "SageLicService.zip"), "Version.ini", "[Sage License Service]\nVersion=1.0.0\n", "Sage.LicService.exe", "servicio");
			Zip(Path.Combine(Installation, "Requirements", "SageSearchService.zip"), "Version.ini", "[Sage Search Service]\nVersion=1.0.0\n");
			Zip(Path.Combine(Installation, "Requirements", "SageSubscriptions.zip"), "Version.ini", "[SageGesLic]\nVersion=1.0.0\n", "SageGesLic.exe", "suscripciones");
			Sage.Registry.Tools tools = new Sage.Registry.Tools();
			// The per-user file follows the SageRegistry.<user>.xml naming that the registry stub
			// reads; removing it makes the program start with no user settings.
			File.Delete(Path.Combine(Bin, "SageRegistry." + tools.UserName + ".xml"));
			// The layout matches what the registry stub loads: root attributes, Connection,
			// License and Paths children, and one Application element. The program and data paths
			// all point inside Root.
			File.WriteAllText(tools.RegistryFile, string.Format(
				"<Registry Name=\"{0}\" Version=\"07.00.000\"><Connection DataSource=\"127.0.0.1,14330\" Catalog=\"EMPRESA\" />" +
				"<License Server=\"localhost\" Port=\"8888\" /><Paths PathPrograms=\"{1}\" PathServer=\"{2}\" DefaultPathData=\"{3}\" DefaultPathTemp=\"{4}\" />" +
				"<Application Name=\"Logic Class\" Version=\"07.00.000\" /></Registry>", product, Programs, Path.Combine(Root, "Shared"), Path.Combine(Root, "Data"), Path.Combine(Root, "Temp")));
			// Relative paths that the program opens resolve against the test binaries folder.
			Environment.CurrentDirectory = Bin;
		}

		public static void Write(string fileName, string text)
		{
			// File.WriteAllText does not create missing folders, so the parent folder is created
			// first.
			Directory.CreateDirectory(Path.GetDirectoryName(fileName));
			File.WriteAllText(fileName, text);
		}

		// Zip con pares nombre, contenido
		public static void Zip(string fileName, params string[] entries)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(fileName));
			using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
			{
				// An odd number of arguments reads past the end of the array and throws
				// IndexOutOfRangeException.
				for (int i = 0; i < entries.Length; i += 2)
					zip.AddEntry(entries[i], entries[i + 1]);
				zip.Save(fileName);
			}
		}

		// Ejecuta el código en un hilo de interfaz; los MessageBox se contestan en orden con answers
		// (después, OK) y su texto queda en Dialogs.
		public static void Ui(Action action, params DialogResult[] answers)
		{
			// An exception on the UI thread is kept here and rethrown on the test thread with its
			// original stack trace.
			Exception error = null;
			Dialogs.Clear();
			Answers.Clear();
			foreach (DialogResult answer in answers)
				Answers.Enqueue(answer);
			Thread thread = new Thread(() =>
			{
				// A Windows Forms timer ticks on this thread's message loop, so answers only
				// arrive while the action is pumping messages, for example inside a modal dialog.
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
				timer.Tick += (s, e) => Answer();
				timer.Start();
				try
				{
					action();
				}
				catch (Exception ex)
				{
					error = ex;
				}
				timer.Stop();
				// Forms still open are disposed so that the next test starts with none.
				foreach (Form form in Forms())
					form.Dispose();
			});
			// Windows Forms needs a single-threaded apartment.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			// Limit of 180000 ms, that is three minutes.
			Assert.True(thread.Join(180000), "La interfaz no ha terminado.");
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		public static List<Form> Forms()
		{
			List<Form> forms = new List<Form>();
			// The open forms are copied to a list, so callers can close or dispose them without
			// changing the collection they are walking.
			foreach (Form form in Application.OpenForms)
				forms.Add(form);
			return forms;
		}

		private static void Answer()
		{
			foreach (Form form in Forms())
			{
				// A form counts as a message box when its type has a private field named
				// msgbox_text.
				FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				if (text != null && form.Visible && form.DialogResult == DialogResult.None)
				{
					Dialogs.Add((string) text.GetValue(form));
					// Only one box is answered per tick. Setting DialogResult closes the modal
					// box, and an empty queue answers OK.
					form.DialogResult = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.OK;
					return;
				}
			}
		}

		// Servidor en 127.0.0.1 que atiende cada conexión con serve, en segundo plano
		public static TcpListener Listen(int port, Action<TcpClient> serve)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			// Clients are served one at a time on a background thread. Stopping the listener, or
			// any exception from serve, ends the loop through the empty catch.
			new Thread(() =>
			{
				try
				{
					while (true)
						using (TcpClient client = listener.AcceptTcpClient())
							serve(client);
				}
				catch
				{
				}
			}) { IsBackground = true }.Start();
			return listener;
		}

		// Servidor SMTP mínimo: guarda destinatario y datos de cada correo
		public static TcpListener Smtp(int port, List<string> mails)
		{
			return Listen(port, client =>
			{
				StreamReader reader = new StreamReader(client.GetStream());
				StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
				writer.WriteLine("220 localhost");
				string to = "", line;
				while ((line = reader.ReadLine()) != null)
				{
					string command = line.ToUpperInvariant();
					// The text after the first eight characters is kept as is, angle brackets
					// included. With several recipients, only the last one is stored.
					if (command.StartsWith("RCPT TO:"))
						to = line.Substring(8).Trim();
					if (command.StartsWith("DATA"))
					{
						writer.WriteLine("354 datos");
						StringBuilder data = new StringBuilder();
						while ((line = reader.ReadLine()) != ".")
							data.AppendLine(line);
						// The lock is needed because the test thread reads the same list.
						lock (mails)
							mails.Add(to + "\n" + data);
					}
					if (command.StartsWith("QUIT"))
					{
						writer.WriteLine("221 adios");
						return;
					}
					// After DATA, this line sends the 250 that acknowledges the closing dot. AUTH
					// LOGIN reads and ignores the next two lines, so any credentials pass. Every
					// other command, EHLO included, gets a plain 250.
					writer.WriteLine(command == "AUTH LOGIN" ? "334 VXNlcm5hbWU6" : command.StartsWith("AUTH") ? "235 ok" : "250 ok");
					if (command == "AUTH LOGIN")
					{
						reader.ReadLine();
						writer.WriteLine("334 UGFzc3dvcmQ6");
						reader.ReadLine();
						writer.WriteLine("235 ok");
					}
				}
			});
		}

		public static void Pump(int times = 10)
		{
			for (int i = 0; i < times; i++)
			{
				// This must run on the UI thread, where it lets timers and posted events run; ten
				// rounds take about 100 ms.
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		public static void WaitFor(Func<bool> condition)
		{
			// The condition is checked before each pump, so a true condition returns at once;
			// after 60 seconds the assertion fails.
			DateTime limit = DateTime.Now.AddSeconds(60);
			while (!condition())
			{
				Assert.True(DateTime.Now < limit, "Tiempo de espera agotado.");
				Pump(1);
			}
		}

		// Arranca el programa con Setup.Execute y, con el asistente a la vista, ejecuta el escenario;
		// después cierra el asistente sin preguntas.
		public static void Run(Action<SetupWizard> scenario, params DialogResult[] answers)
		{
			Exception error = null;
			Ui(() =>
			{
				System.Windows.Forms.Timer start = new System.Windows.Forms.Timer { Interval = 100 };
				start.Tick += (s, e) =>
				{
					SetupWizard wizard = (SetupWizard) Forms().Find(f => f is SetupWizard && f.Visible);
					if (wizard == null)
						return;
					// The timer is stopped before the scenario runs, because the scenario's own
					// Pump calls would otherwise fire this tick again and start a second scenario.
					start.Stop();
					try
					{
						scenario(wizard);
					}
					catch (Exception ex)
					{
						error = ex;
					}
					// Dispose closes the wizard without going through the Cancel button, so no
					// page cancel handler is raised.
					wizard.Dispose();
				};
				start.Start();
				Setup.Execute(new string[0]);
			}, answers);
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		public static WizardPage Active(SetupWizard wizard)
		{
			// This relies on the wizard keeping only the active page visible.
			return wizard.Pages.Find(p => p.Visible);
		}

		public static T Find<T>(Control parent, string name) where T : Control
		{
			// All nested controls are searched. A name with no match throws
			// IndexOutOfRangeException.
			return (T) parent.Controls.Find(name, true)[0];
		}

		public static void Click(LinkLabel link)
		{
			// OnLinkClicked is protected, so it is called through reflection with the first link,
			// as a user click would.
			typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
			Pump();
		}

		// Pulsa un botón del asistente (NextButton, BackButton, InstallButton, FinishButton, CancelButton)
		public static void Press(SetupWizard wizard, string name)
		{
			Button button = Find<Button>(wizard, name);
			// PerformClick does nothing on a control that cannot be selected, and the wizard shows
			// and enables buttons together, so this check turns an unavailable button into a clear
			// failure.
			Assert.True(button.Visible && button.Enabled, name + " no está disponible.");
			button.PerformClick();
			Pump();
		}
	}
}
