using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
		public static readonly string Root = Path.Combine(Path.GetTempPath(), "sage-tests");
		public static readonly string Programs = Path.Combine(Root, "Programs");
		public static readonly string Installation = Path.Combine(Root, "Shared", "Installation");
		public static readonly List<string> Dialogs = new List<string>();
		private static readonly Queue<DialogResult> Answers = new Queue<DialogResult>();

		public static string Bin
		{
			get { return Path.GetDirectoryName(typeof(Harness).Assembly.Location); }
		}

		// Instalación de ejemplo, su registro junto a Sage.Registry.dll y el log abierto
		public static void Machine(string product = "Logic Class")
		{
			StackErrorCollection.Close();
			if (Directory.Exists(Root))
				Directory.Delete(Root, true);
			Write(Path.Combine(Programs, "Logic.exe"), "viejo");
			Directory.CreateDirectory(Path.Combine(Root, "Data"));
			Directory.CreateDirectory(Path.Combine(Root, "Temp"));
			Write(Path.Combine(Installation, "Instalar.cfg"), "<Configuration Version=\"07.00.000\"><Setup><EULA><Message>Términos de la prueba.</Message></EULA></Setup></Configuration>");
			Write(Path.Combine(Installation, "Master", "contents.txt"), "[Aplica1]\nVersion=07.00.000\n");
			Write(Path.Combine(Installation, "Master", "Entorno", "contents.txt"), "[Aplica1]\nVersion=07.00.000\n");
			Zip(Path.Combine(Installation, "Master", "Entorno", "Files.zip"), "Murano/sgPlatformM.dll", "nuevo", "Murano/sgTrayM.dll", "bandeja");
			Zip(Path.Combine(Installation, "Requirements", "SageLicService.zip"), "Version.ini", "[Sage License Service]\nVersion=1.0.0\n", "Sage.LicService.exe", "servicio");
			Zip(Path.Combine(Installation, "Requirements", "SageSearchService.zip"), "Version.ini", "[Sage Search Service]\nVersion=1.0.0\n");
			Zip(Path.Combine(Installation, "Requirements", "SageSubscriptions.zip"), "Version.ini", "[SageGesLic]\nVersion=1.0.0\n", "SageGesLic.exe", "suscripciones");
			Sage.Registry.Tools tools = new Sage.Registry.Tools();
			File.Delete(Path.Combine(Bin, "SageRegistry." + tools.UserName + ".xml"));
			File.WriteAllText(tools.RegistryFile, string.Format(
				"<Registry Name=\"{0}\" Version=\"07.00.000\"><Connection DataSource=\"127.0.0.1,14330\" Catalog=\"EMPRESA\" />" +
				"<License Server=\"localhost\" Port=\"8888\" /><Paths PathPrograms=\"{1}\" PathServer=\"{2}\" DefaultPathData=\"{1}/../Data\" DefaultPathTemp=\"{1}/../Temp\" />" +
				"<Application Name=\"Logic Class\" Version=\"07.00.000\" /></Registry>", product, Programs, Path.Combine(Root, "Shared")));
			Environment.CurrentDirectory = Bin;
			StackErrorCollection.Open(Path.Combine(Root, "test.log"), true);
		}

		public static void Write(string fileName, string text)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(fileName));
			File.WriteAllText(fileName, text);
		}

		// Zip con pares nombre, contenido
		public static void Zip(string fileName, params string[] entries)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(fileName));
			using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
			{
				for (int i = 0; i < entries.Length; i += 2)
					zip.AddEntry(entries[i], entries[i + 1]);
				zip.Save(fileName);
			}
		}

		// Ejecuta el código en un hilo de interfaz; los MessageBox se contestan en orden con answers
		// (después, OK) y su texto queda en Dialogs.
		public static void Ui(Action action, params DialogResult[] answers)
		{
			Exception error = null;
			Dialogs.Clear();
			Answers.Clear();
			foreach (DialogResult answer in answers)
				Answers.Enqueue(answer);
			Thread thread = new Thread(() =>
			{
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
				foreach (Form form in Forms())
					form.Dispose();
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			Assert.True(thread.Join(180000), "La interfaz no ha terminado.");
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		public static List<Form> Forms()
		{
			List<Form> forms = new List<Form>();
			foreach (Form form in Application.OpenForms)
				forms.Add(form);
			return forms;
		}

		private static void Answer()
		{
			foreach (Form form in Forms())
			{
				FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				if (text != null && form.Visible && form.DialogResult == DialogResult.None)
				{
					Dialogs.Add((string) text.GetValue(form));
					form.DialogResult = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.OK;
					return;
				}
			}
		}

		public static void Pump(int times = 10)
		{
			for (int i = 0; i < times; i++)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		public static void WaitFor(Func<bool> condition)
		{
			DateTime limit = DateTime.Now.AddSeconds(60);
			while (!condition())
			{
				Assert.True(DateTime.Now < limit, "Tiempo de espera agotado.");
				Pump(1);
			}
		}

		public static SetupWizard Wizard()
		{
			SetupWizard wizard = new SetupWizard();
			wizard.Show();
			Pump();
			return wizard;
		}

		public static WizardPage Active(SetupWizard wizard)
		{
			return wizard.Pages.Find(p => p.Visible);
		}

		public static T Find<T>(Control parent, string name) where T : Control
		{
			return (T) parent.Controls.Find(name, true)[0];
		}

		// Pulsa un botón del asistente (NextButton, BackButton, InstallButton, FinishButton, CancelButton)
		public static void Press(SetupWizard wizard, string name)
		{
			Button button = Find<Button>(wizard, name);
			Assert.True(button.Visible && button.Enabled, name + " no está disponible.");
			button.PerformClick();
			Pump();
		}
	}
}
