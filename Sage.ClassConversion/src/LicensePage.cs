/*
 * Wizard page where the user picks the license server, its port, the module and, for some install
 * types, a license file before setup continues. On each activation it works out from
 * Setup.InstallType and Setup.DataCustom whether only the license server is being installed. That
 * mode swaps Next for Install, locks the server name and hides the module and file controls. The
 * Next and Install handlers copy the control values into the shared license record, check them and
 * ask for confirmation; once the user agrees, later presses skip the checks. The server list can
 * be filled by a network search on a worker thread while the UI thread pumps messages.
 */
using System;
using System.IO;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using Sage.UI;
using Sage.Registry;

namespace Sage.ClassConversion
{
    /// <summary>
    /// Most state is static, so the chosen values and the confirmation flag outlive a single page
    /// instance.
    /// </summary>
    public class LicensePage : WizardPage
    {
        /// <summary>
        /// Assigned from Setup.DataLicenses in the Load handler and then read or written by the
        /// SetActive, Next, Install and validation handlers; it is null until Load has run.
        /// </summary>
        static Setup.DataLicense DataLicense;
        /// <summary>
        /// True when a custom install selects only the license component; recomputed on every
        /// SetActive.
        /// </summary>
        private static bool _onlyLicenseServer = false;
        /// <summary>
        /// Set when the user confirms in Next or Install; while true, both handlers skip all checks
        /// and let the wizard move on. Nothing on this page resets it.
        /// </summary>
        private static bool _execute = false;
        /// <summary>
        /// Computer names from the last search with the search entry appended last; bound as the
        /// server combo's data source.
        /// </summary>
        private static List<string> _servers = null;
        private ProgressForm _progressForm;
        /// <summary>
        /// Polled by the UI thread during a background search: set true before the thread starts
        /// and cleared by LoadServers when it ends, whether or not it failed.
        /// </summary>
        private static bool _sleep;
        /// <summary>
        /// Error captured on the worker thread so the UI thread can rethrow and show it.
        /// </summary>
        private static Exception _serversError = null;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label installLicenseFileLabel;
        private System.Windows.Forms.TextBox installLicenseFileTextBox;
        private System.Windows.Forms.Button installLicenseFileButton;
        private System.Windows.Forms.TextBox installModuleLicenseTextBox;
        private System.Windows.Forms.Label installModuleLicenseLabel;
        private System.Windows.Forms.TextBox installPortLicenseTextBox;
        private System.Windows.Forms.Label installPortLicenseLabel;
        private System.Windows.Forms.Button getModuleButton;
        private System.Windows.Forms.Label installServerLicenseLabel;
        private System.Windows.Forms.ComboBox installServerLicenseComboBox;
        private System.Windows.Forms.PictureBox installLicenseFileImage;
        private System.Windows.Forms.LinkLabel installLicenseAdvanced;

        public LicensePage()
        {
            InitializeComponent();
            this.BackgroundImage = Tools.SetBackgroundImage();
            // Rotate180FlipX amounts to a vertical flip, so this page shows the shared background
            // upside down.
            this.BackgroundImage.RotateFlip(RotateFlipType.Rotate180FlipX);

            // The advanced options link is laid out but kept hidden.
            installLicenseAdvanced.Visible = false;
        }

        /// <summary>
        /// Runs either directly from SetServerNames or as the search thread's body. On failure
        /// _servers keeps what it held (null after a search reset it) and the error is stored
        /// instead of thrown, because the UI thread learns the outcome only by polling these
        /// fields.
        /// </summary>
        private void LoadServers()
        {
            try
            {
                _servers = Tools.GetNetworkComputers();
                // SelectedValueChanged compares the selection against this exact text to start a
                // new search.
                _servers.Add("<Buscar...>");
            }
            catch (Exception ex)
            {
                _serversError = ex;
            }
            // Cleared last, after _servers or _serversError is set, so the poller never sees a
            // half-finished result.
            _sleep = false;
        }

        /// <summary>
        /// Synchronous search used when the list drops down; it blocks the UI thread until the
        /// names are loaded. LoadServers swallows its own errors, so the catch here only restores
        /// the cursor if binding fails.
        /// </summary>
        private void SetServerNames()
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                this.LoadServers();
                this.installServerLicenseComboBox.DataSource = _servers;
                this.Cursor = Cursors.Default;
            }
            catch
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Asks the license server whether subscription licensing is on for the first entry in
        /// Setup.DataList, and if so replaces the file picker with a label naming that
        /// subscription. A non-numeric port, an unreachable server or any other error counts as not
        /// enabled. With getModule set it also fetches the module, calling the click handler with
        /// null arguments so that handler does not call back here.
        /// </summary>
        private void SetSubscriptionInfo(bool getModule = false)
        {
            bool subscriptionEnabled = false;

            try
            {
                string serverLicense = installServerLicenseComboBox.Text.Trim();
                // An empty or non-numeric port throws here and is treated as not enabled.
                int portLicense = Convert.ToInt32(installPortLicenseTextBox.Text.Trim());

                subscriptionEnabled = Tools.IsLicenseServerSubscriptionEnabled(serverLicense, portLicense, Setup.DataList[0].DataSource, Setup.DataList[0].Catalog, null);
            }
            catch
            {
                subscriptionEnabled = false;
            }

            // The warning icon follows the last license-check error, independent of the
            // subscription result; clicking it shows that error.
            this.installLicenseFileImage.Visible = Tools.LastErrorCheckLicense != null;
            if (subscriptionEnabled)
            {
                this.installLicenseFileLabel.Visible = true;
                // Reads as DataSource$Catalog, e.g. SRV01 and DB1 give "Suscripción para
                // SRV01$DB1".
                this.installLicenseFileLabel.Text = string.Format("Suscripción para {0}${1}", Setup.DataList[0].DataSource, Setup.DataList[0].Catalog);
                this.installLicenseFileTextBox.Visible = false;
                this.installLicenseFileButton.Visible = false;

                if (getModule)
                    this.getModuleButton_Click(null, null);
            }
            else
            {
                this.installLicenseFileLabel.Visible = true;
                this.installLicenseFileLabel.Text = "Archivo de licencia";
                this.installLicenseFileTextBox.Visible = true;
                this.installLicenseFileButton.Visible = true;
            }
        }

        /// <summary>
        /// Seeds the controls from the saved license data; with no saved server the port defaults
        /// to 8888 and the module is left as is.
        /// </summary>
        private void LicensePage_Load(object sender, EventArgs e)
        {
            DataLicense = Setup.DataLicenses;

            if (!string.IsNullOrEmpty(DataLicense.Server))
            {
                installServerLicenseComboBox.Text = DataLicense.Server;
                installPortLicenseTextBox.Text = DataLicense.Port.ToString();
                installModuleLicenseTextBox.Text = DataLicense.Module;
            }
            else
            {
                installPortLicenseTextBox.Text = "8888";
            }

            // Server installs and license-only custom installs get this computer's name,
            // overriding any saved server; getModuleButton_Click only offers to install a license
            // server when the name matches this machine.
            if (Setup.InstallType == Setup.InstallTypeEnum.Server ||
                (
                    Setup.InstallType == Setup.InstallTypeEnum.Custom &&
                    !Setup.DataCustom.Database &&
                    !Setup.DataCustom.Applications &&
                    Setup.DataCustom.License
                ))
            {
                installServerLicenseComboBox.Text = Environment.MachineName;
            }
        }

        /// <summary>
        /// Any exception, including an empty server or non-numeric port, shows its message and
        /// cancels the move; the cursor is restored in finally on every path.
        /// </summary>
        private void LicensePage_WizardNext(object sender, WizardPageEventArgs e)
        {
            try
            {
                if (!_execute)
                {
                    this.Cursor = Cursors.WaitCursor;

                    DataLicense.Server = installServerLicenseComboBox.Text.Trim();
                    // Convert.ToInt32 throws on an empty or overflowing port such as
                    // "99999999999", which lands in the catch and cancels.
                    DataLicense.Port = Convert.ToInt32(installPortLicenseTextBox.Text);
                    DataLicense.PathLic = installLicenseFileTextBox.Text.Trim();
                    DataLicense.Module = installModuleLicenseTextBox.Text.Trim();

                    if (string.IsNullOrEmpty(DataLicense.Server))
                        throw new Exception("Debe informar el nombre del servidor de licencias.");

                    // An empty module is fetched before the license check so CheckLicense sees it,
                    // and the fetched value is shown back in the box.
                    if (string.IsNullOrEmpty(DataLicense.Module))
                    {
                        DataLicense.Module = Tools.GetModuleLicense(DataLicense.Server, DataLicense.Port, true, Setup.DataList[0].DataSource, Setup.DataList[0].Catalog);
                        installModuleLicenseTextBox.Text = DataLicense.Module;
                    }

                    // Client gives "de cliente", Server "de servidor", any other type
                    // "personalizada".
                    string type = Setup.InstallType == Setup.InstallTypeEnum.Client ? "de cliente" :
                        Setup.InstallType == Setup.InstallTypeEnum.Server ? "de servidor" : "personalizada";
                    string message = "";

                    // A failed check does not block: it marks the license as demo and only changes
                    // the wording of the confirmation.
                    if (Tools.CheckLicense(DataLicense, Setup.DataList[0]))
                    {
                        DataLicense.Demo = false;
                        message = "¿Desea iniciar la instalación " + type + "?";
                    }
                    else
                    {
                        DataLicense.Demo = true;
                        // Client-side installs are pointed to the shared data folder; the others
                        // are asked whether to go on without a license file.
                        if (Setup.InstallType == Setup.InstallTypeEnum.Client ||
                            (Setup.InstallType == Setup.InstallTypeEnum.Custom &&
                            !Setup.DataCustom.Database &&
                            Setup.DataCustom.Applications))
                        {
                            message = "Archivo de licencias no encontrado o incorrecto.\n\r" +
                                "Revise si existe en la carpeta de datos compartidos.\n\r" +
                                "¿Desea iniciar la instalación " + type + "?";
                        }
                        else
                        {
                            message = "Archivo de licencias no encontrado o incorrecto.\n\r" +
                                "¿Desea iniciar la instalación " + type + " sin archivo de licencias?";
                        }
                    }

                    // Installs that touch the database stop here when CheckActiveUsers returns
                    // true, leaving the user on this page.
                    if (Setup.InstallType == Setup.InstallTypeEnum.Server ||
                        (Setup.InstallType == Setup.InstallTypeEnum.Custom && Setup.DataCustom.Database)
                    )
                    {
                        if (Tools.CheckActiveUsers(this))
                        {
                            e.Cancel = true;
                            return;
                        }
                    }


                    // Checked for every install type whose custom data selects applications;
                    // answering No to the list of running processes cancels.
                    if (Setup.DataCustom.Applications)
                    {
                        IProcessInfo[] pi = Tools.GetProcesses(Setup.PathApplication.Path);

                        if (pi != null && pi.Length > 0
                            && Tools.ShowActiveProcesses(pi) == DialogResult.No)
                        {
                            e.Cancel = true;
                            return;
                        }
                    }

                    // The question comes after every blocking check, so _execute is set only when
                    // nothing else cancelled.
                    DialogResult result = MessageBox.Show(message, Setup.Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                    if (result == DialogResult.Yes)
                        _execute = true;
                    else
                        e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Setup.Caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                e.Cancel = true;
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Install-button counterpart of WizardNext for the license-only mode: it stores the
        /// control values but runs no license check, module lookup, user or process check before
        /// asking to confirm.
        /// </summary>
        private void LicensePage_WizardInstall(object sender, WizardPageEventArgs e)
        {
            try
            {
                if (!_execute)
                {
                    DataLicense.Server = installServerLicenseComboBox.Text.Trim();
                    DataLicense.Port = Convert.ToInt32(installPortLicenseTextBox.Text);
                    DataLicense.PathLic = installLicenseFileTextBox.Text.Trim();
                    DataLicense.Module = installModuleLicenseTextBox.Text.Trim();

                    // The leading space gives, e.g., "¿Desea iniciar la instalación personalizada
                    // (servidor de licencias)?".
                    string type = Setup.InstallType == Setup.InstallTypeEnum.Client ? " de cliente" :
                            Setup.InstallType == Setup.InstallTypeEnum.Server ? " de servidor" : " personalizada";

                    string message = "¿Desea iniciar la instalación" + type + " (servidor de licencias)?";

                    DialogResult result = MessageBox.Show(message, Setup.Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                    if (result == DialogResult.Yes)
                        _execute = true;
                    else
                        e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                this.Cursor = Cursors.Default;
                e.Cancel = true;
                MessageBox.Show(ex.Message, Setup.Caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Skips back over pages that were not shown: if the server page was shown NewPage is left
        /// unchanged; otherwise it targets the path page if shown, else the custom page for custom
        /// installs or the install type page.
        /// </summary>
        private void LicensePage_WizardBack(object sender, WizardPageEventArgs e)
        {
            SetupWizard w = (SetupWizard)this.ParentForm;

            ServerPage serverPage = (ServerPage)w.Page("ServerPage");
            PathPage pathPage = (PathPage)w.Page("PathPage");

            if (!serverPage.Shown)
            {
                if (!pathPage.Shown)
                {
                    if (Setup.InstallType == Setup.InstallTypeEnum.Custom)
                        e.NewPage = "CustomPage";
                    else
                        e.NewPage = "InstallTypePage";
                }
                else
                    e.NewPage = "PathPage";
            }
        }

        /// <summary>
        /// Publishes the license-only mode to Setup.OnlyInstallLicenseServer, then shapes the page:
        /// that mode shows Install instead of Next, disables the server name and hides the module
        /// controls.
        /// </summary>
        private void LicensePage_SetActive(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _onlyLicenseServer = Setup.InstallType == Setup.InstallTypeEnum.Custom &&
                                    !Setup.DataCustom.Database &&
                                    !Setup.DataCustom.Applications &&
                                    Setup.DataCustom.License;
            Setup.OnlyInstallLicenseServer = _onlyLicenseServer;

            if (_onlyLicenseServer)
                this.SetWizardButtons(WizardButtons.Back | WizardButtons.Install | WizardButtons.Cancel);
            else
                this.SetWizardButtons(WizardButtons.Back | WizardButtons.Next | WizardButtons.Cancel);

            installServerLicenseComboBox.Enabled = !_onlyLicenseServer;

            // Client installs and custom installs with applications but no database also hide the
            // file picker.
            if (_onlyLicenseServer ||
                Setup.InstallType == Setup.InstallTypeEnum.Client ||
                    (Setup.InstallType == Setup.InstallTypeEnum.Custom &&
                    !Setup.DataCustom.Database &&
                    Setup.DataCustom.Applications))
            {
                installLicenseFileLabel.Visible = false;
                installLicenseFileTextBox.Visible = false;
                installLicenseFileButton.Visible = false;
            }
            else
            {
                installLicenseFileLabel.Visible = true;
                installLicenseFileTextBox.Visible = true;
                installLicenseFileButton.Visible = true;
            }

            installModuleLicenseLabel.Visible = !_onlyLicenseServer;
            installModuleLicenseTextBox.Visible = !_onlyLicenseServer;
            getModuleButton.Visible = !_onlyLicenseServer;

            if (_onlyLicenseServer)
                lblTitle.Text = "¿Qué puerto desea utilizar en la creación del servicio de licencias?";
            else
                lblTitle.Text = "¿Qué servidor de licencias desea utilizar?";

            // A stored path is kept across activations; only an empty one is replaced with
            // Tools.GetLicenseFile().
            if (string.IsNullOrEmpty(DataLicense.PathLic))
                DataLicense.PathLic = Tools.GetLicenseFile();

            installLicenseFileTextBox.Text = DataLicense.PathLic;

            // Same installs that show the file picker above; the subscription check may fetch the
            // module straight away.
            if (!_onlyLicenseServer
                && Setup.InstallType != Setup.InstallTypeEnum.Client
                && !(
                        Setup.InstallType == Setup.InstallTypeEnum.Custom &&
                        !Setup.DataCustom.Database &&
                        Setup.DataCustom.Applications
                    )
                )
                SetSubscriptionInfo(true);
        }

        /// <summary>
        /// Keeps the stored path in step with typed text; the browse button triggers this through
        /// ValidateChildren.
        /// </summary>
        private void installLicenseFileTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DataLicense.PathLic = installLicenseFileTextBox.Text;
        }

        private void installLicenseFileButton_Click(object sender, EventArgs e)
        {
            string path = installLicenseFileTextBox.Text;

            if (string.IsNullOrEmpty(path))
            {
                // With an empty box the dialog starts in Instala\Claves under the shared data
                // path.
                path = Path.Combine(Setup.PathShared.Path, "Instala");
                path = Path.Combine(path, "Claves");
            }

            path = Tools.OpenFileDialog(this, path, "licencia.");

            // An empty result from the dialog keeps the previous text.
            if (!string.IsNullOrEmpty(path))
            {
                installLicenseFileTextBox.Text = path;
            }

            this.ValidateChildren();
        }

        /// <summary>
        /// Fetches the module for the server and port in the boxes. If that fails on a server or
        /// custom database install whose server name matches this machine, ignoring case, it offers
        /// to install the license server and, on success, calls itself again to retry the fetch;
        /// any other name is reported as an error. A real click on a non-client install then
        /// refreshes the subscription display.
        /// </summary>
        private void getModuleButton_Click(object sender, EventArgs e)
        {
            // Set false when the fetch fails; the second block acts only in that case.
            bool isNotLicenseServerError = true;

            try
            {
                string serverLicense = installServerLicenseComboBox.Text.Trim();
                int portLicense = Convert.ToInt32(installPortLicenseTextBox.Text.Trim());

                this.Cursor = Cursors.WaitCursor;
                // Cleared first so a failed fetch leaves the box empty rather than showing the
                // previous module.
                installModuleLicenseTextBox.Text = "";
                installModuleLicenseTextBox.Text = Tools.GetModuleLicense(serverLicense, portLicense, Setup.DataList[0].DataSource, Setup.DataList[0].Catalog);
                this.Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                this.Cursor = Cursors.Default;
                isNotLicenseServerError = false;
                // The raw error goes to StackErrorCollection; the user sees only a generic hint.
                StackErrorCollection.AddInformation("Obtener módulo. " + ex.Message);
                string msgError = "No se ha podido obtener el módulo.\r\n" +
                                    "Verifique el servidor y/o puerto informados.\r\n" +
                                    "Revise la instalación del servidor de licencias.";

                MessageBox.Show(msgError, "Obtener módulo", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            try
            {
                if (!isNotLicenseServerError)
                {
                    if (Setup.InstallType == Setup.InstallTypeEnum.Server ||
                        (Setup.InstallType == Setup.InstallTypeEnum.Custom && Setup.DataCustom.Database)
                    )
                    {
                        string serverLicense = installServerLicenseComboBox.Text.Trim();
                        int portLicense = Convert.ToInt32(installPortLicenseTextBox.Text.Trim());

                        if (string.Compare(serverLicense, System.Environment.MachineName, true) == 0)
                        {
                            DialogResult result = MessageBox.Show("¿Desea instalar el servidor de licencias en este equipo?", Setup.Caption,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                            if (result == DialogResult.Yes)
                            {
                                if (Tools.InstallLicenseServer(serverLicense, portLicense, true))
                                {
                                    Setup.ServerLicInstalled = true;

                                    getModuleButton_Click(sender, e);
                                }
                            }
                        }
                        else
                        {
                            throw new Exception("Para instalar el servidor de licencias debe informar el nombre de este equipo como nombre de servidor.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.Cursor = Cursors.Default;
                isNotLicenseServerError = false;
                MessageBox.Show(ex.Message, Setup.Caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            // Null arguments mean the call came from SetSubscriptionInfo, so skipping it here
            // avoids looping back into that method.
            if (sender != null && e != null &&
                !_onlyLicenseServer
                && Setup.InstallType != Setup.InstallTypeEnum.Client
                && !(
                        Setup.InstallType == Setup.InstallTypeEnum.Custom &&
                        !Setup.DataCustom.Database &&
                        Setup.DataCustom.Applications
                    )
                )
                SetSubscriptionInfo(false);
        }

        /// <summary>
        /// Reloads the list each time it opens and restores the typed text, which rebinding the
        /// data source can replace.
        /// </summary>
        private void installServerLicenseComboBox_DropDown(object sender, EventArgs e)
        {
            string text = installServerLicenseComboBox.Text;

            this.SetServerNames();

            installServerLicenseComboBox.Text = text;
        }

        /// <summary>
        /// Picking the search entry runs LoadServers on a worker thread while this handler pumps
        /// messages every 250 ms, with the wizard buttons hidden and the container disabled. A
        /// stored error is rethrown so the catch can show it; the finally restores buttons,
        /// re-enables the container and closes the progress form on every path.
        /// </summary>
        private void installServerLicenseComboBox_SelectedValueChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Con el contenedor desactivado la búsqueda está en curso: asignar su lista no inicia otra.
                if (this.Parent.Enabled && string.Compare((string)this.installServerLicenseComboBox.SelectedItem, "<Buscar...>", true) == 0)
                {
                    Stopwatch sw = new Stopwatch();
                    sw.Start();
                    _progressForm = new ProgressForm(this.FindForm());
                    _progressForm.Message = "Buscando equipos en la red";
                    _progressForm.Show();
                    this.SetWizardButtons(WizardButtons.None);
                    this.Parent.Enabled = false;
                    // Reset before the thread starts so results or errors from an earlier search
                    // are not read.
                    _servers = null;
                    _serversError = null;
                    _sleep = true;
                    ThreadStart t = new ThreadStart(LoadServers);
                    Thread th = new Thread(t);
                    th.Start();
                    // Waits until _sleep clears and at least a second has passed, so the progress
                    // form stays up for a second or more. E.g. a search done at 300 ms still loops
                    // until about 1000 ms; one done at 4000 ms exits on the next poll after that.
                    while (_sleep || (!_sleep && sw.ElapsedMilliseconds < 1000))
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(250);
                    }
                    sw.Stop();
                    if (_serversError != null)
                        throw _serversError;

                    _progressForm.Close();
                    _progressForm.Dispose();
                    _progressForm = null;

                    this.SetWizardButtons(WizardButtons.Back | WizardButtons.Next | WizardButtons.Cancel);

                    this.installServerLicenseComboBox.DataSource = _servers;
                    this.installServerLicenseComboBox.SelectedIndex = 0;
                    this.installServerLicenseComboBox.DroppedDown = true;
                    this.Parent.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                this.Cursor = Cursors.Default;
                MessageBox.Show(ex.Message, Setup.Caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                this.SetWizardButtons(WizardButtons.Back | WizardButtons.Next | WizardButtons.Cancel);
                this.Parent.Enabled = true;

                if (_progressForm != null)
                {
                    try
                    {
                        _progressForm.Close();
                        _progressForm.Dispose();
                        _progressForm = null;
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Only digits and backspace get through; any other key is replaced by the null character,
        /// which the text box does not insert.
        /// </summary>
        private void installPortLicenseTextBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (Convert.ToChar(Keys.Back) != e.KeyChar && !char.IsNumber(e.KeyChar))
                e.KeyChar = (Char)0;
        }

		private void installLicenseFileImage_Click(object sender, EventArgs e)
		{
            // Does nothing once the last license-check error has been cleared.
            if (Tools.LastErrorCheckLicense == null) return;

            MessageBox.Show(Tools.LastErrorCheckLicense.Message, Setup.Caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and connects each event handler in this class to its control or
        /// wizard event.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicensePage));
            this.lblTitle = new System.Windows.Forms.Label();
            this.installLicenseFileLabel = new System.Windows.Forms.Label();
            this.installLicenseFileTextBox = new System.Windows.Forms.TextBox();
            this.installLicenseFileButton = new System.Windows.Forms.Button();
            this.installModuleLicenseTextBox = new System.Windows.Forms.TextBox();
            this.installModuleLicenseLabel = new System.Windows.Forms.Label();
            this.installPortLicenseTextBox = new System.Windows.Forms.TextBox();
            this.installPortLicenseLabel = new System.Windows.Forms.Label();
            this.getModuleButton = new System.Windows.Forms.Button();
            this.installServerLicenseLabel = new System.Windows.Forms.Label();
            this.installServerLicenseComboBox = new System.Windows.Forms.ComboBox();
            this.installLicenseFileImage = new System.Windows.Forms.PictureBox();
            this.installLicenseAdvanced = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.installLicenseFileImage)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblTitle.Font = new System.Drawing.Font("Verdana", 11F);
            this.lblTitle.Location = new System.Drawing.Point(25, 46);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(292, 18);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "¿Qué servidor y licencia desea utilizar?";
            // 
            // installLicenseFileLabel
            // 
            this.installLicenseFileLabel.AutoSize = true;
            this.installLicenseFileLabel.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installLicenseFileLabel.Location = new System.Drawing.Point(46, 279);
            this.installLicenseFileLabel.Name = "installLicenseFileLabel";
            this.installLicenseFileLabel.Size = new System.Drawing.Size(132, 16);
            this.installLicenseFileLabel.TabIndex = 8;
            this.installLicenseFileLabel.Text = "Archivo de licencia";
            // 
            // installLicenseFileTextBox
            // 
            this.installLicenseFileTextBox.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installLicenseFileTextBox.Location = new System.Drawing.Point(203, 276);
            this.installLicenseFileTextBox.Name = "installLicenseFileTextBox";
            this.installLicenseFileTextBox.Size = new System.Drawing.Size(420, 23);
            this.installLicenseFileTextBox.TabIndex = 9;
            this.installLicenseFileTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.installLicenseFileTextBox_Validating);
            // 
            // installLicenseFileButton
            // 
            this.installLicenseFileButton.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installLicenseFileButton.Location = new System.Drawing.Point(629, 276);
            this.installLicenseFileButton.Name = "installLicenseFileButton";
            this.installLicenseFileButton.Size = new System.Drawing.Size(31, 23);
            this.installLicenseFileButton.TabIndex = 10;
            this.installLicenseFileButton.Text = "...";
            this.installLicenseFileButton.UseVisualStyleBackColor = true;
            this.installLicenseFileButton.Click += new System.EventHandler(this.installLicenseFileButton_Click);
            // 
            // installModuleLicenseTextBox
            // 
            this.installModuleLicenseTextBox.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.installModuleLicenseTextBox.Enabled = false;
            this.installModuleLicenseTextBox.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installModuleLicenseTextBox.Location = new System.Drawing.Point(203, 226);
            this.installModuleLicenseTextBox.Name = "installModuleLicenseTextBox";
            this.installModuleLicenseTextBox.Size = new System.Drawing.Size(420, 23);
            this.installModuleLicenseTextBox.TabIndex = 6;
            // 
            // installModuleLicenseLabel
            // 
            this.installModuleLicenseLabel.AutoSize = true;
            this.installModuleLicenseLabel.BackColor = System.Drawing.Color.Transparent;
            this.installModuleLicenseLabel.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installModuleLicenseLabel.Location = new System.Drawing.Point(46, 229);
            this.installModuleLicenseLabel.Name = "installModuleLicenseLabel";
            this.installModuleLicenseLabel.Size = new System.Drawing.Size(54, 16);
            this.installModuleLicenseLabel.TabIndex = 5;
            this.installModuleLicenseLabel.Text = "Módulo";
            // 
            // installPortLicenseTextBox
            // 
            this.installPortLicenseTextBox.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPortLicenseTextBox.Location = new System.Drawing.Point(203, 177);
            this.installPortLicenseTextBox.Name = "installPortLicenseTextBox";
            this.installPortLicenseTextBox.Size = new System.Drawing.Size(92, 23);
            this.installPortLicenseTextBox.TabIndex = 4;
            this.installPortLicenseTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.installPortLicenseTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.installPortLicenseTextBox_KeyPress);
            // 
            // installPortLicenseLabel
            // 
            this.installPortLicenseLabel.AutoSize = true;
            this.installPortLicenseLabel.BackColor = System.Drawing.Color.Transparent;
            this.installPortLicenseLabel.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPortLicenseLabel.Location = new System.Drawing.Point(46, 180);
            this.installPortLicenseLabel.Name = "installPortLicenseLabel";
            this.installPortLicenseLabel.Size = new System.Drawing.Size(51, 16);
            this.installPortLicenseLabel.TabIndex = 3;
            this.installPortLicenseLabel.Text = "Puerto";
            // 
            // getModuleButton
            // 
            this.getModuleButton.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.getModuleButton.Location = new System.Drawing.Point(629, 226);
            this.getModuleButton.Name = "getModuleButton";
            this.getModuleButton.Size = new System.Drawing.Size(66, 23);
            this.getModuleButton.TabIndex = 7;
            this.getModuleButton.Text = "&Obtener";
            this.getModuleButton.UseVisualStyleBackColor = true;
            this.getModuleButton.Click += new System.EventHandler(this.getModuleButton_Click);
            // 
            // installServerLicenseLabel
            // 
            this.installServerLicenseLabel.AutoSize = true;
            this.installServerLicenseLabel.BackColor = System.Drawing.Color.Transparent;
            this.installServerLicenseLabel.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installServerLicenseLabel.Location = new System.Drawing.Point(46, 131);
            this.installServerLicenseLabel.Name = "installServerLicenseLabel";
            this.installServerLicenseLabel.Size = new System.Drawing.Size(138, 16);
            this.installServerLicenseLabel.TabIndex = 1;
            this.installServerLicenseLabel.Text = "Nombre del servidor";
            // 
            // installServerLicenseComboBox
            // 
            this.installServerLicenseComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.installServerLicenseComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.installServerLicenseComboBox.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installServerLicenseComboBox.Location = new System.Drawing.Point(203, 128);
            this.installServerLicenseComboBox.Name = "installServerLicenseComboBox";
            this.installServerLicenseComboBox.Size = new System.Drawing.Size(302, 24);
            this.installServerLicenseComboBox.TabIndex = 2;
            this.installServerLicenseComboBox.DropDown += new System.EventHandler(this.installServerLicenseComboBox_DropDown);
            this.installServerLicenseComboBox.SelectedValueChanged += new System.EventHandler(this.installServerLicenseComboBox_SelectedValueChanged);
            // 
            // installLicenseFileImage
            // 
            this.installLicenseFileImage.BackColor = System.Drawing.Color.Transparent;
            this.installLicenseFileImage.Cursor = System.Windows.Forms.Cursors.Hand;
            this.installLicenseFileImage.Image = ((System.Drawing.Image)(resources.GetObject("installLicenseFileImage.Image")));
            this.installLicenseFileImage.Location = new System.Drawing.Point(28, 279);
            this.installLicenseFileImage.Name = "installLicenseFileImage";
            this.installLicenseFileImage.Size = new System.Drawing.Size(16, 16);
            this.installLicenseFileImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.installLicenseFileImage.TabIndex = 45;
            this.installLicenseFileImage.TabStop = false;
            this.installLicenseFileImage.Visible = false;
            this.installLicenseFileImage.Click += new System.EventHandler(this.installLicenseFileImage_Click);
            // 
            // installLicenseAdvanced
            // 
            this.installLicenseAdvanced.AutoSize = true;
            this.installLicenseAdvanced.BackColor = System.Drawing.Color.Transparent;
            this.installLicenseAdvanced.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.installLicenseAdvanced.LinkColor = System.Drawing.SystemColors.ControlText;
            this.installLicenseAdvanced.Location = new System.Drawing.Point(526, 340);
            this.installLicenseAdvanced.Name = "installLicenseAdvanced";
            this.installLicenseAdvanced.Size = new System.Drawing.Size(138, 14);
            this.installLicenseAdvanced.TabIndex = 44;
            this.installLicenseAdvanced.TabStop = true;
            this.installLicenseAdvanced.Text = "Opciones avanzadas";
            // 
            // LicensePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.installLicenseFileImage);
            this.Controls.Add(this.installLicenseAdvanced);
            this.Controls.Add(this.installServerLicenseComboBox);
            this.Controls.Add(this.installModuleLicenseTextBox);
            this.Controls.Add(this.installModuleLicenseLabel);
            this.Controls.Add(this.installPortLicenseTextBox);
            this.Controls.Add(this.installPortLicenseLabel);
            this.Controls.Add(this.getModuleButton);
            this.Controls.Add(this.installServerLicenseLabel);
            this.Controls.Add(this.installLicenseFileTextBox);
            this.Controls.Add(this.installLicenseFileButton);
            this.Controls.Add(this.installLicenseFileLabel);
            this.Controls.Add(this.lblTitle);
            this.Name = "LicensePage";
            this.SetActive += new System.ComponentModel.CancelEventHandler(this.LicensePage_SetActive);
            this.WizardNext += new Sage.UI.WizardPageEventHandler(this.LicensePage_WizardNext);
            this.WizardBack += new Sage.UI.WizardPageEventHandler(this.LicensePage_WizardBack);
            this.WizardInstall += new Sage.UI.WizardPageEventHandler(this.LicensePage_WizardInstall);
            this.Load += new System.EventHandler(this.LicensePage_Load);
            ((System.ComponentModel.ISupportInitialize)(this.installLicenseFileImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
