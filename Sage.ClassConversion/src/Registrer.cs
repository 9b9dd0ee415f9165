/*
 * Loads a DLL once in the constructor, looks up its DllRegisterServer or DllUnregisterServer
 * export by name on each call and runs it, turning any failure into an Exception that names the
 * file. The module handle lives until Dispose frees it, so the object belongs in a using block.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.ClassConversion
{
	/// <summary>
	/// Registro en proceso de una DLL COM mediante sus funciones DllRegisterServer y DllUnregisterServer.
	/// </summary>
	public class Registrer : IDisposable
	{
		/// <summary>
		/// CharSet.Unicode makes the wide-character LoadLibraryW the entry point, so paths with
		/// non-ASCII characters load.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		private static extern IntPtr LoadLibrary(string fileName);

		/// <summary>
		/// Export names are single-byte strings, and GetProcAddress has only an ANSI form, so the
		/// name is marshalled as ANSI.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern IntPtr GetProcAddress(IntPtr module, string procName);

		[DllImport("kernel32.dll")]
		private static extern bool FreeLibrary(IntPtr module);

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate int DllRegisterFunction();

		private IntPtr _module;
		private readonly string _fileName;

		public Registrer(string fileName)
		{
			_fileName = fileName;
			_module = LoadLibrary(fileName);
			if (_module == IntPtr.Zero)
				throw new Exception(string.Format("No se ha podido cargar '{0}'.", fileName));
		}

		public void RegisterComDLL()
		{
			Call("DllRegisterServer");
		}

		public void UnRegisterComDLL()
		{
			Call("DllUnregisterServer");
		}

		private void Call(string function)
		{
			IntPtr address = GetProcAddress(_module, function);
			if (address == IntPtr.Zero)
				throw new Exception(string.Format("'{0}' no contiene {1}.", _fileName, function));
			// Only a result of 0 counts as success. Any other value, positive ones included,
			// throws and is printed as eight hex digits; for example, -2147024894 shows as
			// 80070002.
			int result = ((DllRegisterFunction)Marshal.GetDelegateForFunctionPointer(address, typeof(DllRegisterFunction)))();
			if (result != 0)
				throw new Exception(string.Format("Error {0:X8} en {1} de '{2}'.", result, function, _fileName));
		}

		public void Dispose()
		{
			// A second call does nothing, since the handle is reset to zero after the first.
			if (_module != IntPtr.Zero)
				FreeLibrary(_module);
			_module = IntPtr.Zero;
		}
	}
}
