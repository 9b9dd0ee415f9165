/*
 * Detects a second copy of the running assembly through a named mutex and, when one exists, brings
 * the earlier process's main window forward. ExistPrevInstance keeps the mutex on first start; on
 * later starts it calls ActivePrevinstance and throws if no window is found.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;

namespace Sage.Engine
{
	public class Application
	{
		private static System.Threading.Mutex instanceMutex;

		public static bool ExistPrevInstance(SessionType Type)
		{
			// Only Global selects the machine-wide namespace; Terminal and Setup both fall back to
			// the per-session Local prefix.
			string AppName = ((Type == SessionType.Global ? "Global\\" : "Local\\")) + Assembly.GetExecutingAssembly().GetName().Name;

			bool isNewInstance = false;

			try
			{
				System.Threading.Mutex m = new System.Threading.Mutex(false, AppName, out isNewInstance);
				if (isNewInstance)
				{
					// Holding the handle in the static field keeps the name held for the process's
					// lifetime.
					instanceMutex = m;
					return false; // no existe instancia previa
				}
				else
				{
					m.Close();
					// activar la instancia
					if (!ActivePrevinstance())
					{
						throw new Exception("La aplicación ya se está ejecutando.");
					}
					return true;
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public enum SessionType
		{
			Global,
			Terminal,
			Setup
		}

		private const int SW_SHOWNORMAL = 1;
		[DllImport("user32.dll", EntryPoint = "ShowWindow")]
		private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

		[DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
		private static extern int SetForegroundWindow(IntPtr hWnd);

		private static bool ActivePrevinstance()
		{
			Process p = Process.GetCurrentProcess();
			IntPtr hWnd = IntPtr.Zero;
			foreach (Process tmp in Process.GetProcessesByName(p.ProcessName))
			{
				if (tmp.Id != p.Id)
				{
					// Stops at the first other process with the same name, even when its handle is
					// zero.
					hWnd = tmp.MainWindowHandle;
					break;
				}
			}

			if (hWnd.Equals(IntPtr.Zero))
			{
				return false;
			}

			SetForegroundWindow(hWnd);
			ShowWindow(hWnd, SW_SHOWNORMAL);

			return true;
		}
	}
}
