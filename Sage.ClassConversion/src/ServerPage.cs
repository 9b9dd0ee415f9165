/*
 * Collects the SQL Server name, database name and administrator password for a database
 * conversion, and keeps them in data element 0 held by Setup. When the page becomes active,
 * InitializeControls copies that element into the controls. The two drop-downs fill their lists
 * only when opened, and leaving the server box looks up the stored password again. Next runs
 * RequireAttention, which writes the controls back into the element, validates the databases, the
 * connection and the server, asks for confirmation and may jump to ProgressPage. The element, the
 * server list, the search flag and error, and the last catalog server are static fields, so every
 * instance of the page shares them.
 */
namespace Sage.ClassConversion
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    using Microsoft.SqlServer.MessageBox;
    using Sage.UI;
    
    /// <summary>
    /// Error carrying a message, a dialog caption and a flag. The base Exception gets no text from
    /// the constructors, so only these fields hold it.
    /// </summary>
    internal class PathPageException : Exception
    {
        #region Miembros de Sage.ClassConversion.PathPageException

        /// <summary>
        /// Stays false unless the three-argument constructor is called with true.
        /// </summary>
        public bool Required = false;

        /// <summary>
        /// Chains to the full constructor with Required set to false.
        /// </summary>
        public PathPageException(string message, string caption)
            : this(message, caption, false)
        {
        }

        #endregion

        #region Miembros de System.Exception

        public string Message = "";
        public string Caption = "";

        /// <summary>
        /// Fills the fields only; nothing is passed to the base Exception.
        /// </summary>
        public PathPageException(string message, string caption, bool required)
        {
            Message = message;
            Caption = caption;
            Required = required;
        }

        #endregion
    }

    /// <summary>
    /// Wizard page named "ServerPage", hooked to the SetActive, WizardNext and WizardBack events of
    /// its wizard.
    /// </summary>
    public class ServerPage : WizardPage
    {
        #region Miembros de System.ComponentModel.Component

        /// <summary>
        /// Designer dispose pattern: the component container is released only on an explicit
        /// dispose, never from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label installServerLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label installBBDDLabel;
        private System.Windows.Forms.TextBox installPasswordTextBox;
        private System.Windows.Forms.Label installPasswordLabel;
        private System.Windows.Forms.LinkLabel installServerAdvanced;
        private System.Windows.Forms.CheckBox showPasswordcheckBox;
        /// <summary>
        /// Lists servers plus the "&lt;Buscar...&gt;" entry; choosing that entry starts a
        /// background search in installServerComboBox_SelectedValueChanged.
        /// </summary>
        private System.Windows.Forms.ComboBox installServerComboBox;
        /// <summary>
        /// Filled from the chosen server's catalogs the first time it is opened and again whenever
        /// the server changes.
        /// </summary>
        private System.Windows.Forms.ComboBox installBBDDComboBox;
        /// <summary>
        /// Hidden in every case, but its Checked value is still copied into Integrated by several
        /// handlers.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxSSPI;

        /// <summary>
        /// Designer layout; besides placing controls, it wires every event handler of this page.
        /// </summary>
        private void InitializeComponent()
        {
            this.installServerLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.installBBDDLabel = new System.Windows.Forms.Label();
            this.installPasswordTextBox = new System.Windows.Forms.TextBox();
            this.installPasswordLabel = new System.Windows.Forms.Label();
            this.installServerAdvanced = new System.Windows.Forms.LinkLabel();
            this.showPasswordcheckBox = new System.Windows.Forms.CheckBox();
            this.installServerComboBox = new System.Windows.Forms.ComboBox();
            this.installBBDDComboBox = new System.Windows.Forms.ComboBox();
            this.checkBoxSSPI = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // installServerLabel
            // 
            this.installServerLabel.AutoSize = true;
            this.installServerLabel.BackColor = System.Drawing.Color.Transparent;
            this.installServerLabel.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installServerLabel.Location = new System.Drawing.Point(46, 103);
            this.installServerLabel.Name = "installServerLabel";
            this.installServerLabel.Size = new System.Drawing.Size(169, 16);
            this.installServerLabel.TabIndex = 5;
            this.installServerLabel.Text = "Nombre del servidor SQL";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("Verdana", 11F);
            this.label2.Location = new System.Drawing.Point(25, 46);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(359, 18);
            this.label2.TabIndex = 6;
            this.label2.Text = "¿Qué base de datos desea convertir a Murano?";
            // 
            // installBBDDLabel
            // 
            this.installBBDDLabel.AutoSize = true;
            this.installBBDDLabel.BackColor = System.Drawing.Color.Transparent;
            this.installBBDDLabel.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installBBDDLabel.Location = new System.Drawing.Point(46, 156);
            this.installBBDDLabel.Name = "installBBDDLabel";
            this.installBBDDLabel.Size = new System.Drawing.Size(193, 16);
            this.installBBDDLabel.TabIndex = 6;
            this.installBBDDLabel.Text = "Nombre de la base de datos";
            // 
            // installPasswordTextBox
            // 
            this.installPasswordTextBox.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPasswordTextBox.Location = new System.Drawing.Point(285, 202);
            this.installPasswordTextBox.Name = "installPasswordTextBox";
            this.installPasswordTextBox.Size = new System.Drawing.Size(141, 23);
            this.installPasswordTextBox.TabIndex = 2;
            this.installPasswordTextBox.UseSystemPasswordChar = true;
            // 
            // installPasswordLabel
            // 
            this.installPasswordLabel.AutoSize = true;
            this.installPasswordLabel.BackColor = System.Drawing.Color.Transparent;
            this.installPasswordLabel.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPasswordLabel.Location = new System.Drawing.Point(46, 209);
            this.installPasswordLabel.Name = "installPasswordLabel";
            this.installPasswordLabel.Size = new System.Drawing.Size(167, 16);
            this.installPasswordLabel.TabIndex = 7;
            this.installPasswordLabel.Text = "Contraseña usuario (sa)";
            // 
            // installServerAdvanced
            // 
            this.installServerAdvanced.AutoSize = true;
            this.installServerAdvanced.BackColor = System.Drawing.Color.Transparent;
            this.installServerAdvanced.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.installServerAdvanced.LinkColor = System.Drawing.SystemColors.ControlText;
            this.installServerAdvanced.Location = new System.Drawing.Point(467, 288);
            this.installServerAdvanced.Name = "installServerAdvanced";
            this.installServerAdvanced.Size = new System.Drawing.Size(138, 14);
            this.installServerAdvanced.TabIndex = 4;
            this.installServerAdvanced.TabStop = true;
            this.installServerAdvanced.Text = "Opciones avanzadas";
            this.installServerAdvanced.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.installServerAdvanced_LinkClicked);
            // 
            // showPasswordcheckBox
            // 
            this.showPasswordcheckBox.AutoSize = true;
            this.showPasswordcheckBox.BackColor = System.Drawing.Color.Transparent;
            this.showPasswordcheckBox.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.showPasswordcheckBox.Location = new System.Drawing.Point(443, 205);
            this.showPasswordcheckBox.Name = "showPasswordcheckBox";
            this.showPasswordcheckBox.Size = new System.Drawing.Size(153, 20);
            this.showPasswordcheckBox.TabIndex = 3;
            this.showPasswordcheckBox.TabStop = false;
            this.showPasswordcheckBox.Text = "&Mostrar caracteres";
            this.showPasswordcheckBox.UseVisualStyleBackColor = false;
            this.showPasswordcheckBox.Visible = false;
            this.showPasswordcheckBox.Click += new System.EventHandler(this.showPasswordcheckBox_Click);
            // 
            // installServerComboBox
            // 
            this.installServerComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.installServerComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.installServerComboBox.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installServerComboBox.Location = new System.Drawing.Point(285, 98);
            this.installServerComboBox.Name = "installServerComboBox";
            this.installServerComboBox.Size = new System.Drawing.Size(317, 24);
            this.installServerComboBox.TabIndex = 0;
            this.installServerComboBox.SelectedValueChanged += new System.EventHandler(this.installServerComboBox_SelectedValueChanged);
            this.installServerComboBox.Validated += new System.EventHandler(this.installServerComboBox_Validated);
            this.installServerComboBox.DropDown += new System.EventHandler(this.installServerComboBox_DropDown);
            // 
            // installBBDDComboBox
            // 
            this.installBBDDComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.installBBDDComboBox.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installBBDDComboBox.FormattingEnabled = true;
            this.installBBDDComboBox.Location = new System.Drawing.Point(285, 151);
            this.installBBDDComboBox.Name = "installBBDDComboBox";
            this.installBBDDComboBox.Size = new System.Drawing.Size(317, 24);
            this.installBBDDComboBox.TabIndex = 1;
            this.installBBDDComboBox.DropDown += new System.EventHandler(this.installBBDDComboBox_DropDown);
            // 
            // checkBoxSSPI
            // 
            this.checkBoxSSPI.AutoSize = true;
            this.checkBoxSSPI.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxSSPI.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.checkBoxSSPI.Location = new System.Drawing.Point(49, 240);
            this.checkBoxSSPI.Name = "checkBoxSSPI";
            this.checkBoxSSPI.Size = new System.Drawing.Size(159, 20);
            this.checkBoxSSPI.TabIndex = 8;
            this.checkBoxSSPI.TabStop = false;
            this.checkBoxSSPI.Text = "&Seguridad integrada";
            this.checkBoxSSPI.UseVisualStyleBackColor = false;
            this.checkBoxSSPI.Visible = false;
            this.checkBoxSSPI.CheckedChanged += new System.EventHandler(this.checkBoxSSPI_CheckedChanged);
            // 
            // ServerPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.checkBoxSSPI);
            this.Controls.Add(this.installBBDDComboBox);
            this.Controls.Add(this.installServerComboBox);
            this.Controls.Add(this.showPasswordcheckBox);
            this.Controls.Add(this.installServerAdvanced);
            this.Controls.Add(this.installPasswordTextBox);
            this.Controls.Add(this.installPasswordLabel);
            this.Controls.Add(this.installBBDDLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.installServerLabel);
            this.Name = "ServerPage";
            this.WizardBack += new Sage.UI.WizardPageEventHandler(this.ServerPage_WizardBack);
            this.SetActive += new System.ComponentModel.CancelEventHandler(this.ServerPage_SetActive);
            this.WizardNext += new Sage.UI.WizardPageEventHandler(this.ServerPage_WizardNext);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Miembros de Sage.ClassConversion.ServerPage

        /// <summary>
        /// Written by the worker thread in LoadServers and read on the UI thread after _sleep turns
        /// false.
        /// </summary>
        private static List<string> _servers = null;
        /// <summary>
        /// Working element, taken from Setup.GetDataElement(0); the handlers pass their changes on
        /// to Setup with SetDataElement(0, ...).
        /// </summary>
        private static Setup.InstallData _dataList;
        /// <summary>
        /// Set to true on the first activation and never cleared. PathPage callers read it through
        /// Shown, as ServerPage_WizardBack does with PathPage.
        /// </summary>
        private bool bShow;

        #region Constructors

        public ServerPage()
        {
            InitializeComponent();

            // The shared background image is flipped for this page.
            this.BackgroundImage = Tools.SetBackgroundImage();
            this.BackgroundImage.RotateFlip(RotateFlipType.Rotate180FlipX);

            label2.Text = "¿Qué base de datos desea convertir a Murano?";
        }

        #endregion

        public bool Shown
        {
            get { return bShow; }
        }

        /// <summary>
        /// Reloads the controls from the stored element before checking, so it validates the saved
        /// values and not unsaved typing. Every failure becomes a true result.
        /// </summary>
        public bool RequireAttention()
        {
            InitializeControls();
            return RequireAttention(false);
        }

        /// <summary>
        /// Returns true when the page must keep the user here. With throwError set, failures other
        /// than a lost connection reach the caller; otherwise they also return true.
        /// </summary>
        private bool RequireAttention(bool throwError)
        {
            Setup.InstallData data;
            try
            {
                // Keeps a copy of the element as it was before this check, so a failed connection
                // can put it back.
                data = _dataList.Clone();
                // Texts are stored untrimmed, as typed.
                _dataList.DataSource = installServerComboBox.Text;
                _dataList.Catalog = installBBDDComboBox.Text;
                // Empty fields raise a plain Exception whose message ServerPage_WizardNext shows
                // to the user.
                if (string.IsNullOrEmpty(_dataList.DataSource))
                    throw new Exception("Nombre del servidor no informado.");
                if (string.IsNullOrEmpty(_dataList.Catalog))
                    throw new Exception("Nombre de la base de datos no informado.");
                _dataList.pwdapp = installPasswordTextBox.Text;
                // Looked up only when empty, so a password already fetched by InitializeControls
                // or the Validated handler is kept.
                if (string.IsNullOrEmpty(_dataList.pwdsage))
                    _dataList.pwdsage = Tools.LicGetSagePwd(_dataList.DataSource, Setup.PathShared.Path);
                _dataList.Integrated = checkBoxSSPI.Checked;
                if (string.IsNullOrEmpty(_dataList.PathData))
                    _dataList.PathData = Setup.PathDatabase.Path;
                // The Tools checks below read from Setup, so element 0 is stored before any of
                // them runs.
                Setup.SetDataElement(0, _dataList);
                Setup.SetDataElement(0, _dataList);

                // The wait cursor is reset by the finally block in ServerPage_WizardNext.
                this.Cursor = Cursors.WaitCursor;
                // Each element's NewDataBase flag is refreshed. The first one that does not exist
                // yet stops the check, because only existing databases can be converted.
                foreach (Setup.InstallData d in Setup.DataList)
                {
                    d.NewDataBase = Tools.CheckNewDataBase(d);
                    if (d.NewDataBase)
                        throw new Exception("Solamente puede convertir bases de datos existentes.");
                }

                // && binds tighter than ||. Example: Custom with Database false and Applications
                // true gives client = true; Custom with Database true gives false.
                bool client = Setup.InstallType == Setup.InstallTypeEnum.Client || Setup.InstallType == Setup.InstallTypeEnum.Custom && !Setup.DataCustom.Database && Setup.DataCustom.Applications;
                // On a failed connection the snapshot goes back into Setup and this page re-reads
                // it. No exception is raised, so ServerPage_WizardNext cancels without its own
                // message.
                if (!Tools.ValidateServers(client, false))	// No connection
                {
                    Setup.SetDataElement(0, data);
                    _dataList = Setup.GetDataElement(0);
                    return true;
                }

                // Server-side checks run only for Server installs, or Custom installs that include
                // the database. Each failure throws RequireAttentionException, which
                // ServerPage_WizardNext swallows.
                if (Setup.InstallType == Setup.InstallTypeEnum.Server || Setup.InstallType == Setup.InstallTypeEnum.Custom && Setup.DataCustom.Database)
                {
                    if (!Tools.ValidateUserAdmin())
                        throw new RequireAttentionException();
                    if (!Tools.ValidateVersionInstalled())
                        throw new RequireAttentionException();
                    if (!Tools.ValidateIsMurano())
                        throw new RequireAttentionException();
                }

                return false;
            }
            catch
            {
                // A bare throw keeps the original exception type, so RequireAttentionException can
                // still be told apart.
                if (throwError)
                    throw;

                return true;
            }
        }

		/// <summary>
		/// Runs on every activation and by the public RequireAttention, and rebuilds the controls
		/// from element 0. For client-type installs the advanced link and the password row are
		/// hidden and disabled.
		/// </summary>
		private void InitializeControls()
		{
            bool enabled = Setup.InstallType == Setup.InstallTypeEnum.Client ||
                Setup.InstallType == Setup.InstallTypeEnum.Custom && !Setup.DataCustom.Database && Setup.DataCustom.Applications;

            _dataList = Setup.GetDataElement(0);

            installServerComboBox.Text = _dataList.DataSource;
            installBBDDComboBox.Text = _dataList.Catalog;

			installServerAdvanced.Enabled = !enabled;
            installServerAdvanced.Visible = installServerAdvanced.Enabled;

			installPasswordTextBox.Enabled = !enabled;
            installPasswordTextBox.Visible = installPasswordTextBox.Enabled;
            installPasswordLabel.Enabled = installPasswordTextBox.Enabled;
            installPasswordLabel.Visible = installPasswordTextBox.Enabled;
            // Overrides the designer's "(sa)" label text.
            installPasswordLabel.Text = "Contraseña usuario (administrador)";
            installPasswordTextBox.Text = _dataList.pwdapp;

            checkBoxSSPI.Visible = false;

            // Fetched again on every call, so a password tied to an earlier server is replaced by
            // the one for the stored server.
            _dataList.pwdsage = Tools.LicGetSagePwd(_dataList.DataSource, Setup.PathShared.Path);
		}

		/// <summary>
		/// Runs on a worker thread started from the selection handler; it must clear _sleep as its
		/// last step, because that flag is the only signal the waiting loop reads. A failure is
		/// kept in _serversError for the handler to show.
		/// </summary>
		private void LoadServers()
		{
            // Tools.GetServers is called with true here, while the first drop-down of the server
            // box calls it with false.
            try
            {
                _servers = Tools.GetServers(true);
                // Appending the sentinel again lets the user run another search from the new list.
                _servers.Add("<Buscar...>");
            }
            catch (Exception error)
            {
                // _servers stays null on failure, so the handler binds an empty source before
                // showing this error.
                _serversError = error;
            }

            _sleep = false;
		}

        #region Miembros de ProgressForm

        /// <summary>
        /// Exists only while a server search is running; both the normal path and the finally block
        /// close it and set it back to null.
        /// </summary>
        private ProgressForm _progressForm;
        private static bool _sleep = false;
        private static Exception _serversError = null;

        #endregion

        #endregion

        #region Miembros de Sage.UI.WizardPage

        /// <summary>
        /// Enables Back and Next and reloads the controls, so text typed but never saved is
        /// replaced by element 0 each time the page is shown.
        /// </summary>
        private void ServerPage_SetActive(object sender, CancelEventArgs e)
		{
			SetWizardButtons(WizardButtons.Back | WizardButtons.Next);

            InitializeControls();

			bShow = true;
		}

		/// <summary>
		/// Validates the data, then, in convert-only mode, confirms and routes to ProgressPage. In
		/// other modes, passing the checks leaves NewPage unset, so the wizard's default next page
		/// follows.
		/// </summary>
		private void ServerPage_WizardNext(object sender, WizardPageEventArgs e)
		{
			try
			{
				// A true result keeps the wizard on this page, with no confirmation.
				e.Cancel = RequireAttention(true);	
				if (e.Cancel)
					return;
				
				// Example: InstallType Server gives the question "¿Desea iniciar la instalación de
				// servidor?"; any type other than Client or Server reads "personalizada".
				if (Setup.OnlyConvertDatabases)
				{
					string type = Setup.InstallType == Setup.InstallTypeEnum.Client ? "de cliente" : Setup.InstallType == Setup.InstallTypeEnum.Server ? "de servidor" : "personalizada";
					string message = "¿Desea iniciar la instalación " + type + "?";

					if (Setup.InstallType == Setup.InstallTypeEnum.Server ||
						Setup.InstallType == Setup.InstallTypeEnum.Custom && Setup.DataCustom.Database)
					{
						// When Tools.CheckActiveUsers returns true, the page stays put and this
						// method shows no message.
						if (Tools.CheckActiveUsers(this))
						{
							e.Cancel = true;
							return;
						}
					}

					// Yes moves to ProgressPage; No keeps the wizard on this page.
					DialogResult result = MessageBox.Show(message, Setup.Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if (result == DialogResult.Yes) 
						e.NewPage = "ProgressPage";
					else
						e.Cancel = true;
				}
			}
			catch (RequireAttentionException) 
			{
				// Validation failures flagged this way cancel without a message from this handler.
				e.Cancel = true;
			}
			catch (Exception error) 
			{
				// Any other failure is logged as a Verificate warning and shown before cancelling.
				StackErrorCollection.AddWarning(Setup.InstallProcessEnum.Verificate, 0, error.Message, false);
				MessageBox.Show(error.Message, Setup.Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
				e.Cancel = true;
			}
			finally
			{
				// Resets the wait cursor that RequireAttention set, whatever the outcome.
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Saves the typed values into element 0 without validating them, so SetActive restores
		/// them on return. If PathPage was never shown, it is skipped and the wizard goes to
		/// CustomPage or InstallTypePage.
		/// </summary>
		private void ServerPage_WizardBack(object sender, WizardPageEventArgs e)
		{
            _dataList.DataSource = installServerComboBox.Text;
            _dataList.Catalog = installBBDDComboBox.Text;
            _dataList.pwdapp = installPasswordTextBox.Text;
            Setup.SetDataElement(0, _dataList);

            SetupWizard wizard = (SetupWizard)ParentForm;
            PathPage pathPage = (PathPage)wizard.Page("PathPage");
			if (pathPage.Shown == false)
			{
				if (Setup.InstallType == Setup.InstallTypeEnum.Custom)
					e.NewPage = "CustomPage";
				else
					e.NewPage = "InstallTypePage";
			}
		}

        #endregion

        #region Miembros de System.Windows.Forms.Control

        /// <summary>
        /// Nothing happens while Setup.ActiveForm("AdvancedServer") returns true. Otherwise the
        /// typed values are stored, the connection is checked, and the AdvancedServer dialog is
        /// opened.
        /// </summary>
        private void installServerAdvanced_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
			try
			{
                if (!Setup.ActiveForm("AdvancedServer"))
                {
                    _dataList.DataSource = installServerComboBox.Text;
                    _dataList.Catalog = installBBDDComboBox.Text;
                    _dataList.pwdapp = installPasswordTextBox.Text;
                    _dataList.Integrated = checkBoxSSPI.Checked;
                    if (string.IsNullOrEmpty(_dataList.PathData))
                        _dataList.PathData = Setup.PathDatabase.Path;

                    DataSet dataSet = null;
                    bool canExecuteCommands = false;
                    // For an existing database, the directory of the first row's "filename" value
                    // becomes PathData. Example: "D:\Data\Db.mdf" gives "D:\Data". A value that
                    // cannot be parsed leaves it empty.
                    _dataList.NewDataBase = Tools.CheckNewDataBase(_dataList, ref canExecuteCommands, true, ref dataSet);
                    if (!_dataList.NewDataBase)
                    {
                        if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                        {
                            try
                            {
                                _dataList.PathData = System.IO.Path.GetDirectoryName(dataSet.Tables[0].Rows[0]["filename"].ToString());
                            }
                            catch
                            {
                                _dataList.PathData = "";
                            }
                        }
                    }
                    Setup.SetDataElement(0, _dataList);

                    // A failed connection returns without opening the dialog, but element 0
                    // already holds the values stored above.
                    bool connected = Tools.ValidateServers(true, false);
                    if (!connected)
                        return;

                    AdvancedServer advanced = new AdvancedServer();
                    // Only OK reloads element 0 into the controls; other results leave the boxes
                    // as typed.
                    if (advanced.ShowDialog(this) == DialogResult.OK)
                    {
                        _dataList = Setup.GetDataElement(0);

                        installServerComboBox.Text = _dataList.DataSource;
                        installBBDDComboBox.Text = _dataList.Catalog;
                        installPasswordTextBox.Text = _dataList.pwdapp;
                    }
                }
			}
			catch (Exception error)
			{
				MessageBox.Show(error.Message, Setup.Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
        }

        private void showPasswordcheckBox_Click(object sender, EventArgs e)
        {
            // (char)0 shows the characters; '*' masks them.
            installPasswordTextBox.PasswordChar = showPasswordcheckBox.Checked ? (char)0 : '*';
        }

        /// <summary>
        /// Loads the server list only the first time, when the box has no items. The current text
        /// is saved and restored because binding a list replaces it.
        /// </summary>
        private void installServerComboBox_DropDown(object sender, EventArgs e)
        {
            try
            {
                string currentServer = installServerComboBox.Text.Trim();
                if (installServerComboBox.Items.Count == 0)
                {
                    this.Cursor = Cursors.WaitCursor;

                    List<String> servers = null;
                    servers = Tools.GetServers(false);
                    servers.Add("<Buscar...>");

                    installServerComboBox.DataSource = servers;
                    installServerComboBox.Text = currentServer;

                    this.Cursor = Cursors.Default;
                }
            }
            catch (Exception error)
            {
                this.Cursor = Cursors.Default;
                MessageBox.Show(error.Message, Setup.Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Server whose catalogs were last loaded, shared by every instance because it is static.
        /// </summary>
        static private string _currentServer;

        /// <summary>
        /// Reloads the catalogs when the server differs, ignoring case, from the one last loaded,
        /// or when the list is empty. Example: "SRV1" then "srv1" does not reload. An empty server
        /// name returns at once.
        /// </summary>
        private void installBBDDComboBox_DropDown(object sender, EventArgs e)
        {
            string dataSource = "";
            try
            {
                dataSource = installServerComboBox.Text.Trim();
                string currentCatalog = installBBDDComboBox.Text.Trim();
                bool useSa = false;
                // useSa is always false, so the logic login and pwdsage are used, and the typed
                // password is used only when pwdsage is empty.
                string userId = useSa ? Consts.SQLLogins.sa : Consts.SQLLogins.logic;
                string password = useSa ? _dataList.pwdsa : _dataList.pwdsage;
                if (string.IsNullOrEmpty(password))
                    password = installPasswordTextBox.Text;

                if (string.IsNullOrEmpty(dataSource))
                    return;

                if (string.Compare(dataSource, _currentServer, true) != 0 || installBBDDComboBox.Items.Count == 0)
                {
                    this.Cursor = Cursors.WaitCursor;
                    // Clearing the binding first drops the previous server's catalogs before the
                    // new query runs.
                    installBBDDComboBox.DataSource = null;
                    List<string> catalogs = Tools.GetCatalogs(dataSource, userId, password, _dataList.Integrated);
                    installBBDDComboBox.DataSource = catalogs;
                    installBBDDComboBox.Text = currentCatalog;
                    _currentServer = dataSource;

                    this.Cursor = Cursors.Default;
                }
            }
            catch (Exception error)
            {
                // On failure the list is emptied, and the user is told to type the name. The
                // original message is shown as the inner exception.
                string message = string.Format("No se han podido obtener las bases de datos del servidor [{0}].", dataSource);
                message += " Especifique el nombre de la base de datos a utilizar.";

                installBBDDComboBox.DataSource = null;
                this.Cursor = Cursors.Default;
                ExceptionMessageBox eb = new ExceptionMessageBox();
                eb.Caption = Setup.Caption;
                eb.Buttons = ExceptionMessageBoxButtons.OK;
                eb.Symbol = ExceptionMessageBoxSymbol.Question;
                eb.Message = new Exception(message, new Exception(error.Message));
                eb.Show(null);
            }
        }

        private void checkBoxSSPI_CheckedChanged(object sender, EventArgs e)
        {
            // Integrated security needs no password, so the box is disabled while the box is
            // checked.
            installPasswordTextBox.Enabled = !checkBoxSSPI.Checked;
            _dataList.Integrated = checkBoxSSPI.Checked;
        }

        /// <summary>
        /// Runs on every selection change, including the change caused by binding a new list.
        /// </summary>
        private void installServerComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    // Only the "<Buscar...>" sentinel starts a search; the cast yields null for no
                    // selection, and the case-insensitive compare then simply fails. While the
                    // parent is disabled the search is running, and binding its list must not
                    // start another one.
                    if (base.Parent.Enabled && string.Compare((string)installServerComboBox.SelectedItem, "<Buscar...>", true) == 0)
                    {
                        _progressForm = new ProgressForm(base.FindForm());
                        _progressForm.Message = "Buscando servidores SQL";
                        _progressForm.Show();
                        // Buttons and the parent are disabled so nothing else can act while the
                        // search runs.
                        SetWizardButtons(WizardButtons.None);
                        base.Parent.Enabled = false;

                        // Shared results are cleared before the thread starts, so stale data from
                        // an earlier search cannot be read.
                        _servers = null;
                        _serversError = null;
                        _sleep = true;

                        ThreadStart loadServers = new ThreadStart(LoadServers);
                        Thread loadThread = new Thread(loadServers);
                        loadThread.Start();
                        // The selection handler blocks here, pumping messages every 250 ms until
                        // LoadServers clears _sleep; the progress form stays responsive only
                        // because of Application.DoEvents.
                        while (_sleep)
                        {
                            Application.DoEvents();
                            Thread.Sleep(250);
                        }

                        _progressForm.Close();
                        _progressForm.Dispose();
                        _progressForm = null;

                        SetWizardButtons(WizardButtons.Back | WizardButtons.Next);
                        // Binding the new list resets the text, so the saved data source is
                        // written back before the list is dropped open. A failed search leaves no
                        // list, and the catch below shows its error.
                        installServerComboBox.DataSource = _servers;
                        installServerComboBox.Text = _dataList.DataSource;
                        if (_serversError != null)
                            throw _serversError;
                        // Opens the list so the user can pick from the search results straight
                        // away.
                        installServerComboBox.DroppedDown = true;
                        base.Parent.Enabled = true;
                    }
                }
                catch (Exception error)
                {
                    this.Cursor = Cursors.Default;
                    MessageBox.Show(error.Message, Setup.Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            finally
            {
                // Runs after every selection change, searched or not, so the buttons and the
                // parent are always re-enabled and any progress form is closed.
                SetWizardButtons(WizardButtons.Back | WizardButtons.Next);
                base.Parent.Enabled = true;
                if (_progressForm != null)
                    try
                    {
                        _progressForm.Close();
                        _progressForm.Dispose();
                        _progressForm = null;
                    }
                    catch { }
            }
        }

        /// <summary>
        /// Fires when the server box loses focus after validation. An empty or unchanged name
        /// (ignoring case) leaves the password alone.
        /// </summary>
        private void installServerComboBox_Validated(object sender, EventArgs e)
        {
            string dataSource = installServerComboBox.Text.Trim();
            // Only a real change of server, ignoring case, triggers another password lookup. The
            // server is kept with its password, so going back to the previous one is a change too.
            if (string.Compare(dataSource, _dataList.DataSource, true) != 0)
            {
                _dataList.pwdsage = Tools.LicGetSagePwd(dataSource, Setup.PathShared.Path);
                _dataList.DataSource = dataSource;
            }
        }

        #endregion
    }
}
