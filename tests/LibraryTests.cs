/*
 * Exercises library pieces on their own, without the setup wizard: the single-instance guard, the
 * ProcessAsync job queue, the configuration lookup that picks a tools implementation, and the
 * reflection helpers. Each test drives a static member or a freshly created object directly and
 * checks the outcome with xUnit assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Sage.Registry;
using Xunit;

namespace Sage.Tests
{
	public class LibraryTests
	{
		[Fact]
		public void ExistPrevInstance_FirstCallFalse_SecondRefused()
		{
			// False on the first call means no earlier instance of a Setup session was found in
			// this process.
			Assert.False(Sage.Engine.Application.ExistPrevInstance(Sage.Engine.Application.SessionType.Setup));
			// Mono guarda los mutex con nombre por proceso: la segunda llamada ve la instancia previa
			// y, sin ventana que activar, la rechaza.
			Assert.Throws<Exception>(() => Sage.Engine.Application.ExistPrevInstance(Sage.Engine.Application.SessionType.Setup));
		}

		[Fact]
		public void ProcessAsync_RunsInOrder_WaitDrains_ThenRefuses()
		{
			List<int> done = new List<int>();
			ProcessAsync process = new ProcessAsync("test");
			// Five jobs are queued, each given its index as argument; each sleeps before
			// appending, so the exact sequence 0 to 4 in done shows they ran one after another in
			// queue order.
			for (int i = 0; i < 5; i++)
				process.Start(p => { Thread.Sleep(10); lock (done) done.Add((int) p); }, i);
			// Wait must block until the queue is drained and leave the process in the Stopped
			// state.
			process.Wait();
			Assert.Equal(new[] { 0, 1, 2, 3, 4 }, done);
			Assert.Equal(ProcessAsyncState.Stopped, process.Status);
			// Once stopped, a new Start is refused: 50 ms later no thread is active and done still
			// holds only the five earlier entries.
			process.Start(() => done.Add(9));
			Thread.Sleep(50);
			Assert.Equal(0, process.ActiveThreads());
			Assert.Equal(5, done.Count);
		}

		[Fact]
		public void ProcessAsync_Abort_EndsTheRunningJob()
		{
			ProcessAsync process = new ProcessAsync("abort");
			ManualResetEvent started = new ManualResetEvent(false);
			bool finished = false;
			// The job signals as soon as it runs, then sleeps 20 s; finished stays false unless
			// the job runs to its end.
			process.Start(() => { started.Set(); Thread.Sleep(20000); finished = true; });
			Assert.True(started.WaitOne(5000));
			DateTime start = DateTime.Now;
			process.Abort();
			// Abort must return well within 5 s, so it cannot have waited out the 20 s sleep.
			Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(5), "Abort ha esperado al fin del trabajo.");
			Assert.False(finished);
			Assert.Equal(ProcessAsyncState.Aborted, process.Status);
		}

		[Fact]
		public void Config_SettingsFileBesideAssembly_GivesInProcessTools()
		{
			// Configuration must not come through COM, and its file name must end in
			// Sage.Registry.Interface.config.
			Assert.False(Config.COMInstance);
			Assert.EndsWith("Sage.Registry.Interface.config", Config.FileName);
			Assert.Equal(new object[] { false, null, Config.FileName, true }, Config.GetValues());
			// GetTools must give the in-process Sage.Registry.Tools type, with no inherited
			// configuration.
			ITools tools = Config.GetTools();
			Assert.Equal("Sage.Registry.Tools", tools.GetType().FullName);
			Assert.Null(tools.InheritConfig);
		}

		[Fact]
		public void Reflection_CreateGetSetInvoke_EnumDescription()
		{
			string path = typeof(LibraryTests).Assembly.Location;
			// Sample, declared below, is created from this test assembly by path and type name,
			// then its property and both methods are reached only by name.
			object o = Reflection.CreateObject(path, "Sage.Tests.Sample");
			Reflection.SetPropertyValue(o, "Value", "abc");
			Assert.Equal("abc", Reflection.GetPropertyValue(o, "Value"));
			Assert.Equal("ABC", Reflection.InvokeMethod(o, "Upper"));
			Assert.Equal("abcd", Reflection.InvokeMethod(o, "Append", new object[] { "d" }));
			Assert.Equal("En ejecución", Reflection.GetEnumName(RemoteServiceStatus.Running));
			// An assembly path that does not exist makes CreateObject throw.
			Assert.Throws<Exception>(() => Reflection.CreateObject(Path.Combine(Path.GetTempPath(), "nada.dll"), "X"));
			// Un ensamblado '.Interface' firmado se resuelve con el cargado del mismo nombre y clave
			System.Reflection.Assembly xml = typeof(System.Xml.XmlDocument).Assembly;
			Assert.Same(xml, System.Reflection.Assembly.Load(xml.FullName.Replace("System.Xml,", "System.Xml.Interface,")));
		}
	}

	/// <summary>
	/// Target for the reflection test: one string property and two methods that read it; Upper
	/// throws on a null Value, so the test sets Value first.
	/// </summary>
	public class Sample
	{
		public string Value { get; set; }
		public string Upper() { return Value.ToUpper(); }
		public string Append(string s) { return Value + s; }
	}
}
