using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using Microsoft.Win32;

namespace Sage.Registry
{
	#region Sage.Registry.Config.cs
	public sealed class Config
	{
		static private bool _comInstance = true;
		static private string _credentials = null;
		static private string _fileName = null;

		static Config()
		{
			Configuration config = null;

			try
			{
				string assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
				// The names are tried in this order, and the first file that exists and opens with
				// HasFile set wins. Later names are used only when the earlier ones are absent.
				string[] names = {"Sage.Registry.config", "Sage.Registry.Interface.config", "Sage.Registry.dll.config", "Sage.Registry.Interface.dll.config"};

				string path = Path.GetDirectoryName(assemblyPath);
				foreach (string name in names)
				{
					string fileName = Path.Combine(path, name);
					if (File.Exists(fileName))
					{
						ExeConfigurationFileMap configFileMap = new ExeConfigurationFileMap();
						configFileMap.ExeConfigFilename = fileName;

						// Opening a mapped file can throw on malformed XML. The outer catch then
						// leaves config as it was, so the settings keep their defaults.
						config= ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);
						// The loop stops only on a configuration that really has a backing file.
						// An existing file that fails that check lets the search go on to the next
						// name.
						if (config.HasFile)
							break;
					}
				}
			}
			catch
			{}

			if ((config != null) && (config.HasFile))
			{
				try
				{
					// A missing COMInstance key makes the indexer return null, and the
					// NullReferenceException is swallowed, so the default true stays. A key that
					// is present but not "true" or "false" makes TryParse write false, which
					// switches GetTools to the in-process path.
					bool.TryParse(config.AppSettings.Settings["COMInstance"].Value, out _comInstance);
				}
				catch
				{}
				try
				{
					// When the Credentials key is missing, the value stays null.
					_credentials = config.AppSettings.Settings["Credentials"].Value;
				}
				catch
				{}
				try
				{
					// HasFile is derived from this path, so a failure here makes the whole class
					// report that no configuration file exists.
					_fileName = config.FilePath;
				}
				catch
				{}
			}
		}

		static public bool COMInstance
		{
			get { return _comInstance; }
			set { _comInstance = value; }
		}

		static public string Credentials
		{
			get { return _credentials; }
			set { _credentials = value; }
		}

		static public string FileName
		{
			get { return _fileName; }
		}

		static public bool HasFile
		{
			get { return !string.IsNullOrEmpty(_fileName); }
		}

		/// <summary>
		/// Creates the tools object. The in-process assembly is tried only when COMInstance is
		/// false, and any failure there is swallowed. The COM ProgID is then always tried as the
		/// fallback.
		/// </summary>
		static public ITools GetTools()
		{
			ITools tools = null;

			try
			{
				if (!COMInstance)
					tools = (ITools) Reflection.CreateObject("Sage.Registry.dll", "Sage.Registry.Tools");
			}
			catch
			{}
			if (tools == null)
			{
				tools = (ITools) Reflection.CreateObject("Sage_Registry.Tools");
				// Only the COM-created instance receives this side's configuration values, through
				// InheritConfig. The in-process instance gets nothing from here. An unregistered
				// ProgID gives null, which the check below reports.
				if (tools != null)
					tools.InheritConfig = GetValues();
			}
			if (tools == null)
				throw new Exception("Error al crear objeto Sage_Registry.Tools. No está registrada Sage.Registry.dll.");
			return(tools);
		}

		/// <summary>
		/// Callers read this array by position: 0 COMInstance, 1 Credentials, 2 FileName, 3
		/// HasFile. Reordering it breaks InheritConfig consumers.
		/// </summary>
		static public object[] GetValues()
		{
			object[] list = new object[4];

			list[0] = _comInstance;
			list[1] = _credentials;
			list[2] = _fileName;
			list[3] = HasFile;
			return(list);
		}
	}
	#endregion

	#region Sage.Registry.ProcessAsync.cs
	/// <summary>
	/// Runs queued jobs strictly one after another on a single background worker thread, in the
	/// order they were added. Each job still gets its own Thread object.
	/// </summary>
	[ComVisible(false)]
	public class ProcessAsync
	{
		private List<Exception> _errors = new List<Exception>();
		private List<ProcessAsyncItem> _threads;
		private string _name = "";
		private ProcessAsyncState _status;
		private ThreadPriority _priority = ThreadPriority.Normal;
		private bool _isBackground;
		private Thread _workingThread;
		private bool _cancelWorkingThread = false;

		public ProcessAsync(string name)
		{
			_name = name;
		}

		public ProcessAsync(string name, bool isBackground, ThreadPriority priority)
		{
			_name = name;
			_isBackground = isBackground;
			_priority = priority;
		}

		#region "Propiedades"
		public string Name
		{
			get { return _name; }
		}

		public ProcessAsyncState Status
		{
			get { return _status; }
		}

		public bool IsBackground
		{
			get { return _isBackground; }
			set { _isBackground = value; }
		}

		public ThreadPriority Priority
		{
			get { return _priority; }
			set { _priority = value; }
		}

		public List<Exception> Errors
		{
			get { return _errors; }
		}
		#endregion

		#region "Métodos"
		// ******************************************************************
		// Método: Start
		// Inicia un nuevo proceso
		//
		public void Start(ThreadStart threadStart)
		{
			// Jobs are accepted only before the first start (Unstarted) or while Running. After Cancel,
			// Abort or Wait the call is silently ignored. Once Wait has set Stopped, this instance
			// never accepts jobs again, because only AddThread sets Running.
			if ((_status == ProcessAsyncState.Unstarted) || (_status == ProcessAsyncState.Running))
			{
				Thread thread = new Thread(threadStart);
				AddThread(thread, null);
			}
		}

		// ******************************************************************
		// Método: Start
		// Inicia un nuevo proceso pasándole un objeto de tipo object como argumento
		//
		public void Start(ParameterizedThreadStart threadStart, object parameters)
		{
			// The same acceptance rule as the parameterless overload applies here.
			if ((_status == ProcessAsyncState.Unstarted) || (_status == ProcessAsyncState.Running))
			{
				Thread thread = new Thread(threadStart);
				AddThread(thread, parameters);
			}
		}

		// ******************************************************************
		// Método: AddThread
		// Añade el nuevo proceso a la lista de procesos o hilos y los inicia
		//
		void AddThread(Thread thread, object parameters)
		{
			// Asignamos las propiedades comunes a los hilos
			thread.Name = _name;
			// Name, IsBackground and Priority are copied when the job is queued. Changing the
			// properties later affects only jobs queued afterwards.
			thread.IsBackground = _isBackground;
			thread.Priority = _priority;

			// Añadimos el hilo a la lista. Si esta no está creada, la crea
			if (_threads == null)
				_threads = new List<ProcessAsyncItem>();
			// The worker removes items from this list concurrently, so every add and remove goes
			// through the same lock. The check for a running worker is made under it too: a worker
			// that has found the list empty has already cleared _workingThread.
			lock (_threads)
			{
				_threads.Add(new ProcessAsyncItem(thread, parameters));

				// Indicamos que se está ejecutando un proceso asincrono
				_status = ProcessAsyncState.Running;

				// Comprobamos que el hilo de trabajo existe y está ejecutando
				if ((_workingThread == null) || (!_workingThread.IsAlive))
				{
					// No existe o no se está ejecutando, por ello crearemos uno nuevo
					_workingThread = new Thread(StartThreads);
					_workingThread.Name = _name + "_WorkingThread";
					// The worker is a background thread, so it does not by itself keep the process
					// alive, whatever IsBackground is for the jobs.
					_workingThread.IsBackground = true;
					_workingThread.Start();
				}
			}
		}

		// ******************************************************************
		// Método: StartThreads
		// Iteración sobre los hilos para su arranque y ejecución
		//
		private void StartThreads()
		{
			// The worker is started only after the first AddThread, so in practice both checks
			// pass. They guard direct calls.
			if (_threads == null)
				return;

			if (_workingThread == null)
				return;

			int i = 0;
			while (true)
			{
				// Comprobamos si el hilo principal ha solicitado finalizar la ejecución
				if (_cancelWorkingThread)
					return;

				// Comprobamos si aún hay hilos en la lista; si no, el hilo de trabajo termina
				lock (_threads)
				{
					if (_threads.Count <= 0)
					{
						_workingThread = null;
						break;
					}
				}

				// Obtenemos el hilo a procesar
				ProcessAsyncItem threadItem = _threads[0];
				try
				{
					// Iniciamos el hilo
					Thread thread = threadItem.Thread;
					object parameters = threadItem.Parameters;

					// Lanzamos el proceso
					if (parameters != null)
						thread.Start(parameters);
					else
						thread.Start();

					// Esperamos su finalización
					thread.Join();

					// Eliminamos el hilo de la lista
					lock (_threads)
					{
						_threads.Remove(threadItem);
					}
				}
				catch(Exception e)
				{
					// Se ha producido un error en el hilo de ejecución
					Exception newException = new Exception("Se ha producido un error al ejecutar el método " + _workingThread.Name + ".", e);
					AddError(newException);

					// Ha producido un error al ejecutar el hilo, le eliminamos de la lista
					if (threadItem != null)
					{
						lock (_threads)
						{
							_threads.Remove(threadItem);
						}
					}
				}
				i++;
			}
		}

		// ******************************************************************
		// Método: Abort
		// Finaliza los procesos de forma forzada
		//
		public void Abort()
		{
			// Abort acts only while Running. It marks the state, asks the worker to stop, aborts any
			// listed thread that is still alive, so the worker's Join returns, and then waits until
			// the worker has exited.
			if (_status == ProcessAsyncState.Running)
			{
				// Indicamos que el proceso ha sido cancelado
				_status = ProcessAsyncState.Aborted;

				// Indicamos que solicitamos el cierre del hilo de ejecución
				_cancelWorkingThread = true;

				// Abortamos los hilos creados
				if (_threads != null)
				{
					// Finalizamos los hilos pendientes de forma forzada
					for(int i = 0; i < _threads.Count; i++)
					{
						try
						{
							// Obtenemos el hilo
							Thread thread = _threads[i].Thread;

							// Si el hilo no ha finalizado de forma normal, le finalizamos
							if (thread.IsAlive)
								thread.Abort();
						}
						catch{}
					}

					// Esperamos a que finalice el hilo de trabajo
					do{}
					while ((_workingThread != null) && (_workingThread.IsAlive));
				}
			}
		}

		// ******************************************************************
		// Método: Cancel
		// Finaliza los procesos de forma normal
		//
		public void Cancel()
		{
			// Cancel does not wait and does not touch threads. The current job finishes, and the
			// jobs still queued stay in the list without ever starting.
			if (_status == ProcessAsyncState.Running)
			{
				// Indicamos que el proceso ha sido cancelado
				_status = ProcessAsyncState.Cancelled;

				// Indicamos que solicitamos el cierre del hilo de ejecución
				_cancelWorkingThread = true;
			}
		}

		// ******************************************************************
		// Método: Wait
		// Espera forzada hasta que se realicen todos los procesos
		//
		public void Wait()
		{
			// Wait blocks the caller until the worker has drained the queue. While it waits the
			// status is Waiting, so Start calls from other threads are ignored.
			if (_status != ProcessAsyncState.Stopped)
			{
				// Indicamos que esperamos la finalización del proceso
				_status = ProcessAsyncState.Waiting;

				if ((_threads != null) && (_workingThread != null))
				{
					// Esperamos la finalización del método o función
					do{}
					while((_workingThread != null) && (_workingThread.IsAlive));
				}

				// Indicamos que no hay ningún proceso asincrono en ejecución
				_status = ProcessAsyncState.Stopped;
			}
		}

		// ******************************************************************
		// Método: ActiveThreads
		// Obtiene el número de hilos en espera
		//
		public int ActiveThreads()
		{
			// The count includes the job that is currently running, and it is 0 before the first
			// job is queued.
			if (_threads != null)
				return(_threads.Count);
			return(0);
		}

		// ******************************************************************
		// Método: AddError
		// Añade el error a la lista
		//
		public void AddError(Exception error)
		{
			// Jobs and the worker may report errors from different threads, so additions are
			// serialized.
			lock (_errors)
			{
				_errors.Add(error);
			}
		}
		#endregion
	}
	#endregion

	#region Sage.Registry.ProcessAsyncItem.cs
	class ProcessAsyncItem
	{
		public ProcessAsyncItem(Thread thread, object parameters)
		{
			this.Thread = thread;
			this.Parameters = parameters;
		}

		public Thread Thread { get; set; }
		public object Parameters { get; set; }
	}
	#endregion

	#region Sage.Registry.Reflection.cs
	public sealed class Reflection
	{
		// ******************************************************************
		// Constructor de la clase
		//
		static Reflection()
		{
			// The handler is registered once per AppDomain, the first time any member of
			// Reflection is touched.
			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
		}

		// ******************************************************************
		// Método: CurrentDomain_AssemblyResolve
		//
		private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			// Tries three steps in order: an already loaded assembly with the same full name, then
			// the ".Interface" mapping when the caller is unknown, and then a file next to the
			// requesting assembly.
			if ((args == null) || string.IsNullOrEmpty(args.Name))
				return(null);

			// Buscamos el ensamblado en el dominio
			foreach(Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				// The full display name is compared case-insensitively, so version, culture and
				// key token must all match.
				if (string.Compare(asm.FullName, args.Name, true) == 0)
					return(asm);
			}

			// No lo ha encontrado. El que llama a la función
			Assembly requesting = (Assembly) Reflection.GetPropertyValue(args, "RequestingAssembly");
			if (requesting == null)
			{
				// No sabe quién le llama
				// Si asm contiene '.Interface' buscará otro ensamblado que firmado con la clave pública del actual apunte a Sage.Registry.dll
				if (args.Name.IndexOf(".Interface", System.StringComparison.InvariantCultureIgnoreCase) > 0)
				{
					System.Reflection.AssemblyName assemblyName = new System.Reflection.AssemblyName(args.Name);
					string assemblyNameToSearch = assemblyName.Name.Replace(".Interface", "");
					byte[] publicKeyToSearch = assemblyName.GetPublicKeyToken();

					foreach (System.Reflection.Assembly foundAssembly in System.AppDomain.CurrentDomain.GetAssemblies())
					{
						AssemblyName foundAssemblyName = foundAssembly.GetName();
						if (string.Compare(foundAssemblyName.Name, assemblyNameToSearch, true) == 0)
						{
							byte[] publicKeyFound = foundAssemblyName.GetPublicKeyToken();

							// Buscamos que la clave pública sea la misma (la petición sólo lleva su token)
							if (StructuralComparisons.StructuralEqualityComparer.Equals(publicKeyFound, publicKeyToSearch))
								requesting = foundAssembly;
						}
					}
				}
				// Returns null when nothing matched, which lets the runtime report the load
				// failure.
				return(requesting);
			}

			try
			{
				// Comprobamos si el ensamblado tiene una referencia de versión
				AssemblyName name = new AssemblyName(args.Name);

				string path = Path.GetDirectoryName(requesting.Location);
				// Only the simple name is used. The version in the request is ignored, and
				// whatever file sits beside the requesting assembly is loaded.
				string fullName = Path.Combine(path, name.Name);

				// Comprobamos que la extensión es correcta
				if (!fullName.EndsWith(".dll", StringComparison.InvariantCultureIgnoreCase))
					fullName += ".dll";

				// Any failure here, such as a missing file or a bad image, yields null instead of
				// an exception inside the resolve event.
				Assembly asm = Assembly.LoadFile(fullName);
				return(asm);
			}
			catch
			{
				return(null);
			}
		}

		// ******************************************************************
		// Método: CreateObject
		// Ejemplo: Sage_Registry.Tools
		//
		static public object CreateObject(string progID)
		{
			// Returns null when the ProgID is not registered on this machine.
			Type type = Type.GetTypeFromProgID(progID);

			if (type == null)
				return(null);

			return(CreateObject(type));
		}

		// ******************************************************************
		// Método: CreateObject
		// Ejemplo: Sage.Registry.dll
		//
		static public object CreateObject(string assemblyName, string className)
		{
			// A relative name is resolved against this assembly's folder, not the process's
			// current directory.
			if (!Path.IsPathRooted(assemblyName))
				assemblyName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), assemblyName);
			if (!File.Exists(assemblyName))
				throw new Exception(string.Format("No se ha encontrado '{0}'.", assemblyName));

			Assembly assembly = Assembly.LoadFile(assemblyName);
			if (assembly == null)
				throw new Exception(string.Format("No se ha encontrado '{0}'.", assemblyName));

			Type type = assembly.GetType(className);
			if (type == null)
				type = assembly.GetType(className + "Class");
			if (type == null)
				return(null);

			return(CreateObject(type));
		}

		// ******************************************************************
		// Método: CreateObject
		// Este método es para no tener que controlar las excepciones cada vez
		// que se quiera crear una instancia.
		//
		static public object CreateObject(Type type)
		{
			// Creation is attempted twice. Only the two registry exception types, matched by full
			// name, are passed to the caller as the unwrapped inner exception. Every other failure
			// falls through to a second attempt through the assembly.
			try
			{
				return(Activator.CreateInstance(type));
			}
			catch (Exception ex)
			{
				if (ex is TargetInvocationException)
				{
					if (string.Compare(ex.InnerException.GetType().FullName, "Sage.Registry.ExecutionException", true) == 0)
						throw ex.InnerException;
					if (string.Compare(ex.InnerException.GetType().FullName, "Sage.Registry.AssemblyException", true) == 0)
						throw ex.InnerException;
				}
			}

			return(type.Assembly.CreateInstance(type.FullName));
		}

		// ******************************************************************
		// Método: GetType
		// Obtiene un tipo de un ensamblado indicado por su ruta.
		//
		static public Type GetType(string assemblyName, string name)
		{
			if (!Path.IsPathRooted(assemblyName))
				assemblyName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), assemblyName);
			if (!File.Exists(assemblyName))
				throw new Exception(string.Format("No se ha encontrado '{0}'.", assemblyName));

			Assembly assembly = Assembly.LoadFile(assemblyName);
			Type type = assembly.GetType(name);
			return(type);
		}

		// ******************************************************************
		// Método: GetPropertyValue
		// Obtiene el valor de una determinada propiedad de un objeto
		// Si o es de tipo System.Type, estaremos tratando con una propiedad estática.
		//
		static public object GetPropertyValue(object o, string propertyName)
		{
			BindingFlags flags;

			// Comprobamos que el objeto no sea nulo
			if (o == null)
				return(null);

			// Obtenemos las banderas
			flags = BindingFlags.Instance;

			// Obtenemos el tipo del objeto
			Type t = o.GetType();

			// El objeto que pasamos es de tipo COM?
			if (string.Compare(t.FullName, "System.__ComObject", false, CultureInfo.InvariantCulture) == 0)
			{
				return(t.InvokeMember(propertyName, BindingFlags.GetProperty, null, o, null));
			}

			// El objeto que pasamos es de tipo Type?
			if (o is Type)
			{
				// A Type argument means a public static property of that type.
				t = (Type) o;
				o = null;
				flags = BindingFlags.Static;
			}

			// Obtenemos la referencia a la propiedad
			PropertyInfo info = t.GetProperty(propertyName, flags | BindingFlags.Public);
			// Null is returned both for a missing or non-public property and for a property whose
			// value is null. Callers cannot tell the two apart.
			if (info != null)
				return(info.GetValue(o, null));
			return(null);
		}

		// ******************************************************************
		// Método: SetPropertyValue
		// Asigna el valor de una propiedad de un objeto
		//
		static public void SetPropertyValue(object o, string propertyName, object value)
		{
			BindingFlags flags;

			// Comprobamos que el objeto no sea nulo
			if (o == null)
				return;

			// Obtenemos las banderas
			flags = BindingFlags.Instance;

			// Obtenemos el tipo del objeto
			Type t = o.GetType();
			// COM objects are set by name through IDispatch.
			if (string.Compare(t.FullName, "System.__ComObject", false, CultureInfo.InvariantCulture) == 0)
				t.InvokeMember(propertyName, BindingFlags.SetProperty, null, o, new object[] { value });

			// El objeto que pasamos es de tipo Type?
			if (o is Type)
			{
				t = (Type) o;
				o = null;
				flags = BindingFlags.Static;
			}

			// Obtenemos la referencia a la propiedad
			PropertyInfo info = t.GetProperty(propertyName, flags | BindingFlags.Public);
			// A missing or non-public property is ignored without an error.
			if (info != null)
				info.SetValue(o, value, null);
		}

		// ******************************************************************
		// Método: InvokeMethod
		// Ejecuta un método
		//
		static public object InvokeMethod(object o, string methodName)
		{
			BindingFlags flags;

			// Comprobamos que el objeto no sea nulo
			if (o == null)
				return(null);

			// Obtenemos las banderas
			flags = BindingFlags.Instance;

			// Obtenemos el tipo del objeto
			Type t = o.GetType();

			// El objeto que pasamos es de tipo COM?
			if (string.Compare(o.GetType().FullName, "System.__ComObject", false, CultureInfo.InvariantCulture) == 0)
			{
				// COM methods are called by name with no arguments.
				return(t.InvokeMember(methodName, BindingFlags.InvokeMethod, null, o, null));
			}

			// El objeto que pasamos es de tipo Type?
			if (o is Type)
			{
				t = (Type) o;
				o = null;
				flags = BindingFlags.Static;
			}

			// Obtenemos la referencia al método
			MethodInfo method = t.GetMethod(methodName, flags | BindingFlags.Public);
			if (method != null)
				return(method.Invoke(o, null));
			return(null);
		}

		// ******************************************************************
		// Método: InvokeMethod
		// Ejecuta un método
		//
		static public object InvokeMethod(object o, string methodName, object[] values)
		{
			// The signature is built from the runtime types of the arguments. A null element
			// throws here, and an argument of a derived type may miss a method that declares the
			// base type, which leaves the lookup to rely on the by-name fallback.
			Type[] types = null;

			if (values != null)
			{
				types = new Type[values.Length];
				for (int i = 0; i < values.Length; i++)
					types[i] = values[i].GetType();
			}

			return(InvokeMethod(o, methodName, types, values));
		}

		// ******************************************************************
		// Método: InvokeMethod
		// Ejecuta un método
		//
		static public object InvokeMethod(object o, string methodName, Type[] types, object[] values)
		{
			BindingFlags flags;

			// Comprobamos que el objeto no sea nulo
			if (o == null)
				return(null);

			// Obtenemos las banderas
			flags = BindingFlags.Instance;

			// Obtenemos el tipo del objeto
			Type t = o.GetType();

			// El objeto que pasamos es de tipo COM?
			if (string.Compare(t.FullName, "System.__ComObject", false, CultureInfo.InvariantCulture) == 0)
				return(t.InvokeMember(methodName, BindingFlags.InvokeMethod, null, o, values));

			// El objeto que pasamos es de tipo Type?
			if (o is Type)
			{
				t = (Type) o;
				o = null;
				flags = BindingFlags.Static;
			}

			// Obtenemos la referencia al método
			MethodInfo method = t.GetMethod(methodName, flags | BindingFlags.Public, null, types, null);
			if (method != null)
				return(method.Invoke(o, values));
			method = t.GetMethod(methodName, flags | BindingFlags.Public);
			if (method != null)
				return(method.Invoke(o, values));
			return(null);
		}

		// ******************************************************************
		// Método: InvokeMethod
		// Ejecuta un método
		//
		static public object InvokeMethod(object o, string methodName, Type[] types, ref object[] values)
		{
			BindingFlags flags;

			// Comprobamos que el objeto no sea nulo
			if (o == null)
				return(null);

			// Obtenemos las banderas
			flags = BindingFlags.Instance;

			// Obtenemos el tipo del objeto
			Type t = o.GetType();

			// El objeto que pasamos es de tipo COM?
			if (string.Compare(t.FullName, "System.__ComObject", false, CultureInfo.InvariantCulture) == 0)
			{
				if (types != null)
				{
					// Marks each position whose Type is by-ref, so IDispatch copies the updated
					// values back into the values array.
					ParameterModifier modifier = new ParameterModifier(types.Length);
					for (int i = 0; i < types.Length; i++)
						modifier[i] = types[i].IsByRef;
					ParameterModifier[] modifiers = new ParameterModifier[] { modifier };

					return(t.InvokeMember(methodName, BindingFlags.InvokeMethod, null, o, values, modifiers, null, null));
				}
				else
					return(t.InvokeMember(methodName, BindingFlags.InvokeMethod, null, o, values));
			}

			// El objeto que pasamos es de tipo Type?
			if (o is Type)
			{
				t = (Type) o;
				o = null;
				flags = BindingFlags.Static;
			}

			// Obtenemos la referencia al método
			MethodInfo method = t.GetMethod(methodName, flags | BindingFlags.Public, null, types, null);
			if (method != null)
				return(method.Invoke(o, values));
			method = t.GetMethod(methodName, flags | BindingFlags.Public);
			if (method != null)
				return(method.Invoke(o, values));
			return(null);
		}

		// ******************************************************************
		// Método: GetExecutingAssemblyPath
		// Obtiene la ruta donde reside el ejecutable que carga esta DLL.
		//
		static public string GetExecutingAssemblyPath(object o, string registryKey = null)
		{
			// Returns a directory, trying in order the assembly of the type, the COM registration
			// under HKCR, this assembly, the entry assembly and the process module. It returns an
			// empty string when every step fails.
			string path = "";

			// Si el objeto que pasamos no es un tipo, lo convertimos en uno
			if (o != null)
			{
				// Accepts either a Type or an instance.
				Type type = o is Type ? o as Type : o.GetType();

				if (!type.IsCOMObject)
				{
					path = Path.GetDirectoryName(type.Assembly.Location);
				}
				else
				{
					if (!string.IsNullOrEmpty(registryKey))
					{
						try
						{
							// HKCR\<registryKey>\CLSID gives the class id in its default value.
							// That id then leads to the InprocServer32 CodeBase of the registered
							// .NET server. Any missing key or value ends in the catch and leaves
							// the path empty.
							RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(registryKey + "\\CLSID");
							string valor = (string) key.GetValue("");
							key.Close();
							key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("CLSID\\\\" + valor + "\\InprocServer32");
							valor = (string) key.GetValue("CodeBase");
							key.Close();
							valor = valor.Replace("file:///", "");
							path = Path.GetDirectoryName(valor);
						}
						catch
						{}
					}
				}
			}
			
			// No ha encontrado nada. Probamos con el método siguiente
			if (String.IsNullOrEmpty(path))
			{
				// Probamos con el ensamblado actual
				try
				{
					path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				}
				catch
				{}
			}

			// Probando con el EntryAssembly
			if (string.IsNullOrEmpty(path))
			{
				try
				{
					Assembly asm = Assembly.GetEntryAssembly();
					if (asm != null)
						path = asm.Location;
				}
				catch
				{}
			}

			// Si el ensamblado es nulo, intentamos obtener el path del proceso
			if (string.IsNullOrEmpty(path))
			{
				try
				{
					Process proc = Process.GetCurrentProcess();
					path = proc.MainModule.FileName;
				}
				catch
				{}
			}

			// Devolvemos la ruta encontrada
			return(path);
		}

		// ******************************************************************
		// Método: GetEnumName
		// Devuelve una enumeración con su descripción
		//
		static public string GetEnumName(object value)
		{
			// Returns the enum's DescriptionAttribute text when it has one, and the member name
			// otherwise. Values that are not enums return ToString.
			if (value is Enum)
			{
				Type type = value.GetType();
				string enumName = Enum.GetName(type, value);
				MemberInfo[] details = type.GetMember(enumName);

				if (details != null && details.Length > 0)
				{
					DescriptionAttribute attribute = (DescriptionAttribute) Attribute.GetCustomAttribute(details[0], typeof(DescriptionAttribute));
					if (attribute != null)
						return(attribute.Description);
				}
				return(enumName);
			}
			return(value.ToString());
		}
	}
	#endregion

	#region Sage.Registry.ICrypt.cs
	/// <summary>
	/// Interfaz pública para la clase Crypt
	/// </summary>
	[ComVisible(true)]
	[Guid("6E787B82-D654-496D-88B9-EE88C6E584B4")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ICrypt
	{
		/// <summary>
		/// Cifrar texto
		/// </summary>
		/// <param name="plainText">Texto a cifrar</param>
		/// <returns>Texto cifrado</returns>
		string Encrypt(string plainText, long key = 0);

		/// <summary>
		/// Descifrar texto
		/// </summary>
		/// <param name="encryptedText">Texto cifrado</param>
		/// <returns>Texto descifrado</returns>
		string Decrypt(string encryptedText, long key = 0);
	}
	#endregion

	#region Sage.Registry.IERPLic.cs
	/// <summary>
	/// Interfaz pública de licencias del ERP
	/// </summary>
	[ComVisible(true)]
	[Guid("2DB21FCF-8491-4FE1-88D0-8074BBC3D433")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IERPLic
	{
		/// <summary>
		/// Clave de cifrado
		/// </summary>
		string Key { get; }

		/// <summary>
		/// Mensaje del último error
		/// </summary>
		string LastError { get; }

		/// <summary>
		/// Inicializa la clase con los datos del fichero de licencia
		/// </summary>
		/// <param name="encryptedText">Datos del fichero de licencia</param>
		void Initialize(string encryptedText);

		/// <summary>
		/// Obtener número de versión del producto instalado en el servidor indicado
		/// </summary>
		/// <param name="serverName">Servidor en el que está instalado Sage REM</param>
		/// <param name="port">Puerto por el que escucha Sage REM</param>
		/// <returns>Número de versión del producto instalado</returns>
		string GetVersion(string serverName, int port);

		/// <summary>
		/// Obtener los módulos a los que el cliente tiene licencia
		/// </summary>
		/// <param name="serverName">Servidor en el que está instalado Sage REM</param>
		/// <param name="port">Puerto por el que escucha Sage REM</param>
		/// <param name="catalog">Catálogo del servidor indicado</param>
		/// <returns>Módulos a los que tiene licencia</returns>
		string GetModule(string serverName, int port, string dataSource = "", string catalog = "");

		/// <summary>
		/// Libera recursos
		/// </summary>
		void Dispose();
	}
	#endregion

	#region Sage.Registry.IProcessInfo.cs
	/// <summary>
	/// COM clients bind to this Guid, and the dual interface's vtable follows member order.
	/// Changing either the Guid or the order breaks compiled clients.
	/// </summary>
	[ComVisible(true)]
	[Guid("0740678A-D559-453C-9DC6-70C6067F3A40")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IProcessInfo
	{
		#region Properties
		/// <summary>
		/// Recupera la ruta del ejecutable que ha lanzado el proceso
		/// </summary>
		string FileName { get; }

		/// <summary>
		///  Get the system handle of the thread. 
		/// </summary>
		IntPtr Handle { get; }

		/// <summary>
		/// Identificador del proceso
		/// </summary>
		int Id { get; }

		/// <summary>
		///  Gets the window handle of the main window of the  process. 
		/// </summary>
		IntPtr MainWindowHandle { get; }

		/// <summary>
		/// Recupera el título de la ventana del proceso que lo invocó
		/// </summary>
		string MainWindowTitle { get; }

		/// <summary>
		/// Recupera el nombre del proceso
		/// </summary>
		string ProcessName { get; }

		/// <summary>
		///  Gets a value indicating whether the user interface of the process is responding.
		/// </summary>
		bool Responding { get; }

		/// <summary>
		///  Get the session identifier for the SageRegistryProcess.
		/// </summary>
		int SessionId { get; }

		/// <summary>
		///  Gets the time that the associated process was started.
		/// </summary>
		DateTime StartTime { get; }
		#endregion

		#region Methods
		/// <summary>
		///  Compara la hora de inicio con la de otro proceso.
		/// </summary>
		int CompareStartTime(IProcessInfo process);
		#endregion
	}
	#endregion

	#region Sage.Registry.IProcesses.cs
	/// <summary>
	/// The same Guid and member-order rule applies to this interface and the other dual interfaces.
	/// </summary>
	[ComVisible(true)]
	[Guid("3750942A-CF3E-4F9D-A2C5-CA83A19D8F87")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IProcesses
	{
		#region Properties
		int Count { get; }
		#endregion

		#region Methods
		/// <summary>
		/// The wmi parameter defaults to true for COM callers that omit it.
		/// </summary>
		void Load(string path, bool wmi = true);
		IProcessInfo GetProcess(int index);
		IProcessInfo GetCurrentProcess();
		IProcessInfo GetProcessById(int processId);
		/// <summary>
		/// The optional allSessions parameter defaults to false for callers that omit it.
		/// </summary>
		void GetProcessesByName(string processName, bool allSessions = false);
		#endregion
	}
	#endregion

	#region Sage.Registry.IRemoteConnection.cs
	/// <summary>
	/// Interfaz RemoteConnection
	/// </summary>
	public interface IRemoteConnection
	{
		string ComputerName { get; set; }
		string Provider { get; set; }
		string MultipleConnection { get; set; }
	}
	#endregion

	#region Sage.Registry.IRemoteService.cs
	/// <summary>
	/// Interfaz RemoteService
	/// </summary>
	[ComVisible(true)]
	[Guid("4052DDE4-0032-4F8A-AD1F-A37F560570D1")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRemoteService
	{
		/// <summary>
		/// serverName, port and serviceName follow the same pattern as the licence calls in
		/// IERPLic.
		/// </summary>
		RemoteServiceStatus GetServiceStatus(string serverName, int port, string serviceName);
		void StartService(string serverName, int port, string serviceName);
		void StopService(string serverName, int port, string serviceName);
	}
	#endregion

	#region Sage.Registry.ISageRegistry.cs
	/// <summary>
	/// Interfaz pública para la clase SageRegistry
	/// </summary>
	[ComVisible(true)]
	[Guid("B315EF09-228E-44B2-B742-EFD265AF127B")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ISageRegistry
	{
		/// <summary>
		/// Fecha de escritura
		/// </summary>
		DateTime LastWriteTime { get; set; }

		/// <summary>
		/// Modo de ejecución
		/// </summary>
		ModeType Mode { get; set; }

		/// <summary>
		/// Nombre
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Versión
		/// </summary>
		string Version { get; set; }

		/// <summary>
		/// Copia de una clase
		/// </summary>
		/// <param name="o">Objeto pasado por parámetro</param>
		void Copy(ISageRegistry o);

		/// <summary>
		/// Información
		/// </summary>
		ISageRegistryGlobal Global { get; set; }


		/// <summary>
		/// Información
		/// </summary>
		ISageRegistryLocal Local { get; set; }

		/// <summary>
		/// Determina si hay un cambio en los valores
		/// </summary>
		bool HasChange();

		/// <summary>
		/// Actualiza la información
		/// </summary>
		void Updated();

		/// <summary>
		/// Path del fichero de configuración
		/// </summary>
		string FileName { get; }

		/// <summary>
		/// Determina si el fichero ha sido modificado
		/// </summary>
		bool HasFileChanged();

		/// <summary>
		/// Conexión remota
		/// </summary>
		IRemoteConnection RemoteConnection { get; }

	}
	#endregion

	#region Sage.Registry.ISageRegistryASP.cs
	/// <summary>
	/// Interfaz pública para la clase SageRegistryASP
	/// </summary>
	[ComVisible(true)]
	[Guid("44245000-1106-4892-9E9C-EC281EDBA37D")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ISageRegistryASP
	{
		/// <summary>
		/// Ruta de instalación del componente Gestionar
		/// </summary>
		string GF { get; set; }

		/// <summary>
		/// Sin uso
		/// </summary>
		int NoDeleteFiles { get; set; }

		/// <summary>
		/// Ruta de la carpeta Spool
		/// </summary>
		string Spool { get; set; }

		/// <summary>
		/// Copia de una clase
		/// </summary>
		/// <param name="o">Objeto pasado por parámetro</param>
		void Copy(ISageRegistryASP o);

		/// <summary>
		/// Obtiene el valor de una propiedad
		/// </summary>
		/// <param name="name">Nombre de la propiedad</param>
		/// <returns>Valor de la propiedad indicada</returns>
		string GetValue(string name);

		/// <summary>
		/// Determina si hay un cambio en los valores
		/// </summary>
		bool HasChange();

		/// <summary>
		/// Asigna un valor a una propiedad
		/// </summary>
		/// <param name="name">Nombre de la propiedad</param>
		/// <param name="value">Valor a asignar</param>
		void SetValue(string name, string value);

		/// <summary>
		/// Actualiza la información
		/// </summary>
		void Updated();

		/// <summary>
		/// Nombre del componente
		/// </summary>
		string Name { get; set; }
	}
	#endregion

	#region Sage.Registry.ISageRegistryApplications.cs
	/// <summary>
	/// Interfaz pública para la clase SageRegistryApplications
	/// </summary>
	[ComVisible(true)]
	[Guid("82DD7070-E298-44B6-93F7-91414D5A87C1")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ISageRegistryApplications
	{
		/// <summary>
		/// Nombre de la aplicación
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Versión de la aplicación
		/// </summary>
		string Version { get; set; }

		/// <summary>
		/// Copia de una clase
		/// </summary>
		/// <param name="o">Objeto pasado por parámetro</param>
		void Copy(ISageRegistryApplications o);

		/// <summary>
		/// Determina si hay un cambio en los valores
		/// </summary>
		bool HasChange();

		/// <summary>
		/// Actualiza la información
		/// </summary>
		void Updated();

		/// <summary>
		/// Determina si el objeto indicado es igual a la instancia actual
		/// </summary>
		bool Compare(ISageRegistryApplications o);
	}
	#endregion

	#region Sage.Registry.ISageRegistryConnection.cs
	/// <summary>
	/// Interfaz pública para la clase SageRegistryConnection
	/// </summary>
	[ComVisible(true)]
	[Guid("67C46AD3-3D26-42E6-9F10-21C6C59A6BCE")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ISageRegistryConnection
	{
		/// <summary>
		/// Catálogo de la base de datos
		/// </summary>
		string Catalog { get; set; }

		/// <summary>
		/// Servidor en el que se encuentra la base de datos
		/// </summary>
		string DataSource { get; set; }

		/// <summary>
		/// Integración del usuario dentro de la Base de datos.
		/// </summary>
		int Integrated { get; set; }

		/// <summary>
		/// Sin uso.
		/// </summary>
		string Module { get; set; }

		/// <summary>
		/// Sin uso.
		/// </summary>
		string MultipleConnection { get; set; }

		/// <summary>
		/// Sin uso.
		/// </summary>
		string Network { get; set; }

		/// <summary>
		/// Proveedor de la conexión a la Base de datos.
		/// </summary>
		string Provider { get; set; }

		/// <summary>
		/// Copia de una clase
		/// </summary>
		/// <param name="o">Objeto pasado por parámetro</param>
		void Copy(ISageRegistryConnection o);

		/// <summary>
		/// Obtiene el valor de una propiedad
		/// </summary>
		/// <param name="name">Nombre de la propiedad</param>
		/// <returns>Valor de la propiedad indicada</returns>
		string GetValue(string name);

		/// <summary>
		/// Determina si hay un cambio en los valores
		/// </summary>
		bool HasChange();

		/// <summary>
		/// Determina si la propiedad indicada guarda o no un valor
		/// </summary>
		/// <param name="name">Nombre de la propiedad</param>
		bool IsNull(string name);

		/// <summary>
		/// Asigna un valor a una propiedad
		/// </summary>
		/// <param name="name">Nombre de la propiedad</param>
		/// <param name="value">Valor a asignar</param>
		void SetValue(string name, string value);

		/// <summary>
		/// Actualiza la información
		/// </summary>
		void Updated();

		/// <summary>
		/// Credenciales del usuario de Windows
		/// </summary>
		string SSPI { get; set; }

		/// <summary>
		/// Determina si hay credenciales
		/// </summary>
		bool HasSSPI { get; }

		/// <summary>
		/// Obtenemos la cadena de conexión con la Base de datos.
		/// </summary>
		/// <param name="serverName">Nombre del servidor</param>
		/// <param name="catalog">Nombre del catálogo</param>
		/// <param name="integrated">Determina si la conexión es mediante la integración con la base de datos</param>
		/// <returns>String de la conexión</returns>
		string GetConnectionString(string serverName = null, string catalog = null, bool integrated = false);
	}
	#endregion

	#region Sage.Registry.ISageRegistryGlobal.cs
	/// <summary>
	/// Interfaz pública para la clase SageRegistryGlobal
	/// </summary>
	[ComVisible(true)]
	[Guid("BCB1AC9D-DB62-4CA1-8E48-61367E584050")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ISageRegistryGlobal
	{
		/// <summary>
		/// Datos SageAPI
		/// </summary>
		ISageRegistrySageAPI SageAPI { get; set; }

		/// <summary>
		/// Información de ASP
		/// </summary>
		ISageRegistryASP ASP { get; set; }

		/// <summary>
		/// Internal Contractual Link
		/// </summary>
		ISageRegistrySageID SageID { get; set; }

		/// <summary>
		/// Información de aplicaciones
		/// </summary>
		ISageRegistryApplications[] Applications { get; set; }

		/// <summary>
		/// Información de conexiones
		/// </summary>
		ISageRegistryConnection Connection { get; set; }

		/// <summary>
		/// Datos de la instalación
		/// </summary>
		ISageRegistryInstall Install { get; set; }

		/// <summary>
		/// Información referente a LiveUpdate
		/// </summary>
		ISageRegistryLiveUpdate LiveUpdate { get; set; }

		/// <summary>
		/// Licencias
		/// </summary>
		ISageRegistryLicense License { get; set; }

		/// <summary>
		/// Rutas del sistema
		/// </summary>
		ISageRegistryPaths Paths { get; set; }

		/// <summary>
		/// Plataforma del servidor
		/// </summary>
		ISageRegistryPlatform Platform { get; set; }

		/// <summary>
		/// Datos del Scheduler
		/// </summary>
		ISageRegistryScheduler Scheduler { get; set; }

		/// <summary>
		/// Datos del Search
		/// </summary>
		ISageRegistrySearch Search { get; set; }

		/// <summary>
		/// Añade una aplicación
		/// </summary>
		ISageRegistryApplications AddApplication(string name, string version);

		/// <summary>
		/// Copia el contenido de una clase
		/// </summary>
		/// <param name="o">Clase de referencia</param>
		void Copy(ISageRegistryGlobal o);

		/// <summary>
		/// Obtiene datos de una aplicación
		/// </summary>
		ISageRegistryApplications GetApplication(string name);

		/// <summary>
		/// Determina si hay un cambio en los valores
		/// </summary>
		bool HasChange();

		/// <summary>
		/// Obtiene una colección de aplicaciones ordenadas
		/// </summary>
		ISageRegistryApplications[] SortedApplications(string sortExpression);

		/// <summary>
		/// Actualiza la información
		/// </summary>
		void Updated();

		/// <summary>
		/// Referencia a la clase SageRegistry
		/// </summary>
		ISageRegistry Registry { get; }

		/// <summary>
		/// Restaura los datos de las aplicaciones
		/// </summary>
		void RestoreApplications(ISageRegistryUser registryUser = null);
	}
	#endregion

	#region Sage.Registry.ISageRegistryInstall.cs
	/// <summary>
	/// Interfaz pública para la clase SageRegistryInstall
	/// </summary>
	[ComVisible(true)]
	[Guid("0EA2C975-B161-41BE-AA87-EC6FCD33A857")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ISageRegistryInstall
	{
		/// <summary>
		/// Desarrollo específico a medida
		/// </summary>
		string Custom { get; set; }

		/// <summary>
		/// Instalación multitenant
		/// </summary>
		string Multitenant { get; set; }

		/// <summary>
		/// Copia de una clase
		/// </summary>
		/// <param name="o">Objeto pasado por parámetro</param>
		void Copy(ISageRegistryInstall o);

		/// <summary>
		/// Determina si hay un cambio en los valores
		/// </summary>
		bool HasChange();

		/// <summary>
		/// Actualiza la información
		/// </summary>
		void Updated();
	}
	#endregion

	#region Sage.Registry.ISageRegistryLicense.cs
	/// <summary>
	/// Interfaz pública para la clase SageRegistryLicense
	/// </summary>
	[ComVisible(true)]
	[Guid("E33B8A40-6F3F-44B6-8F92-5D5FF311E0FA")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ISageRegistryLicense
	{
		/// <summary>
		/// Determina si es o no portatil
		/// </summary>
		int IsPortatil { get; set; }

		/// <summary>
		/// Puerto del servidor de licencias
		/// </summary>
		int Port { get; set; }

		/// <summary>
		/// Determina el método de ejecución del servidor de licencias
		/// </summary>
		int ProcessMethod { get; set; }

		/// <summary>
		/// Servidor de licencias
		/// </summary>
		string Server { get; set; }

		/// <summary>
		/// Tipo de licencia server. 0 Sin licencia 1. Internet, 2. Red Local, 3. Desktop
		/// </summary>
		int Type { get; set; }

		/// <summary>
		/// Copia de una clase
		/// </summary>
		/// <param name="o">Objeto pasado por parámetro</param>
		void Copy(ISageRegistryLicense o);

		/// <summary>
		/// Determina si hay un cambio en los valores
		/// </summary>
		bool HasChange();

		/// <summary>
		/// Actualiza la información
		/// </summary>
		void Updated();
	}
	#endregion

	#region Sage.Registry.ISageRegistryLiveUpdate.cs
	/// <summary>
	/// Interfaz pública para la clase SageRegistryLiveUpdate
	/// </summary>
	[ComVisible(true)]
	[Guid("CD1E8AC7-FD00-4339-9C39-9739DC420B56")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ISageRegistryLiveUpdate
	{
		/// <summary>
		/// Puerto del servidor
		/// </summary>
		int Port { get; set; }

		/// <summary>
		/// Servidor
		/// </summary>
		string Server { get; set; }

		/// <summary>
		/// Copia de una clase
		/// </summary>
		/// <param name="o">Objeto pasado por parámetro</param>
		void Copy(ISageRegistryLiveUpdate o);

		/// <summary>
		/// Determina si hay un cambio en los valores
		/// </summary>
		bool HasChange();

		/// <summary>
		/// Actualiza la información
		/// </summary>
		void Updated();
	}
	#endregion

	#region Sage.Registry.ISageRegistryLocal.cs
	/// <summary>
	/// Interfaz pública para la clase SageRegistryLocal
	/// </summary>
	[ComVisible(true)]
	[Guid("7DBD30BB-F1DE-4504-AE4E-973042C83DFB")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ISageRegistryLocal
	{
		/// <summary>
		/// Usuarios locales asignados a licencias wSQL
		/// </summary>
		List<ISageRegistryUser> Users { get; set; }

		/// <summary>
		/// Añade un usuario
		/// </summary>
		ISageRegistryUser AddUser(string UserId);

		/// <summary>
		/// Obtiene usuario local registrado
		/// </summary>
		ISageRegistryUser GetSageRegistryUser(string UserId);

		/// <summary>
		/// Obtiene el índice de un usuario local registrado
		/// </summary>
		int GetSageRegistryUserIndex(string UserId);

		/// <summary>
		/// Determina si hay un cambio en los valores
		/// </summary>
		bool HasChange();

		/// <summary>
		/// Actualiza la información
		/// </summary>
		void Updated();
	}
	#endregion
}

namespace Sage.Registry
{
	#region Sage.Registry.ISageRegistryLogins.cs
	/// <summary>
	/// Interfaz pública para la clase SageRegistryLogins
	/// </summary>
	[Guid("B21DAF3F-1337-45D1-B692-8EFA1CF526A2")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ISageRegistryLogins
	{
		/// <summary>
		/// Catálogo de la base de datos
		/// </summary>
		string Catalog { get; set; }

		/// <summary>
		/// Servidor de la base de datos
		/// </summary>
		string DataSource { get; set; }

		/// <summary>
		/// Fecha de conexión
		/// </summary>
		string Date { get; set; }

		/// <summary>
		/// Copia de una clase
		/// </summary>
		/// <param name="o">Objeto pasado por parámetro</param>
		void Copy(ISageRegistryLogins o);

		/// <summary>
		/// Determina si hay un cambio en los valores
		/// </summary>
		bool HasChange();

		/// <summary>
		/// Actualiza la información
		/// </summary>
		void Updated();

		/// <summary>
		/// Determina si el objeto indicado es igual a la instancia actual
		/// </summary>
		bool Compare(ISageRegistryLogins o);
	}
	#endregion
}
