using System;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Sage.License;
using Sage.License.Common;
using Sage.License.Common.CommonTools;
using Sage.Zip;

namespace Sage.ClassConversion
{
    internal static class Setup
    {
        #region Enumeradores

        public enum InstallModeEnum
        {
            /// <summary>
            /// Nueva instalación.
            /// </summary>
            New = 0,

            /// <summary>
            /// Actualizacion de instalación.
            /// </summary>
            Update = 1
        }

        public enum InstallTypeEnum
        {
            /// <summary>
            /// Instalación personalizada
            /// </summary>
            Custom = 0,

            /// <summary>
            /// Instalación tipo cliente
            /// </summary>
            Client = 1,

            /// <summary>
            /// Instalar tipo servidor
            /// </summary>
            Server = 2
        }

        public enum InstallThemeEnum
        {
            /// <summary>
            /// Orange
            /// </summary>
            Orange = 0,

            /// <summary>
            /// Green
            /// </summary>
            Green = 1,

            /// <summary>
            /// Violet
            /// </summary>
            Violet = 2
        }

        public enum InstallProcessEnum
        {
            /// <summary>
            /// Actualizar archivos necesarios para instalación.
            /// </summary>
            Initialize = 0,
            /// <summary>
            /// Obtener configuración personalizada del usuario.
            /// </summary>
            Configurate = 1,
            /// <summary>
            /// Verificar datos obligatorios de la instalación.
            /// </summary>
            Verificate = 2,
            /// <summary>
            /// Instalar SQL Server, Sage Universal Licence Manager, etc, segun la configuración.
            /// </summary>
            Install = 3,
            /// <summary>
            /// Fin de la instalación.
            /// </summary>
            Terminate = 4
        }

        public class InstallPath
        {
            public string Path;
            public int Size;
            public bool RequireAttention;
        }

        public class InstallData
        {
            public string PathData;
            public string DataSource;
            public string Catalog;
            public bool Integrated;
            public string pwdsa;
            public string pwdsage;
            public string pwdapp;
            public bool NewDataBase;
            public Data.DataAccess DataAccess;

            /// <summary>
            /// Copia del elemento, para poder restaurarlo.
            /// </summary>
            public InstallData Clone()
            {
                return (InstallData)MemberwiseClone();
            }
        }

        public class DataLicense
        {
            public string Server;
            public int Port;
            public string Module;
            public string PathLic;
            public Sage.License.Common.LogicClass.License License;
            public bool Demo;
        }

        public class CustomData
        {
            public bool Database;
            public bool Applications;
            public bool License;
        }

        #endregion
        #region Propiedades

        #region PrivateVariables

        /// <summary>
        /// Tipo de instalación.
        /// </summary>
        private static InstallModeEnum _installMode = InstallModeEnum.New;

        /// <summary>
        /// Activa el mensaje de fin.
        /// </summary>
        private static bool _finish = false;

        /// <summary>
        /// Activa cuando se cancela la instalación.
        /// </summary>
        private static bool _cancelInstall = false;

        /// <summary>
        /// Activa cuando se detectan errores.
        /// </summary>
        private static bool _hasErrors = false;

        /// <summary>
        /// Nombre del archivo de errores.
        /// </summary>
        private static string _errorFileName = "";

        /// <summary>
        /// Registro de Sage.
        /// </summary>
        private static Sage.Registry.SageRegistry _registry = null;

        /// <summary>
        /// Registro de Sage en formato de usuario.
        /// </summary>
        private static Sage.Registry.SageRegistryUser _registryCurrentUser = null;

        /// <summary>
        /// Tipo de instalación.
        /// </summary>
        private static InstallTypeEnum _installType;

        /// <summary>
        /// Tamaño en disco para las aplicaciones.
        /// </summary>
        private static int _installPathSize = 2;

        /// <summary>
        /// Tamaño en disco para las base de datos.
        /// </summary>
        private static int _installPathBBDDSize = 2;

        /// <summary>
        /// Tamaño en disco para los archivos compartibles.
        /// </summary>
        private static int _installPathSharedSize = 5;

        /// <summary>
        /// Tamaño en disco para los archivos temporales.
        /// </summary>
        private static int _installPathTempSize = 3;

        /// <summary>
        /// Carpeta de instalación.
        /// </summary>
        private static string _installPath = "";

        /// <summary>
        /// Carpeta de instalación base.
        /// </summary>
        private static string _installPathBasic = "";

        /// <summary>
        /// Ruta para las aplicaciones.
        /// </summary>
        private static InstallPath _pathApplication;

        /// <summary>
        /// Ruta para la bbdd.
        /// </summary>
        private static InstallPath _pathDatabase;

        /// <summary>
        /// Ruta para los archivos compartidos.
        /// </summary>
        private static InstallPath _pathShared;

        /// <summary>
        /// Ruta para los archivos temporales.
        /// </summary>
        private static InstallPath _pathTemp;

        /// <summary>
        /// Variable de configuración.
        /// </summary>
        private static ConfigurationCfg _dataCfg = null;

        /// <summary>
        /// Variable con los datos de la conversión.
        /// </summary>
        private static List<InstallData> _installData;

        /// <summary>
        /// Variable con los datos de la conversión personalizada.
        /// </summary>
        private static CustomData _customData;

        /// <summary>
        /// Variable con los datos las licencias.
        /// </summary>
        private static DataLicense _dataLicense;

        /// <summary>
        /// Activa cuando se ha instalado la licencia del servidor.
        /// </summary>
        private static bool _serverLicInstalled = false;

        /// <summary>
        /// Activar cuando se ha pasado el parámetro de instalar sólo el servidor de licencias.
        /// </summary>
        private static bool _onlyInstallLicenseServer = false;

        /// <summary>
        /// Página de instalación.
        /// </summary>
        private static ProgressPage _progressPage = null;

        /// <summary>
        /// Indica si ha sido detectado la presencia de ASP
        /// </summary>
        private static bool _detectASP = false;

        /// <summary>
        /// Indica la presencia de Logic Control ASP
        /// </summary>
        private static bool _isASP = false;

        /// <summary>
        /// Indica si se han desactivado los usuarios.
        /// </summary>
        private static bool _disabledUsers = false;

        /// <summary>
        /// Copia de la excepción del error.
        /// </summary>
        private static System.Exception _errorConversion = null;

        /// <summary>
        /// Activa si de se han producido errores de consistencia.
        /// </summary>
        private static bool _errorConversionConsistency = false;

        /// <summary>
        /// Activa si el certificado es QA.
        /// </summary>
        private static bool _certifiedQA = false;

        /// <summary>
        /// Detalle del certificado QA.
        /// </summary>
        private static string _certifiedDetailQA = "";

        /// <summary>
        /// Activa si el certificado es válido.
        /// </summary>
        private static bool _certified = false;

        /// <summary>
        /// Detalle del certificado.
        /// </summary>
        private static string _certifiedDetail = "";

        /// <summary>
        /// Mensaje a mostrar en empaquetado
        /// </summary>
        private static string _MailAddress = "info@vendor.example";

        /// <summary>
        /// Establece el password de acceso a los archivos empaquetados.
        /// </summary>
        private static string _PasswordZip = "ZIP_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Número de errores máximos que pueden suceder que muestren errores
        /// </summary>
        private static int _InstallRetryErrors = 6;

        /// <summary>
        /// Índice del grupo de mensajes mostrado.
        /// </summary>
        private static int _messages = 0;

        /// <summary>
        /// Índice del mensaje mostrado dentro del grupo.
        /// </summary>
        private static int _submessages = 0;

        /// <summary>
        /// Hora del último cambio de mensaje.
        /// </summary>
        private static DateTime _lastMessageRefresh = DateTime.Now;

        /// <summary>
        /// Hora del último refresco de la barra.
        /// </summary>
        private static DateTime _lastBarRefresh = DateTime.Now;

        /// <summary>
        /// Evento de fin de thread.
        /// </summary>
        private static ManualResetEvent _eventThreadCompleted = null;

        #endregion
        #region Public

        /// <summary>
        /// Indica el tipo de instalación (Nueva, Reinstalar, Actualizar).
        /// </summary>
        public static InstallModeEnum InstallMode
        {
            get { return _installMode; }
            set { _installMode = value; }
        }

        /// <summary>
        /// Indica el nombre de la instalación.
        /// </summary>
        public static string InstallName
        {
            get { return "Class2Murano"; }
        }

        /// <summary>
        /// Indica el título de la ventana de instalación.
        /// </summary>
        public static string Caption
        {
            get { return "Instalación de Class2Murano"; }
        }

        /// <summary>
        /// Indica si se han finalizado la instalación (y han sido copiado todos los archivos).
        /// </summary>
        public static bool Finish
        {
            get { return _finish; }
            set { _finish = value; }
        }

        /// <summary>
        /// Indica si se ha cancelado la instalación.
        /// </summary>
        public static bool CancelInstall
        {
            get { return _cancelInstall; }
            set { _cancelInstall = value; }
        }

        /// <summary>
        /// Indica si durante la instalación se han detectado errores de instalación.
        /// </summary>
        public static bool HasErrors
        {
            get { return _hasErrors; }
            set { _hasErrors = value; }
        }

        /// <summary>
        /// Indica el nombre del archivo de errores de la instalación.
        /// </summary>
        public static string ErrorFileName
        {
            get { return _errorFileName; }
            set { _errorFileName = value; }
        }

        /// <summary>
        /// Indica el tema de imágenes a mostrar.
        /// </summary>
        public static InstallThemeEnum Theme
        {
            get { return InstallThemeEnum.Orange; }
        }

        /// <summary>
        /// Indica el registro configurado de Sage.
        /// </summary>
        public static Sage.Registry.SageRegistry SageRegistry
        {
            get { return _registry; }
            set { _registry = value; }
        }

        /// <summary>
        /// Indica el registro configurado de Sage del usuario actual.
        /// </summary>
        public static Sage.Registry.SageRegistryUser SageRegistryCurrentUser
        {
            get { return _registryCurrentUser; }
            set { _registryCurrentUser = value; }
        }

        /// <summary>
        /// Tipo de instalación.
        /// </summary>
        public static InstallTypeEnum InstallType
        {
            get { return _installType; }
            set { _installType = value; }
        }

        /// <summary>
        /// Indica la ruta de instalación.
        /// </summary>
        public static string CurrentPath
        {
            get { return _installPath; }
            set { _installPath = value; }
        }

        /// <summary>
        /// Indica la ruta base de instalación.
        /// </summary>
        public static string InstallPathBasic
        {
            get { return _installPathBasic; }
            set { _installPathBasic = value; }
        }

        /// <summary>
        /// Indica la ruta de instalación de las aplicaciones.
        /// </summary>
        public static InstallPath PathApplication
        {
            get
            {
                if (_pathApplication == null)
                {
                    _pathApplication = new InstallPath();
                    _pathApplication.Size = _installPathSize;
                }
                
                return _pathApplication; 
            }
        }

        /// <summary>
        /// Ruta de instalación de la bbdd.
        /// </summary>
        public static InstallPath PathDatabase
        {
            get
            {
                if (_pathDatabase == null)
                {
                    _pathDatabase = new InstallPath();
                    _pathDatabase.Size = _installPathBBDDSize;
                }
                
                return _pathDatabase; 
            }
        }

        /// <summary>
        /// Ruta de instalación de los archivos compartidos.
        /// </summary>
        public static InstallPath PathShared
        {
            get
            {
                if (_pathShared == null)
                {
                    _pathShared = new InstallPath();
                    _pathShared.Size = _installPathSharedSize;
                }

                return _pathShared;
            }
        }

        /// <summary>
        /// Ruta de instalación de los archivos temporales.
        /// </summary>
        public static InstallPath PathTemp
        {
            get
            {
                if (_pathTemp == null)
                {
                    _pathTemp = new InstallPath();
                    _pathTemp.Size = _installPathTempSize;
                }

                return _pathTemp;
            }
        }

        /// <summary>
        /// Datos de configuración.
        /// </summary>
        public static ConfigurationCfg DataCfg
        {
            get 
            {
                if (_dataCfg == null)
                {
                    _dataCfg = LoadInstalarCfg();
                }

                return _dataCfg; 
            }
        }

        /// <summary>
        /// Datos para la conversión.
        /// </summary>
        public static List<InstallData> DataList
        {
            get
            {
                if (_installData == null)
                {
                    _installData = new List<InstallData>();
                }

                return _installData;
            }
        }

        /// <summary>
        /// Datos para la conversión personalizada.
        /// </summary>
        public static CustomData DataCustom
        {
            get
            {
                if (_customData == null)
                {
                    _customData = new CustomData();
                }

                return _customData;
            }
        }

        /// <summary>
        /// Datos para la conversión de las licencias.
        /// </summary>
        public static DataLicense DataLicenses
        {
            get
            {
                if (_dataLicense == null)
                {
                    _dataLicense = new DataLicense();
                }

                return _dataLicense;
            }
        }

        /// <summary>
        /// Indica si se ha instalado la licencia del servidor.
        /// </summary>
        public static bool ServerLicInstalled
        {
            get { return _serverLicInstalled; }
            set { _serverLicInstalled = value; }
        }

        /// <summary>
        /// Indica si se ha pasado el parámetro de instalar sólo el servidor de licencias.
        /// </summary>
        public static bool OnlyInstallLicenseServer
        {
            get { return _onlyInstallLicenseServer; }
            set { _onlyInstallLicenseServer = value; }
        }

        /// <summary>
        /// Indica si está activado el modo silencioso.
        /// </summary>
        public static bool SilentMode
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Indica si existe(n) instalación(es) de Logic Control ASP
        /// </summary>
        public static bool ASP
        {
            get
            {
                if (!_detectASP)
                {
                    VerifyASP();
                }

                return _isASP;
            }
        }

        /// <summary>
        /// Indican cuando el instalador está certificado.
        /// </summary>
        public static bool Certified
        {
            get { return _certified; }
        }

        /// <summary>
        /// Detalle del certificado del instalador
        /// </summary>
        public static string CertifiedDetail
        {
            get { return _certifiedDetail; }
        }

        /// <summary>
        /// Indican cuando el instalador está certificado.
        /// </summary>
        public static bool CertifiedQA
        {
            get { return _certifiedQA; }
        }

        /// <summary>
        /// Detalle del certificado del instalador
        /// </summary>
        public static string CertifiedDetailQA
        {
            get { return _certifiedDetailQA; }
        }

        /// <summary>
        /// Indica el dirección de correo electrónico.
        /// </summary>
        public static string MailAddress
        {
            get { return _MailAddress; }
            set { _MailAddress = value; }
        }

        /// <summary>
        /// Establece el password de acceso a los archivos empaquetados.
        /// </summary>
        public static string PasswordZip
        {
            get { return _PasswordZip; }
            set { _PasswordZip = value; }
        }

        /// <summary>
        /// Indica el número de errores máximos que pueden suceder que muestren errores.
        /// </summary>
        public static int RetryErrors
        {
            get { return _InstallRetryErrors; }
            set { _InstallRetryErrors = value; }
        }

        /// <summary>
        /// Variables para la espera de fin de thread.
        /// </summary>
        public static ManualResetEvent EventThreadCompleted
        {
            get { return _eventThreadCompleted; }
        }

        /// <summary>
        /// Activa si sólo se desean convertir algunas base de datos tipo usuario.
        /// </summary>
        public static bool OnlyConvertDatabases
        {
            get { return _onlyConvertDatabases; }
            set 
            {
                _onlyConvertDatabases = value;
                // Turning this on forces a custom install limited to databases. Turning it off
                // does not restore the previous settings.
                if (_onlyConvertDatabases)
                {
                    InstallType = InstallTypeEnum.Custom;
                    
                    DataCustom.Database = true;
                    DataCustom.Applications = false;
                    DataCustom.License = false;
                }
            }
        }

        /// <summary>
        /// Formulario de espera.
        /// </summary>
        public static WaitingForm WaitingForm { get => _waitingForm; set => _waitingForm = value; }

        /// <summary>
        /// Indica si se ha realizado la conversión.
        /// </summary>
        public static bool Converted { get => _converted; set => _converted = value; }

        #endregion

        #endregion
        #region Methods

        /// <summary>
        /// Función principal.
        /// </summary>
        public static bool Execute(string[] args)
        {
            try
            {
                _installPath = Directory.GetCurrentDirectory();
                _installPathBasic = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Sage\\" + Consts.ProductName.Current);
                _errorFileName = String.Format("{0}.log", DateTime.Now.ToString("yyyyMMdd_HHmmss"));

                //Generamos la ruta de log para el inicio de la instalación.
                string InstallPathLog = Path.Combine(_installPathBasic, Path.Combine(InstallName + "\\Log", ErrorFileName));
                // The log file is opened before anything else, and the finally block closes it
                // even when the wizard throws.
                StackErrorCollection.Open(InstallPathLog, true);

                // Verificar instalador certificado (QA)
                try { _certifiedQA = ToolsQA.ValidateSign(_installPath, "CertificadoQA.txt", out _certifiedDetailQA); } catch { _certifiedQA = false; _certifiedDetailQA = ""; }

                // Verificar instalador certificado
                try { _certified = ToolsQA.ValidateSign(_installPath, "Certificado.txt", out _certifiedDetail); } catch { _certified = false; _certifiedDetail = ""; }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new SetupWizard());

                return true;
            }
            catch
            {
                throw;
            }
            finally
            {
                StackErrorCollection.Close();
            }
        }

        /// <summary>
        /// Verifica si existe un formulario segun el nombre indicado.
        /// </summary>
        /// <param name="sName">Nombre del formulario a buscar.</param>
        /// <returns>Devuelve false si no existe el formulario</returns>
        public static bool ActiveForm(string sName)
        {
            bool bExists = false;

            for(int i=0; i<Application.OpenForms.Count; i++)
            {
                if (string.Compare(sName, Application.OpenForms[i].Name) == 0)
                {
                    bExists = true;
                    break;
                }
            }
            return bExists;
        }

        /// <summary>
        /// Obtiene un elemento de los datos para convertir.
        /// </summary>
        /// <param name="nIndex">Posición.</param>
        /// <returns>Devuelve el elemento</returns>
        public static InstallData GetDataElement(int nIndex)
        {
            InstallData Value = new InstallData();
            
            try
            {
                // This check also lets nIndex == Count through. The indexer then throws, the catch
                // swallows it, and the result is an empty InstallData.
                if (_installData.Count >= nIndex)
                {
                    Value = _installData[nIndex];
                }
            }
            catch (Exception)
            {
            }

            return Value;
        }

        /// <summary>
        /// Asigna un elemento de la instalación.
        /// </summary>
        /// <param name="nIndex">Posición.</param>
        /// <param name="Value">Elemento.</param>
        public static void SetDataElement(int nIndex, InstallData Value)
        {
            try
            {
                // nIndex == Count appends a new entry. Smaller indexes replace the entry in place.
                // Larger ones are ignored.
                if (_installData.Count >= nIndex)
                {
                    if (_installData.Count == nIndex)
                    {
                        _installData.Add(Value);
                    }
                    else
                    {
                        _installData.RemoveAt(nIndex);
                        _installData.Insert(nIndex, Value);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Establece los datos de la barra de progreso.
        /// </summary>
        /// <param name="sLabel1">Primera línea de la etiqueta.</param>
        /// <param name="sLabel2">Segunda línea de la etiqueta.</param>
        /// <param name="sApli">Aplicación a visualizar.</param>
        /// <param name="nIndex">Aplicación a visualizar.</param>
        /// <param name="nMaximum">Valor máximo.</param>
        /// <param name="nMinimum">Valor mínimo.</param>
        /// <param name="nValue">Valor.</param>
        /// <param name="bOnlyStatus">Activa para no modificar los datos de la barra.</param>
        public static void SetProgressBar(string sLabel1, string sLabel2, string sApli, int nIndex, long nMaximum, long nMinimum, long nValue, bool bOnlyStatus)
        {
            if (_progressPage != null && !SilentMode)
            {
                if (!bOnlyStatus)
                {
                    // A maximum of 0 is raised to 1 so that a call with 0,0,0 shows an empty bar
                    // instead of an invalid range.
                    _progressPage.ProgressBarMaximum = (nMaximum == 0 ? 1 : nMaximum);
                    _progressPage.ProgressBarMinimum = nMinimum;
                    _progressPage.ProgressBarValue = nValue;
                }
                
                _progressPage.ProgressLabel = (!string.IsNullOrEmpty(sLabel2) ? sLabel1 + ": " : sLabel1) + sLabel2;
                _progressPage.Refresh();
                // This is called from long loops on the UI thread. DoEvents keeps the window
                // responsive, and the 10 ms sleep yields the CPU.
                Application.DoEvents();

                System.Threading.Thread.Sleep(10);

                if (WaitingForm != null)
                {
                    WaitingForm.Show();
                }
            }
        }

        /// <summary>
        /// Establece los datos de la barra de progreso.
        /// </summary>
        /// <param name="sLabel1">Primera línea de la etiqueta.</param>
        /// <param name="sLabel2">Segunda línea de la etiqueta.</param>
        /// <param name="nMaximum">Valor máximo.</param>
        /// <param name="nMinimum">Valor mínimo.</param>
        /// <param name="nValue">Valor.</param>
        /// <param name="bOnlyStatus">Activa para no modificar los datos de la barra.</param>
        public static void SetProgressBar(string sLabel1, string sLabel2, long nMaximum, long nMinimum, long nValue, bool bOnlyStatus)
        {
            SetProgressBar(sLabel1, sLabel2, "", 0, nMaximum, nMinimum, nValue, bOnlyStatus);
        }

        /// <summary>
        /// Establece el mensaje de progreso.
        /// </summary>
        private static void SetProgressMessage()
        {
            // Without an install configuration there are no messages to rotate, so only the page
            // is repainted.
            if (DataCfg == null || DataCfg.Setup == null)
            {
                _progressPage.Refresh();

                if (WaitingForm != null)
                {
                    WaitingForm.Show();
                }
                return;
            }

            //Obtenemos los mensajes a mostrar.
            ConfigurationCfgMessages[] Messages = DataCfg.Setup.Messages;

            if (Messages.Length > 0)
            {
                // Vueltas completas a los grupos: la segunda sin mensaje indica que no hay ninguno.
                int laps = 0;

                //Obtenemos la ruta actual.
                while (true)
                {
                    if (_cancelInstall) return;
                    if (_finish) return;

                    //Recorremos los mensajes.
                    if (_messages >= Messages.Length)
                    {
                        if (laps++ > 0) return;
                        _messages = 0;
                        _submessages = 0;
                    }

                    if (_submessages >= Messages[_messages].Message.Length)
                    {
                        _messages++;
                        _submessages = 0;
                    }
                    else
                    {
                        if (Messages[_messages].Message.Length == 0)
                        {
                            _messages++;
                            _submessages = 0;
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                //Mostramos el mesaje del indice.
                if (!_cancelInstall && !_finish)
                {
                    string strAux = ReplaceMessageText(Messages[_messages].Message[_submessages].Text);
                    // The text is only updated when it differs (case-insensitive) and is
                    // non-empty, which avoids needless repaints.
                    if (strAux.Length > 0 && string.Compare(strAux, _progressPage.ApliProgressText, true) != 0)
                    {
                        _progressPage.ApliProgressText = strAux;

                        _progressPage.Refresh();
                        Application.DoEvents();

                        System.Threading.Thread.Sleep(10);

                        if (WaitingForm != null)
                        {
                            WaitingForm.Show();
                        }
                    }
                }

                _submessages++;
            }
        }

        /// <summary>
        /// Realiza la instalación.
        /// </summary>
        /// <param name="page">Página de progreso.</param>
        /// <returns>Devuelve true si todo es correcto.</returns>
        public static Boolean ExecuteInstall(ProgressPage page)
        {
            System.Windows.Forms.Timer timer = null;

            #region Proceso
            try
            {
                _progressPage = page;
                _finish = false;
                _hasErrors = false;
                _cancelInstall = false;
                _errorConversionConsistency = false;

                AddLogInformation(false);
                
                DateTime startConversion = DateTime.Now;
                _lastMessageRefresh = startConversion;

                timer = new System.Windows.Forms.Timer();
                timer.Interval = 250;
                timer.Tick +=new EventHandler(timer_Tick);
                timer.Start();

                _eventThreadCompleted = new System.Threading.ManualResetEvent(false);

                //Preparando el entorno de la conversión.
                SetProgressBar("Preparando entorno para la conversión.", "", 0, 0, 0, false);
                if (InstallType == InstallTypeEnum.Server || (InstallType == InstallTypeEnum.Custom && DataCustom.Database))
                {
                    if (!OnlyConvertDatabases)
                    {
                        //Se verifican datos necesario y se desinstalan SMs antiguos.
                        DoRequiredActions();
                        if (_cancelInstall) return false;

                        //Se comprueban y si es necesario se instalan los componentes necesarios para murano.
                        String InstServer = DataLicenses.Server;

                        if (!ServerLicInstalled)
                        {
                            int InstPort = DataLicenses.Port;
                            // hay que instalar el servidor en su última versión ya que si no la informacion obtenida de las licencias es obsoleta.
                            try
                            {
                                //Si el servidor es local, se tiene siempre que comprobar si no existe en modo update.
                                if (string.Compare(InstServer, Environment.MachineName, true) == 0 && Tools.InstallLicenseServer(InstServer, InstPort, false))
                                {
                                    ServerLicInstalled = true;
                                }
                            }
                            catch { }
                        }
                        if (_cancelInstall) return false;

                        //Se instala el Sage Search Server, anteriormente Collator.
                        Tools.InstallSageSearchServer(InstServer, Convert.ToInt32(Consts.SageSearch.Port), false);
                        if (_cancelInstall) return false;
                    }

                    // Moving _lastMessageRefresh back five minutes makes the next timer tick rotate
                    // the progress message immediately once the user-blocking phase starts.
                    _lastMessageRefresh = _lastMessageRefresh.AddMinutes(-5);

                    // Users are blocked before any database is touched. Every exit after this
                    // point must go through EnableUsers; the catch below and, after a cancel,
                    // the finally block do this as well.
                    DisableUsers();
                    if (_cancelInstall) return false;

                    //Realizamos las actualizaciones de la bbdd.
                    DoConversion(startConversion);
                    if (_cancelInstall) return false;

                    //Se verifica que se hayan realizado acciones antes de terminar y se ejecutan siempre.
                    if (!OnlyConvertDatabases)
                    {
                        DoRequiredActionsFinally();
                    }
                    if (_cancelInstall) return false;

                    _lastMessageRefresh = DateTime.Now;
                }

                //Copiamos los archivos / actualizamos las aplicaciones
                if (!OnlyConvertDatabases)
                {
                    StackErrorCollection.AddInformation("Reemplazando ejecutables.");

                    //Renombramos los archivos ejecutables.
                    RenameApplications();
                    if (_cancelInstall) return false;

                    //Creamos los accesos directos.
                    StackErrorCollection.AddInformation("Creando accesos directos.");
                    if (!CreateShortcuts()) StackErrorCollection.AddWarning( InstallProcessEnum.Install, 0 , "Los accesos directos no se han creado correctamente.", !SilentMode);
                    if (_cancelInstall) return false;

                    //Instalamos Murano Desktop si procede.
                    string PathInstallDesktop = Path.Combine(PathShared.Path, Consts.Paths.NewInstala);
                    string PathSharedExtra = Path.GetDirectoryName(InstallPathBasic);
                    ToolsSubscription tools = new ToolsSubscription(PathInstallDesktop, PathSharedExtra);
                    tools.Install(false);
                    if (_cancelInstall) return false;

                    //Guardamos el registro específico para Sage.
                    Tools.Save2Registry(DataList[0], true);
                }

                if (InstallType == InstallTypeEnum.Server || (InstallType == InstallTypeEnum.Custom && DataCustom.Database))
                {
                    if (_cancelInstall) return false;

                    // The second pass removes temporary conversion data. It runs after executables
                    // and shortcuts are replaced, and before users are re-enabled.
                    DoConversion();
                    if (_cancelInstall) return false;

                    EnableUsers();
                }

                timer.Stop();

                return true;
            }
            catch (Exception ex)
            {
                if (timer != null) timer.Stop();

                if (!_cancelInstall)
                {
                    if (!_errorConversionConsistency)
                    {
                        StackErrorCollection.AddError(InstallProcessEnum.Install, 0, String.Format("Se ha producido un error. {0}", ex.Message), false);
                    }
                    else
                    {
                        StackErrorCollection.AddError(InstallProcessEnum.Install, 0, string.Format("Detalle del error: {0}", ex.Message), false);
                    }
                }

                try
                {
                    if (InstallType == InstallTypeEnum.Server || (InstallType == InstallTypeEnum.Custom && DataCustom.Database))
                    {
                        EnableUsers();
                    }
                }
                catch
                {
                }

                return false;
            }
            finally
            {
                // This is set in every exit path, including the early returns on cancel, so the
                // message rotation loop in SetProgressMessage stops.
                _finish = true;

                if (timer != null)
                {
                    timer.Stop();
                    timer.Dispose();
                }

                // Las salidas por cancelación vuelven a activar los usuarios desactivados.
                if (_cancelInstall)
                {
                    try
                    {
                        EnableUsers();
                    }
                    catch
                    {
                    }
                }

                try
                {
                    if (_waitingForm != null)
                    {
                        _waitingForm.Close();
                    }
                }
                catch
                {
                }
            }
            #endregion
        }

        /// <summary>
        /// Evento segun un tiempo determinado.
        /// </summary>
        /// <param name="sender">Objeto que genera el evento.</param>
        /// <param name="e">Datos del evento.</param>
        private static void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                DateTime Value = DateTime.Now;
                TimeSpan diff = Value.Subtract(_lastMessageRefresh);

                //Realizamos refrescos de los mensajes.
                if (diff.TotalMinutes >= 5)
                {
                    _lastMessageRefresh = Value;

                    SetProgressMessage();

                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                //Realizamos un refresco de la barra.
                else if (Value.Subtract(_lastBarRefresh).TotalMinutes >= 1)
                {
                    _lastBarRefresh = Value;
                    _progressPage.Refresh();

                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }

                if (WaitingForm != null)
                {
                    WaitingForm.Show();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Renombra los ejecutables nuevos por con los actuales.
        /// </summary>
        /// <returns>Devuelve true si todo es correcto.</returns>
        private static bool RenameApplications()
        {
            //Contador de errores.
            bool bResult = false;
            int Error = 0;
            int Status = 0;
            string PathUpdateEmpresa = Path.Combine(PathTemp.Path, InstallName);

            //Recorremos el proceso hasta que se ha pinzado con éxito o hasta que ocura un error y el usuario cancele el reintento.
            do
            {
                try
                {
                    SetProgressBar("Reemplazando ejecutables.", "", 0, 0, 0, false); 

                    //Primero se eliminan archivos obsoletos.
                    #region Eliminamos archivos que han sido renombrados
                    if (Status == 0)
                    {
                        //Paso 1.- Sobreescribimos sgPlatformL.dll para evitar errores en el renombrado del Logic.
                        string SourceApplication = Path.Combine(PathApplication.Path, Consts.Files.LogicClass);
                        string TargetApplication = Path.Combine(PathApplication.Path, Consts.Files.HiddenLogicClass);

                        //Attributes de Normal
                        if (System.IO.File.Exists(TargetApplication))
                        {
                            System.IO.File.SetAttributes(TargetApplication, FileAttributes.Normal);
                        }

                        File.Copy(SourceApplication, TargetApplication, true);
                        Status++;
                    }

                    if (Status == 1)
                    {
                        string[] arrFileList =
                            {
                                //Renombramos el Logic por Murano.
                                Path.Combine(PathApplication.Path, Consts.Files.LogicClass),
                                Path.Combine(PathApplication.Path, Consts.Files.LogicClass).Replace(".exe", "2.exe"),
                                Path.Combine(PathApplication.Path, Consts.Files.HiddenMurano),
                                Path.Combine(PathApplication.Path, Consts.Files.Murano),
                                Path.Combine(PathApplication.Path, Consts.Files.Murano).Replace(".exe", "2.exe"),
                                Path.Combine(PathApplication.Path, Consts.Files.HiddenMuranoTray),
                                Path.Combine(PathApplication.Path, Consts.Files.MuranoTray),

                                //Renombramos el AgentGold por Despachos.
                                Path.Combine(PathApplication.Path, Consts.Files.HiddenDespachos),
                                Path.Combine(PathApplication.Path, Consts.Files.Despachos),
                                Path.Combine(PathApplication.Path, Consts.Files.Despachos).Replace(".exe", "2.exe"),
                                Path.Combine(PathApplication.Path, Consts.Files.HiddenDespachosTray),
                                Path.Combine(PathApplication.Path, Consts.Files.DespachosTray)
                            };

                        foreach (string psFile in arrFileList)
                        {
                            if (File.Exists(psFile))
                            {
                                //Attributes de Normal
                                System.IO.File.SetAttributes(psFile, FileAttributes.Normal);
                                File.Delete(psFile);
                            }
                        }
                        Status++;
                    }
                    #endregion

                    #region Extraemos los archivos en el temporal.
                    //Creamos el listado de archivos a obtener del paquete.
                    List<string> lstFiles = new List<string>();

                    //Recuperamos la actualización desde al Central.
                    if (Status == 2)
                    {
                        //Archivos a descomprimir de forma general.
                        lstFiles.Add(Consts.Files.HiddenMurano);
                        lstFiles.Add(Consts.Files.HiddenMuranoTray);

                        //Creamos nuevamente la carpeta temporal.
                        if (!Directory.Exists(PathUpdateEmpresa))
                        {
                            Directory.CreateDirectory(PathUpdateEmpresa);
                        }

                        //Obtenemos los archivos de Files.zip.
                        string SourceFile = Path.Combine(PathShared.Path, Consts.Paths.GetMaster());
                        SourceFile = Path.Combine(SourceFile, Consts.Paths.Entorno);
                        SourceFile = Path.Combine(SourceFile, Consts.Files.FilesZip);
                        
                        //Si no existe, es que se trata de una instalación personalizada de los componentes 
                        if (!File.Exists(SourceFile))
                        {
                            StackErrorCollection.AddWarning(InstallProcessEnum.Install, 0, String.Format("No existe '{0}'.", SourceFile), false);
                        }
                        else
                        {
                            //Descomprimimos los archivos de esta versión.
                            SageZip oSageZip = new SageZip(SourceFile);
                            // The second argument is passed through unchanged. The return value is
                            // compared with the number of requested names, so a partial extraction
                            // only produces a warning.
                            int oSageZipResult = oSageZip.Extract(PathUpdateEmpresa, 2, String.Join(";", lstFiles.ToArray()), "");
                            if (oSageZipResult != lstFiles.Count)
                            {
                                StackErrorCollection.AddWarning(InstallProcessEnum.Install, 0, String.Format("No se han descomprimido los archivos de aplicación {0} de '{1}'.", Consts.ProductName.Current, SourceFile), false);
                            }
                        }
                        Status++;
                    }

                    //Recuperamos la actualización desde al Central.
                    if (Status == 3)
                    {
                        //Nos aseguramos que están los archivos últimos de Files.zip.
                        string SourceFile = Path.Combine(PathShared.Path, Consts.Paths.GetUpdate());
                        SourceFile = Path.Combine(SourceFile, Consts.Paths.Entorno);
                        SourceFile = Path.Combine(SourceFile, Consts.Files.FilesZip);
                        if (File.Exists(SourceFile))
                        {
                            //Descomprimimos los archivos de esta versión.
                            SageZip oSageZip = new SageZip(SourceFile);
                            oSageZip.Extract(PathUpdateEmpresa, 2, String.Join(";", lstFiles.ToArray()), "");
                        }

                        Status++;
                    }
                    #endregion

                    #region Obtenemos los archivos de la actualización.
                    //Creamos el array con los datos de los archivos.
                    //El formato es ( origen | destino ).
                    if (Status == 4)
                    {
                        List<string> arrFiles = new List<string>();

                        //Aplicaciones.
                        arrFiles.Add(Consts.Files.HiddenMurano + "|" + Consts.Files.Murano);
                        arrFiles.Add(Consts.Files.HiddenMurano + "|" + Consts.Files.Murano.Replace(".exe", "2.exe"));
                        arrFiles.Add(Consts.Files.HiddenMuranoTray + "|" + Consts.Files.MuranoTray);


                        //Recorremos este listado, compoprobando las versiones.
                        foreach (string strFile in arrFiles)
                        {
                            string[] strAuxFile = strFile.Split(new char[]{'|'});
                            string PathNewFile = "";
                            string PathInstallFile = Path.Combine(PathApplication.Path, strAuxFile[1]);

                            //Ordenamos los archivos recuperados para quedarnos con el último.
                            string[] arrNewFiles = Directory.GetFiles(PathUpdateEmpresa, strAuxFile[0], SearchOption.AllDirectories);

                            if (arrNewFiles.Length == 0)
                            {
                                StackErrorCollection.AddWarning(InstallProcessEnum.Install, 0, String.Format("No se ha descomprimido '{0}'.", PathInstallFile), false);
                            }
                            else
                            {
                                //Buscamos el último de los archivos.
                                foreach (string file in arrNewFiles)
                                {
                                    // Among several copies of the same name, the one whose full
                                    // path sorts last (case-insensitive) wins. This is meant to
                                    // pick the newest extracted version.
                                    if (String.IsNullOrEmpty(PathNewFile) || String.Compare(PathNewFile, file, true) < 0)
                                    {
                                        PathNewFile = file;
                                    }
                                }

                                if (!File.Exists(PathNewFile))
                                {
                                    StackErrorCollection.AddWarning(InstallProcessEnum.Install, 0, String.Format("No se ha descomprimido '{0}'.", PathInstallFile), false);
                                }
                                else
                                {
                                    //Attributes de Normal
                                    System.IO.File.SetAttributes(PathNewFile, FileAttributes.Normal);
                                    File.Copy(PathNewFile, PathInstallFile, true);
                                }
                            }
                        }
                        Status++;
                    }
                    #endregion

                    #region Activamos si procede MuranoTray
                    if (Status == 5)
                    {
                        string PathFileAutoStart = Path.Combine(PathApplication.Path, Consts.Files.MuranoTray);
                        string NameAutoStart = "Sage Murano Tray";
                        
                        if (!File.Exists(PathFileAutoStart))
                        {
                            StackErrorCollection.AddWarning(InstallProcessEnum.Install, 0, String.Format("Se omite activar {0} para que se ejecute al iniciar el equipo porque no se ha descomprimido.", Path.GetFileName(PathFileAutoStart)), false);
                        }
                        else
                        {
                            StackErrorCollection.AddInformation(String.Format("Activando {0} para que se ejecute al iniciar el equipo.", Path.GetFileName(PathFileAutoStart)));
                            // PathFileAutoStart is already an absolute path, so Path.Combine
                            // returns it unchanged.
                            Tools.SetAutoStart(NameAutoStart, Path.Combine(PathApplication.Path, PathFileAutoStart));
                        }
                        Status++;
                    }

                    if (Status == 6)
                    {
                        //Esto nos asegura que en el caso de que se haya pinzado con el antiguo(si es que no se ha pinzado este está bajado de atributos y no es necesario)
                        //la dll temporal utilizada, no intente pinzar la nueva y falle.
                        string TargetApplication = Path.Combine(PathApplication.Path, Consts.Files.HiddenLogicClass);
                        if (File.Exists(TargetApplication))
                        {
                            //Attributes de Normal
                            File.SetAttributes(TargetApplication, FileAttributes.Normal);
                            File.Delete(TargetApplication);
                        }
                        Status++;
                    }
                    #endregion

                    bResult = true;
                    break;
                }
                catch (Exception ex)
                {
                    bResult = false;
                    Error++;

                    // El finally borra los archivos extraídos: un reintento de los pasos 3 y 4 los
                    // vuelve a extraer desde el paso 2.
                    if (Status == 3 || Status == 4)
                        Status = 2;

                    //se ha producido algún error al pegar un archivo.
                    if (Error > RetryErrors)
                    {
                        string sMessage = "No se ha podido reemplazar ejecutables.\n" + ex.Message;
                        bool showMsg = !SilentMode;
                        
                        //Preguntamos la acción a realizar.
                        DialogResult strResult = showMsg ? MessageBox.Show(sMessage + "\n¿Qué acción desea realizar?", Caption, MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Question) : DialogResult.Ignore;
                        if (strResult == DialogResult.Abort)
                        {
                            if (MessageBox.Show("¿Desea cancelar la instalación?", Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                StackErrorCollection.AddError(InstallProcessEnum.Install, 0, sMessage.Replace('\n', ' '), false);
                                CancelInstall = true;
                                // This throws only to leave through the caller's catch.
                                // CancelInstall is already set, so ExecuteInstall does not log it
                                // a second time.
                                throw new Exception();
                            }

                            // Abort without cancelling sets the counter back to the limit. The
                            // next failure asks again, with no silent retries in between.
                            Error = RetryErrors;
                        }
                        else if (strResult == DialogResult.Retry)
                        {
                            Error = 0;
                        }
                        else if (strResult == DialogResult.Ignore)
                        {
                            if (showMsg)
                            {
                                StackErrorCollection.AddError(InstallProcessEnum.Install, 0, "El usuario ha omitido reemplazar ejecutables.", false);
                            }
                            else
                            {
                                StackErrorCollection.AddWarning(InstallProcessEnum.Install, 0, "Se ha omitido reemplazar ejecutables.", false);
                            }
                            break;
                        }
                    }
                    //Esperamos para que se libere el archivo por si ha sido alguna dll.
                    else
                    {
                        System.Threading.Thread.Sleep(250);
                    }
                }
                finally
                {
                    //Limpiamos las carpetas temporales.
                    try
                    {
                        if (Directory.Exists(PathUpdateEmpresa))
                        {
                            Directory.Delete(PathUpdateEmpresa, true);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }                

            } while (true);

            return bResult;
        }

        /// <summary>
        /// Crea la carpeta, los atajos y guarda los datos en el registro.
        /// </summary>
        /// <returns>Devuelve true si todo se ha realizado correctamente.</returns>
        private static bool CreateShortcuts()
        {
            bool bResult = false;
            int Error = 0;

            do
            {
                try
                {
                    SetProgressBar("Creando grupo de programas y accesos directos.", "", 0, 0, 0, false);

                    #region Crear nuevos accesos
                    string SourceApplication = Path.Combine(PathApplication.Path, Consts.Files.LogicClass);

                    //Buffer para la ruta de la carpeta especial (MAX_PATH).
                    StringBuilder sb = new StringBuilder(260);

                    //Escritorio común (CSIDL_COMMON_DESKTOPDIRECTORY).
                    Tools.SHGetSpecialFolderPath(IntPtr.Zero, sb, Tools.CSIDL_ALLUSERSDESKTOP, false);
                    string strFolder = sb.ToString();

                    //Creamos el acceso en el escritorio común.
                    Shortcut.Create(strFolder, Consts.ProductName.Current, Consts.Files.Current, PathApplication.Path);
                    string[] arrFiles = Directory.GetFiles(strFolder, "*.lnk");

                    //Recorremos los accesos buscando los antiguos para eliminarlos.
                    foreach (string strFileName in arrFiles)
                    {
                        //Obtenemos los datos de acceso.
                        IWshRuntimeLibrary.IWshShortcut oShortcut = Shortcut.Load(strFileName);
                        if (oShortcut != null)
                        {
                            //Si coincide eliminamos el acceso.
                            if (String.Compare(SourceApplication, oShortcut.TargetPath, true) == 0)
                            {
                                File.Delete(strFileName);
                            }
                        }
                    }

                    //Grupo de programas común (CSIDL_COMMON_PROGRAMS).
                    sb = new StringBuilder(260);
                    Tools.SHGetSpecialFolderPath(IntPtr.Zero, sb, Tools.CSIDL_ALLUSERSPROGRAMS, false);
                    strFolder = sb.ToString();
                    strFolder = Path.Combine(strFolder, "Sage");
                    strFolder = Path.Combine(strFolder, Consts.ProductName.Current);
                    Directory.CreateDirectory(strFolder);

                    //Creamos el acceso en el grupo de programas.
                    Shortcut.Create(strFolder, Consts.ProductName.Current, Consts.Files.Current, PathApplication.Path);

                    //Recogemos los atajos del acceso de Logic y esperamos hasta que se elimine.
                    string strAccess = Path.Combine(sb.ToString(), "Sage\\" + SageRegistry.Name);
                    if (!Directory.Exists(strAccess))
                    {
                        strAccess = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "Sage\\" + SageRegistry.Name);
                    }
                    if (!Directory.Exists(strAccess))
                    {
                        strAccess = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), SageRegistry.Name);
                    }

                    if (Directory.Exists(strAccess))
                    {
                        arrFiles = Directory.GetFiles(strAccess, "*", SearchOption.AllDirectories);

                        //Recorremos los accesos para trasladarlos al nuevo grupo.
                        foreach (string strFileName in arrFiles)
                        {
                            //Obtenemos los datos de acceso.
                            IWshRuntimeLibrary.IWshShortcut oShortcut = Shortcut.Load(strFileName);
                            if (oShortcut != null)
                            {
                                //Si no coincide lo añadimos en el apartado de programas.
                                if ((String.Compare(SourceApplication, oShortcut.TargetPath, true) != 0) && (!Regex.IsMatch(oShortcut.Description, Consts.ProductName.LogicClass, RegexOptions.IgnoreCase)))
                                {
                                    //Obtenemos el atajo que deberemos crear.
                                    string strAux = Path.GetDirectoryName(oShortcut.FullName);
                                    strAux = strAux.Replace(strAccess, "");
                                    if (strAux.Length == 0)
                                    {
                                        strAux = strFolder;
                                    }
                                    else
                                    {
                                        strAux = strFolder + strAux;
                                    }

                                    //Creamos la subcarpeta si no existe.
                                    if (!Directory.Exists(strAux))
                                    {
                                        Directory.CreateDirectory(strAux);
                                    }

                                    string sFileName = Path.GetFileNameWithoutExtension(oShortcut.FullName);
                                    string sTargetFile = Path.GetFileName(oShortcut.TargetPath);
                                    string sPathFile = Path.GetDirectoryName(oShortcut.TargetPath);

                                    Shortcut.Create(strAux, sFileName, sTargetFile, sPathFile);
                                }
                            }
                        }

                        // The old group is deleted only after every shortcut has been copied. If
                        // the delete fails, the retry loop redoes the copy.
                        Directory.Delete(strAccess, true);
                    }

                    bResult = true;
                    #endregion

                    break;
                }
                catch (Exception ex)
                {
                    bResult = false;
                    Error++;

                    //se ha producido algún error al pegar un archivo.
                    if (Error > RetryErrors)
                    {
                        string sMessage = "No se ha podido crear accesos directos.\n" + ex.Message;
                        bool showMsg = !SilentMode;
                        
                        //Preguntamos la acción a realizar.
                        DialogResult strResult = showMsg ? MessageBox.Show(sMessage + "\n¿Qué acción desea realizar?", Caption, MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Question) : DialogResult.Ignore;
                        if (strResult == DialogResult.Abort)
                        {
                            if (MessageBox.Show("¿Desea cancelar la instalación?", Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                StackErrorCollection.AddError(InstallProcessEnum.Install, 0, sMessage.Replace('\n', ' '), false);
                                CancelInstall = true;
                                throw new Exception();
                            }

                            Error = RetryErrors;
                        }
                        else if (strResult == DialogResult.Retry)
                        {
                            Error = 0;
                        }
                        else if (strResult == DialogResult.Ignore)
                        {
                            if (showMsg)
                            {
                                StackErrorCollection.AddError(InstallProcessEnum.Install, 0, "El usuario ha omitido crear accesos directos.", false);
                            }
                            else
                            {
                                StackErrorCollection.AddWarning(InstallProcessEnum.Install, 0, "Se ha omitido crear accesos directos.", false);
                            }
                            break;
                        }
                    }
                    //Esperamos para que se libere el archivo por si ha sido alguna dll.
                    else
                    {
                        System.Threading.Thread.Sleep(250);
                    }
                }
            } while (true);

            return bResult;
        }

        /// <summary>
        /// Añade información de log.
        /// </summary>
        /// <param name="startLog">Log de inicio.</param>
        public static void AddLogInformation(bool startLog)
        {
            try
            {
                if (startLog)
                {
                    StackErrorCollection.AddInformation(Setup.InstallProcessEnum.Install, "Propiedades del ejecutable de la instalación: ");

                    StackErrorCollection.AddInformation(Setup.InstallProcessEnum.Install, "Ruta    : " + CurrentPath);
                    StackErrorCollection.AddInformation(Setup.InstallProcessEnum.Install, "Archivo : " + Path.GetFileName( System.Windows.Forms.Application.ExecutablePath ));
                    StackErrorCollection.AddInformation(Setup.InstallProcessEnum.Install, "Versión : " + System.Windows.Forms.Application.ProductVersion);
                    StackErrorCollection.AddInformation(Setup.InstallProcessEnum.Install, "Fecha   : " + File.GetCreationTime(System.Windows.Forms.Application.ExecutablePath));

                    if (!string.IsNullOrEmpty(_certifiedDetailQA))
                    {
                        StackErrorCollection.AddInformation(Setup.InstallProcessEnum.Install, "Certificado QA : " + _certifiedDetailQA);
                    }
                    if (!string.IsNullOrEmpty(_certifiedDetail))
                    {
                        StackErrorCollection.AddInformation(Setup.InstallProcessEnum.Install, "Certificado : " + _certifiedDetail);
                    }
                }
                else
                {
                    string strTypeInst = InstallType == InstallTypeEnum.Client ? "de cliente" : (InstallType == InstallTypeEnum.Server ? "de servidor" : "personalizada");
                    string strInicioInstalacion = String.Format("Se inicia la instalación {0} de {1} a {2} / versión {3}", strTypeInst, InstallName, SageRegistry.Name, SageRegistry.Version);
                    StackErrorCollection.AddInformation(Setup.InstallProcessEnum.Install, strInicioInstalacion + (!OnlyConvertDatabases ? "" : " para convertir otras bases de datos."));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Verifica si existe algún registro de Logic Control ASP en el equipo
        /// </summary>
        public static void VerifyASP()
        {
            RegistryKey regKey = null;
            RegistryKey regKeyVersion = null;

            // Detection runs at most once. A failure counts as "no ASP" and is not retried.
            if (_detectASP) return;

            try
            {
                regKey = Microsoft.Win32.Registry.ClassesRoot;
                regKeyVersion = null;
                if (regKey != null)
                {
                    regKeyVersion = regKey.OpenSubKey(@"LogicControlASP.sysParams");
                    _isASP = (regKeyVersion != null);
                }
            }
            catch
            {
                _isASP = false;
            }
            finally
            {
                _detectASP = true;
                
                if (regKeyVersion != null)
                {
                    regKeyVersion.Close();
                }
                
                if (regKey != null)
                {
                    regKey.Close();
                }
            }
        }

        /// <summary>
        /// Desactiva los usuarios.
        /// </summary>
        private static void DisableUsers()
        {
            try
            {
                if (InstallType == InstallTypeEnum.Server || (InstallType == InstallTypeEnum.Custom && DataCustom.Database))
                {
                    // _disabledUsers guards against blocking twice. EnableUsers clears it, so
                    // enable and disable always come in pairs.
                    if (!_disabledUsers)
                    {
                        int i = 1;

                        foreach (InstallData data in DataList)
                        {
                            SetProgressBar(String.Format("Desactivando usuarios de la base de datos [{0}].", data.Catalog), "", DataList.Count, 0, i, false);

                            StackErrorCollection.AddInformation(String.Format("Desactivando usuarios de la base de datos [{0}].", data.Catalog));
                            Tools.DisableUsers(data.DataAccess);

                            i++;
                        }

                        _disabledUsers = true;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Activa los usuarios.
        /// </summary>
        private static void EnableUsers()
        {
            try
            {
                if (InstallType == InstallTypeEnum.Server || (InstallType == InstallTypeEnum.Custom && DataCustom.Database))
                {
                    if (_disabledUsers)
                    {
                        int i = 1;

                        foreach (InstallData data in DataList)
                        {
                            SetProgressBar(String.Format("Activando usuarios de la base de datos [{0}].", data.Catalog), "", DataList.Count, 0, i, false);

                            StackErrorCollection.AddInformation(String.Format("Activando usuarios de la base de datos [{0}].", data.Catalog));
                            Tools.EnableUsers(data.DataAccess);

                            i++;
                        }

                        _disabledUsers = false;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Realiza la conversión de la base de datos Sage200 a Murano.
        /// </summary>
        private static void DoConversion(DateTime startDate)
        {
            bool bCancel = false;
            int CountRetry = 0;

            try
            {
                if (InstallType == InstallTypeEnum.Server || (InstallType == InstallTypeEnum.Custom && DataCustom.Database))
                {
                    //Recorremos la conversión por cada bbdd.
                    int i = 1;

                    foreach (InstallData data in DataList)
                    {
                        SetProgressBar(String.Format("Convirtiendo la base de datos [{0}] a {1}.", data.Catalog, Consts.ProductName.Current), "", DataList.Count, 0, i, false);

                        StackErrorCollection.AddInformation(String.Format("Convirtiendo la base de datos [{0}] a {1}.", data.Catalog, Consts.ProductName.Current));

                        // Three hours per command on this connection.
                        data.DataAccess.Timeout = Consts.SQLProperties.Timeout;

                        bCancel = false;
                        CountRetry = 0;

                        // The session id must be read on the same connection the worker thread
                        // will use, so KillSPID can terminate that exact server process if
                        // cancellation stalls.
                        short SPID = (short)data.DataAccess.ExecuteScalar("select @@spid");

                        ParameterizedThreadStart process = new ParameterizedThreadStart(DoConversion);
                        Thread thread = new Thread(process);
                        _eventThreadCompleted.Reset();
                        thread.Start(new object[] { 0, data.DataAccess });

                        //Esperamos hasta que el sistema indique fin de conversión.
                        bool bEnd;
                        do
                        {
                            SetProgressBar(String.Format("Convirtiendo la base de datos [{0}] a {1}.", data.Catalog, Consts.ProductName.Current), "", DataList.Count, 0, i, false);

                            timer_Tick(null, null);
                            if (_cancelInstall)
                            {
                                //Matamos el thread. (CARA)
                                if (!bCancel)
                                {
                                    thread.Abort();
                                    bCancel = true;
                                }

                                // The 250 ms poll interval makes 480 iterations about two minutes
                                // after cancellation. After that the server session is killed on
                                // every further pass until the thread reports completion.
                                if (CountRetry > (60*8))
                                {
                                    KillSPID(data, SPID);
                                }
                                CountRetry++;
                            }
                            
                            // The worker thread sets this event in its finally block, so the loop
                            // always ends once the thread finishes, even after an abort. Each pass
                            // waits 250 ms and also lets the UI refresh through SetProgressBar and
                            // timer_Tick.
                            bEnd = _eventThreadCompleted.WaitOne(250, true);

                        } while (!bEnd);

                        // Tras cancelar, el error del hilo abortado no es de consistencia.
                        if (_cancelInstall) return;

                        // _errorConversion is written by the worker thread and read here only
                        // after the completed event has been observed. Setting this flag makes the
                        // outer catch log "Detalle del error" instead of the generic message.
                        if (_errorConversion != null)
                        {
                            _errorConversionConsistency = true;

                            //Se debe de cerrar la ventana de espera.
                            if (WaitingForm != null)
                            {
                                WaitingForm.Close();
                                WaitingForm = null;
                            }

                            DialogResult oResult = MessageBox.Show(String.Format("Se han producido errores de consistencia en la base de datos [{0}]." + Environment.NewLine + Environment.NewLine + "¿Desea continuar la conversión?", data.Catalog), Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (oResult == DialogResult.No)
                            {
                                StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, String.Format("Se han producido errores de consistencia en la base de datos [{0}]. El usuario ha cancelado la instalación.", data.Catalog), false);
                                // Rethrowing here ends the whole install. The outer catch in
                                // ExecuteInstall still re-enables users.
                                throw _errorConversion;
                            }
                            else
                            {
                                StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, String.Format("Se han producido errores de consistencia en la base de datos [{0}]. El usuario continua con la instalación. Detalle del error: {1}", data.Catalog, _errorConversion.Message), false);
                            }
                        }

                        // When the QA certificate is valid, the method returns after the first
                        // phase of the first database. The later databases and the second phase
                        // are skipped.
                        if (_certifiedQA) return;

                        DateTime currHour = DateTime.Now;
                        // The second phase only runs while less than 1.5 hours have passed since
                        // startConversion. For example, if the first phase of the databases took 2
                        // hours in total, no database gets the second phase.
                        if (currHour.Subtract(startDate).TotalHours < Consts.Requires.Duration)
                        {
                            //segundo proceso de la conversión de la CARA
                            bCancel = false;
                            CountRetry = 0;
                            SPID = (short)data.DataAccess.ExecuteScalar("select @@spid");

                            process = new ParameterizedThreadStart(DoConversion);
                            thread = new Thread(process);
                            _eventThreadCompleted.Reset();
                            thread.Start(new object[] { 1, data.DataAccess, startDate });

                            //Esperamos hasta que el sistema indique fin de conversión.
                            bool bEnd2;
                            do
                            {
                                SetProgressBar(String.Format("Convirtiendo la base de datos [{0}] a {1}.", data.Catalog, Consts.ProductName.Current), "", DataList.Count, 0, i, false);

                                timer_Tick(null, null);
                                if (_cancelInstall)
                                {
                                    //Matamos el thread. (CARA)
                                    if (!bCancel)
                                    {
                                        thread.Abort();
                                        bCancel = true;
                                    }

                                    if (CountRetry > (60*8))
                                    {
                                        KillSPID(data, SPID);
                                    }
                                    CountRetry++;
                                }

                                bEnd2 = _eventThreadCompleted.WaitOne(250, true);

                            } while (!bEnd2);

                            if (_cancelInstall) return;

                            if (_errorConversion != null)
                                StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, String.Format("Se han producido errores en la base de datos [{0}]. Detalle del error: {1}", data.Catalog, _errorConversion.Message), false);
                        }

                        i++;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Elimina los datos temporales de la conversión de cada base de datos.
        /// </summary>
        private static void DoConversion()
        {
            bool bCancel = false;
            int CountRetry = 0;

            try
            {
                if (InstallType == InstallTypeEnum.Server || (InstallType == InstallTypeEnum.Custom && DataCustom.Database))
                {
                    //Recorremos la conversión por cada bbdd.
                    int i = 1;

                    foreach (InstallData data in DataList)
                    {
                        SetProgressBar(String.Format("Eliminando datos temporales de la base de datos [{0}].", data.Catalog), "", DataList.Count, 0, i, false);

                        StackErrorCollection.AddInformation(String.Format("Eliminando datos temporales de la base de datos [{0}].", data.Catalog));

                        data.DataAccess.Timeout = Consts.SQLProperties.Timeout;

                        bCancel = false;
                        CountRetry = 0;

                        short SPID = (short)data.DataAccess.ExecuteScalar("select @@spid");

                        //Vaciamos los registros de los procesos de importación.
                        ParameterizedThreadStart process = new ParameterizedThreadStart(DoConversion);
                        Thread thread = new Thread(process);
                        _eventThreadCompleted.Reset();
                        thread.Start(new object[] { 2, data.DataAccess });

                        //Esperamos hasta que el sistema indique fin de conversión.
                        bool bEnd;
                        do
                        {
                            SetProgressBar(String.Format("Eliminando datos temporales de la base de datos [{0}].", data.Catalog), "", DataList.Count, 0, i, false);

                            timer_Tick(null, null);
                            if (_cancelInstall)
                            {
                                //Matamos el thread. (CARA)
                                if (!bCancel)
                                {
                                    thread.Abort();
                                    bCancel = true;
                                }

                                if (CountRetry > (60*8))
                                {
                                    KillSPID(data, SPID);
                                }
                                CountRetry++;
                            }

                            bEnd = _eventThreadCompleted.WaitOne(250, true);

                        } while (!bEnd);

                        if (_cancelInstall) return;

                        if (_errorConversion != null)
                            StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, String.Format("Se han producido errores en la base de datos [{0}]. Detalle del error: {1}", data.Catalog, _errorConversion.Message), false);

                        i++;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Realiza la conversión de la base de datos Sage200 a Murano.
        /// </summary>
        private static void DoConversion(object parameters)
        {
            // Both the error and the event are reset at thread start; the callers also reset the
            // event before starting the thread, so a wait cannot see the previous worker's signal.
            // The waiting loops rely on no other worker sharing _eventThreadCompleted at the same
            // time.
            _errorConversion = null;
            _eventThreadCompleted.Reset();

            try
            {
                object[] values = (object[])parameters;
                // values[0] selects the phase: 0 = main conversion, 1 = follow-up actions
                // (values[2] is the start date), 2 = clean-up of temporary data. Any other value
                // does nothing but still signals completion.
                if ((int)values[0] == 0)
                {
                    Tools.DoConversionSP((Sage.ClassConversion.Data.DataAccess)values[1]);
                }
                else if ((int)values[0] == 1)
                {
                    Tools.DoConversion_Actions((Sage.ClassConversion.Data.DataAccess)values[1], (DateTime)values[2]);
                }
                else if ((int)values[0] == 2)
                {
                    Tools.DoConversionSP_Done((Sage.ClassConversion.Data.DataAccess)values[1]);
                }
            }
            catch (Exception ex)
            {
                _errorConversion = ex;
            }
            finally
            {
                // This is always signalled, including on exception or abort, so the waiting loops
                // in DoConversion and DoRequiredActions never block forever.
                _eventThreadCompleted.Set();
            }
        }

        /// <summary>
        /// Obtiene los datos de configuración.
        /// </summary>
        /// <returns></returns>
        private static ConfigurationCfg LoadInstalarCfg( )
        {
            try
            {
                string PathInstall = Path.Combine(SageRegistry.Global.Paths.PathServer, Consts.Paths.NewInstala);
                string FilePath = Path.Combine(PathInstall, Consts.Files.InstalarCfg);

                // This falls back to InstalarClass.cfg when Instalar.cfg is missing. Any failure
                // returns null, and DataCfg then tries again on its next access.
                if (!File.Exists(FilePath))
                {
                    FilePath = Path.Combine(PathInstall, Consts.Files.InstalarClassCfg);
                }

                return (ConfigurationCfg)Tools.DeserializeXML(FilePath, typeof(ConfigurationCfg));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Elimina enlaces y archivos de instalación de versiones anteriores.
        /// </summary>
        private static void DoRequiredActions()
        {
            try
            {
                if (InstallType == InstallTypeEnum.Server || (InstallType == InstallTypeEnum.Custom && DataCustom.Database))
                {
                    ThreadStart process = new ThreadStart(DeleteFiles);
                    Thread thread = new Thread(process);
                    thread.Start();

                    //Esperamos hasta que el sistema indique fin del proceso.
                    bool bEnd;
                    do
                    {
                        SetProgressBar("Preparando entorno para la conversión.", "", 1, 0, 1, false);

                        timer_Tick(null, null);
                    
                        bEnd = _eventThreadCompleted.WaitOne(250, true);

                    } while (!bEnd);

                    if (_cancelInstall)
                    {
                        return;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Actualiza el archivo de configuración de la instalación y copia el archivo de licencias.
        /// </summary>
        private static void DoRequiredActionsFinally()
        {
            try
            {
                if (InstallType == InstallTypeEnum.Server || (InstallType == InstallTypeEnum.Custom && DataCustom.Database))
                {
                    //Ruta de la carpeta de instalación.
                    string PathInstall = Path.Combine(PathShared.Path, Consts.Paths.NewInstala);

                    string InstalarCfgFilePath = Path.Combine(PathInstall, Consts.Files.InstalarCfg);
                    // The configuration is updated before the licence file is copied, and a cancel
                    // in between skips the copy.
                    UpdateInstalarCfg(InstalarCfgFilePath);
                    if (_cancelInstall) return;

                    CopyLicenseFile();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Verifica si un archivo origen es más reciente que el destino.
        /// </summary>
        /// <param name="sourceFile">Archivo origen.</param>
        /// <param name="targetFile">Archivo destino.</param>
        /// <returns>Devuelve true si el archivo es más reciente.</returns>
        private static bool IsRecentFile(string sourceFile, string targetFile)
        {
            try
            {
                if (!File.Exists(sourceFile))
                {
                    return false;
                }

                if (!File.Exists(targetFile))
                {
                    return true;
                }

                //Verificar versión de archivo
                Version sourceVersion = new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(sourceFile).FileVersion);
                Version destinVersion = new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(targetFile).FileVersion);
                if (sourceVersion.CompareTo(destinVersion) > 0)
                {
                    return true;
                }

                //Verificar fecha de la última escritura en el archivo.
                DateTime sourceDate = File.GetLastWriteTimeUtc(sourceFile);
                DateTime targetDate = File.GetLastWriteTimeUtc(targetFile);
                if (sourceDate.CompareTo(targetDate) > 0)
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Elimina los accesos directos que existen y los archivos de instalación en versiones anteriores.
        /// </summary>
        public static void DeleteFiles()
        {
            // DeleteFiles runs on its own thread and signals _eventThreadCompleted in its finally
            // block. DoRequiredActions waits on that signal.
            _eventThreadCompleted.Reset();

            try
            {
                string strPathInstall = Path.Combine(PathShared.Path, Consts.Paths.Instala);
                StackErrorCollection.AddInformation(InstallProcessEnum.Install, String.Format("Eliminando copias de soporte de versiones anteriores de '{0}'.", strPathInstall));

                //Si existe la carpeta entramos, en otro caso sólo se actualizarán los archivos.
                if (Directory.Exists(strPathInstall))
                {
                    //Eliminanos los archivos de la raiz de instalación.
                    string[] ArrMainFiles ={ "aplica.ini", "contents.txt", "dotnetfx.exe", "instalar.chm", "instalar.exe", "lcIncid.chm", "lcIncid.exe", "lcInstal.exe", "lcInstalPrev.exe", "logicerp.ini", "manual.doc", "preinsta.ini", "rnt*.cab", "setup.lst", "setup1.exe", "st6unst.exe" };
                    foreach (string strFileDelete in ArrMainFiles)
                    {
                        if (_cancelInstall) return;

                        string PathFileDelete = Path.Combine(strPathInstall, strFileDelete);
                        Tools.DeleteFile(PathFileDelete);
                    }

                    //Eliminamos los archivos de instalación de cada carpeta.
                    string[] arrDestin ={ "Entorno", "Entgener", "Entempre", "Contab", "Cartera", "CRM", "Gestion", "Analitic", "Producci", "Inmovili", "AnaliNeg", "GesDoc", "Expedien", "Proyecto", "GesDesp", "Deposito", "Estima", "Impresos", "Impo_Alv", "Impo_Biz", "Impo_Can", "Impo_Gip", "Sociedad", "Nomina", "RRHH", "SFA", "Retail" };
                    foreach (string strDestin in arrDestin)
                    {
                        if (_cancelInstall) return;

                        //Carpeta raiz.
                        string PathRoot = Path.Combine(strPathInstall, strDestin);
                        if (Directory.Exists(PathRoot))
                        {
                            //Carpetas de idiomas.
                            string[] arrFolders = Directory.GetDirectories(PathRoot, "*", SearchOption.TopDirectoryOnly);
                            foreach (string strFolder in arrFolders)
                            {
                                if (_cancelInstall) return;

                                string[] ArrFolderFiles ={ "*.cab", "contents.txt", "extract.exe", "manual.doc", "setup.lst" };
                                foreach (string strFileDelete in ArrFolderFiles)
                                {
                                    if (_cancelInstall) return;

                                    string PathFileDelete = Path.Combine(strFolder, strFileDelete);
                                    Tools.DeleteFile(PathFileDelete);
                                }

                                //Borramos la carpeta si está vacía.
                                Tools.DeletePath(strFolder);
                            }

                            //Borramos la carpeta raiz si está vacía.
                            Tools.DeletePath(PathRoot);
                        }
                    }

                    //Log.
                    string PathFolderLog = Path.Combine(strPathInstall, @"LOG");
                    if (Directory.Exists(PathFolderLog))
                    {
                        if (_cancelInstall) return;

                        string PathFileDelete = Path.Combine(PathFolderLog, @"lcinstal*.log");
                        
                        //Eliminamos los archivos.
                        Tools.DeleteFile(PathFileDelete);

                        //Borramos la carpeta si está vacía.
                        Tools.DeletePath(PathFolderLog);
                    }

                    //Claves.
                    string PathFolderKeysMDC = Path.Combine(strPathInstall, @"CLAVES");
                    if (Directory.Exists(PathFolderKeysMDC))
                    {
                        if (_cancelInstall) return;

                        string PathFileDelete = Path.Combine(PathFolderKeysMDC, @"*.mdc");
                        
                        //Eliminamos los archivos.
                        Tools.DeleteFile(PathFileDelete);

                        //Borramos la carpeta si está vacía.
                        Tools.DeletePath(PathFolderKeysMDC);
                    }

                    //Eliminamos los enlaces.
                    string PathFolderEnlaces = Path.Combine(strPathInstall, @"TEMP\CD_INST\EMPERP");
                    if (Directory.Exists(PathFolderEnlaces))
                    {
                        //Borramos los enlaces de forma individual si la instalación no es en este PC.
                        string PathInstallSource = Tools.GetUNCPath(CurrentPath);
                        // Links are only removed one by one when the install does not run from
                        // this very folder.
                        if (String.Compare(PathInstallSource, Tools.GetUNCPath(PathFolderEnlaces), true) != 0)
                        {
                            if (_cancelInstall) return;

                            string[] arrFolders = Directory.GetDirectories(PathFolderEnlaces, "*", SearchOption.TopDirectoryOnly);
                            foreach (string strFolder in arrFolders)
                            {
                                //No se pueden borrar enlaces hacia esta PC.
                                if (!Regex.IsMatch(PathInstallSource + @"\", Regex.Escape(Tools.GetUNCPath(strFolder) + @"\"), RegexOptions.IgnoreCase))
                                {
                                    Tools.DeletePath(strFolder, true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged here, never rethrown, so a failure while deleting old
                // files does not stop the conversion.
                StackErrorCollection.AddError(Setup.InstallProcessEnum.Install, 0, ex.Message, false);
            }
            finally
            {
                _eventThreadCompleted.Set();
            }
        }

        /// <summary>
        /// Copia el archivo de licencias a la carpeta compartida.
        /// </summary>
        private static void CopyLicenseFile()
        {
            if (!_dataLicense.Demo && !String.IsNullOrEmpty(_dataLicense.PathLic) && File.Exists(_dataLicense.PathLic) && _dataLicense.License != null)
            {
                string NewLicName = "";
                if (_dataLicense.License.FormatVersion == Sage.License.Common.LogicClass.LicenseFormatVersion.lfvESDataBase)
                {
                    // The licence file name depends on the licence format. The database-bound
                    // format also includes the first catalog. Both formats use the first entry's
                    // normalised instance name.
                    NewLicName = String.Format("ERP${0}${1}.lic", Tools.NormalizeInstanceName(_installData[0].DataSource, true), _installData[0].Catalog);
                }
                else if (_dataLicense.License.FormatVersion == Sage.License.Common.LogicClass.LicenseFormatVersion.lfvES)
                {
                    NewLicName = String.Format("ERP${0}.lic", Tools.NormalizeInstanceName(_installData[0].DataSource, true));
                }
                else
                {
                    StackErrorCollection.AddWarning(InstallProcessEnum.Install, 0, String.Format("El archivo '{0}' no tiene un formato válido para {1}.", _dataLicense.PathLic, Consts.ProductName.Current), false);
                    return;
                }
                
                NewLicName = Path.Combine(PathShared.Path, NewLicName);

                //Si no son los mismo archivos, lo actualizamos.
                string strPathInstal = Tools.GetUNCPath(_dataLicense.PathLic);
                // The source is skipped when it is already the destination, compared by UNC path
                // ignoring case.
                if (String.Compare(strPathInstal, NewLicName, true) != 0)
                {
                    try
                    {
                        StackErrorCollection.AddInformation(InstallProcessEnum.Install, String.Format("Copiando archivo de licencias '{0}' a '{1}'.", _dataLicense.PathLic, NewLicName));
                        Tools.CopyFile(_dataLicense.PathLic, NewLicName);
                    }
                    catch
                    { 
                    }
                }
            }
        }

        /// <summary>
        /// Actualiza el archivo de datos con la nueva aplicación Murano.
        /// </summary>
        /// <param name="fileName">Ruta del listado.</param>
        private static void UpdateInstalarCfg(string fileName)
        {
            //Contador de errores.
            int Error = 0;

            do
            {
                try
                {
                    //Obtenemos la información de configuración.
                    ConfigurationCfg SetupCfg = (ConfigurationCfg)Tools.DeserializeXML(fileName, typeof(ConfigurationCfg));

                    //Modificamos la información de la aplicación.
                    SetupCfg.AppName = Consts.ProductName.Current;
                    SetupCfg.ExeName = Consts.Files.Current.Replace(".exe", "");
                    SetupCfg.Setup.Tema = "orange";
                    SetupCfg.Setup.LicenseType = "1";

                    //Eliminamos los accesos directos obsoletos.
                    ConfigurationCfgShortcut[] Shortcuts = SetupCfg.Setup.Shortcut;
                    if (Shortcuts.Length > 0)
                    {
                        List<ConfigurationCfgShortcut> lstShortcuts = new List<ConfigurationCfgShortcut>();
                        foreach (ConfigurationCfgShortcut cAcces in Shortcuts)
                        {
                            // Shortcut entries whose name mentions either old product name are
                            // removed. All others are kept in their original order.
                            if (!Regex.IsMatch(cAcces.sName, Consts.ProductName.LogicClass, RegexOptions.IgnoreCase) && !Regex.IsMatch(cAcces.sName, Consts.ProductName.ClassExpress, RegexOptions.IgnoreCase))
                            {
                                lstShortcuts.Add(cAcces);
                            }
                        }
                        SetupCfg.Setup.Shortcut = lstShortcuts.ToArray();
                    }

                    //Modificamos el vínculo a documentación.
                    SetupCfg.Setup.OnlineDocument.Url = Regex.Replace(SetupCfg.Setup.OnlineDocument.Url, "Coleccion=ERP", "Coleccion=MUR", RegexOptions.IgnoreCase);

                    //Sustituímos del renombrado de Sage200 a Murano.
                    ConfigurationCfgMessages[] arrOldMessages = SetupCfg.Setup.Messages;
                    if (arrOldMessages.Length > 0)
                    {
                        foreach (ConfigurationCfgMessages oMessages in arrOldMessages)
                        {
                            foreach (ConfigurationCfgMessage oMessage in oMessages.Message)
                            {
                                oMessage.Text = ReplaceMessageText(oMessage.Text);
                            }
                        }
                    }

                    //Actualizamos la instalación.
                    Tools.SerializeXML(fileName, SetupCfg);
                    break;
                }
                catch (Exception ex)
                {
                    Error++;

                    //se ha producido algún error al pegar un archivo.
                    if (Error > RetryErrors)
                    {
                        string sMessage = "No se ha podido actualizar el archivo de configuración '" + fileName + "'.\n" + ex.Message;
                        bool showMsg = !SilentMode;
                        
                        //Preguntamos la acción a realizar.
                        DialogResult strResult = showMsg ? MessageBox.Show(sMessage + "\n¿Qué acción desea realizar?", Caption, MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Question) : DialogResult.Ignore;
                        if (strResult == DialogResult.Abort)
                        {
                            if (MessageBox.Show("¿Desea cancelar la instalación?", Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                StackErrorCollection.AddError(InstallProcessEnum.Install, 0, sMessage.Replace('\n', ' '), false);
                                CancelInstall = true;
                                throw new Exception();
                            }

                            Error = RetryErrors;
                        }
                        else if (strResult == DialogResult.Retry)
                        {
                            Error = 0;
                        }
                        else if (strResult == DialogResult.Ignore)
                        {
                            if (showMsg)
                            {
                                StackErrorCollection.AddError(InstallProcessEnum.Install, 0, "El usuario ha omitido la actualización del archivo de configuración '" + fileName + "'.", false);
                            }
                            else
                            {
                                StackErrorCollection.AddWarning(InstallProcessEnum.Install, 0, "Se ha omitido la actualización del archivo de configuración '" + fileName + "'.", false);
                            }
                            break;
                        }
                    }
                    //Esperamos para que se libere el archivo por si ha sido alguna dll.
                    else
                    {
                        System.Threading.Thread.Sleep(250);
                    }
                }
            } while (true);
        }

        private static void KillSPID( InstallData data, short spid)
        {
            // The kill runs on its own thread so the UI polling loop is never blocked by the
            // connection or the kill command.
            ParameterizedThreadStart process = new ParameterizedThreadStart(KillSPID);
            Thread thread = new Thread(process);
            thread.Start(new object[] { data, spid });
        }

        private static void KillSPID(object parameters)
        {
            Data.DataAccess dataConnection = null;
            try
            {
                object[] values = (object[])parameters;
                InstallData data = (InstallData)values[0];
                Data.DataAccess connection = data.DataAccess;
                short spid = (short)values[1];
                // A separate connection is opened, because the blocked connection cannot kill its
                // own session.
                Tools.OpenDatabase(ref dataConnection, connection.DataSource, connection.Database, Consts.SQLLogins.logic, data.pwdsage, false, data.Integrated);
                if (dataConnection != null)
                {
                    dataConnection.ExecuteNonQuery("kill " + spid.ToString());
                }
            }
            catch
            {
            }
            finally
            {
                if (dataConnection != null)
                {
                    dataConnection.Dispose();
                    dataConnection = null;
                }
            }
        }

        private static bool _onlyConvertDatabases = false;

        /// <summary>
        /// Formulario de espera.
        /// </summary>
        private static WaitingForm _waitingForm = null;

        /// <summary>
        /// Indica si se ha realizado la conversión.
        /// </summary>
        private static bool _converted = false;

        #region Replace Text
        private static string[] _searchMessageText = null;

        /// <summary>
        /// Realiza la sustitución del texto.
        /// </summary>
        /// <param name="text">Texto a revisar.</param>
        /// <returns>Devuelve el texto convertido.</returns>
        internal static string ReplaceMessageText(string text)
        {
            if (_searchMessageText == null)
            {
                _searchMessageText = new string[] {
                    "Sage Logic Class",
                    "Logic Class",
                    "Sage Class Express",
                    "Class Express"
                  };
            }

            //Realizamos la sustitución.
            foreach (string search in _searchMessageText)
            {
                // Only the first listed term that matches is replaced. The longer terms come first
                // so that "Sage Logic Class" is replaced as a whole rather than leaving "Sage " in
                // front. The search terms are used as regex patterns.
                if (Regex.IsMatch(text, search, RegexOptions.IgnoreCase))
                {
                    return Regex.Replace(text, search, Consts.ProductName.Current, RegexOptions.IgnoreCase);
                }
            }
            return text;
        }
        #endregion

        #endregion
    }
}
