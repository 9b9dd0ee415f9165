/*
 * Runs the first page of a wizard that converts an existing Class installation to Murano by
 * checking the machine's prerequisites before the wizard can advance. Each time the page is
 * activated, PrevPage_SetActive runs a chain of checks in a fixed order: terminal server install
 * mode, the Sage registry key, the product name, update mode, the program file, the installed
 * version, then the master and update copies and the license, Search and subscription packages in
 * the shared directory. The first check that fails shows an icon and message, logs an error to
 * StackErrorCollection and returns, sometimes offering a link whose Tag picks an alternate route
 * in linkLabel1_LinkClicked. When every check passes, LoadData fills Setup.DataList with a single
 * connection entry and LoadProcesses decides whether Next is enabled. The field _cancelButton
 * carries the pass or fail result from SetActive to form_Activated, which repeats the
 * running-process check each time the wizard window regains focus.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Sage.Registry;
using Sage.UI;
using System.Drawing;
using Sage.Zip;

namespace Sage.ClassConversion
{
	/// <summary>
	/// The page's state is spread across three shared fields (_processes, _formActivated and
	/// _cancelButton) and the global Setup object, which these handlers read and fill in for later
	/// wizard pages.
	/// </summary>
	public class PrevPage : Sage.UI.WizardPage
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label label0;
		private System.Windows.Forms.PictureBox pictureBox0;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.LinkLabel linkLabel1;
		/// <summary>
		/// These three bitmaps stay null if the resource assembly or one of its images fails to
		/// load in the constructor, and the status icons are then shown blank.
		/// </summary>
		private Bitmap B_ERROR;
		private Bitmap B_OK;
		private Bitmap B_INFO;
		/// <summary>
		/// Holds the last result of Tools.GetProcesses, kept so the link with Tag "3" can pass the
		/// same list to Tools.ShowActiveProcesses.
		/// </summary>
		private IProcessInfo[] _processes;
		/// <summary>
		/// Ensures the handler on the parent form's Activated event is attached just once, even
		/// though SetActive fires on every visit to the page.
		/// </summary>
		private bool _formActivated;
		/// <summary>
		/// Set to true while the prerequisite checks run and cleared only after all of them pass,
		/// so form_Activated leaves the buttons alone when the page stopped at an error.
		/// </summary>
		private bool _cancelButton;

		/// <summary>
		/// Disposes the designer container, then lets the base wizard page release its own
		/// resources.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the designer layout and wires LinkClicked, WizardCancel and SetActive; the second
		/// icon, its label and the link start hidden and are shown only by the checks.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.label0 = new System.Windows.Forms.Label();
			this.pictureBox0 = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox0)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.AutoSize = true;
			this.lblTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblTitle.Font = new System.Drawing.Font("Verdana", 11F);
			this.lblTitle.Location = new System.Drawing.Point(29, 46);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(421, 18);
			this.lblTitle.TabIndex = 2;
			this.lblTitle.Text = "Bienvenido al proceso de conversión de Class a Murano";
			// 
			// label0
			// 
			this.label0.BackColor = System.Drawing.Color.Transparent;
			this.label0.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label0.Location = new System.Drawing.Point(79, 105);
			this.label0.Name = "label0";
			this.label0.Size = new System.Drawing.Size(588, 62);
			this.label0.TabIndex = 3;
			this.label0.Text = "Resultado de la instalación";
			// 
			// pictureBox0
			// 
			this.pictureBox0.Location = new System.Drawing.Point(57, 105);
			this.pictureBox0.Name = "pictureBox0";
			this.pictureBox0.Size = new System.Drawing.Size(16, 16);
			this.pictureBox0.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox0.TabIndex = 4;
			this.pictureBox0.TabStop = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(57, 182);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(16, 16);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 6;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Visible = false;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(79, 182);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(588, 79);
			this.label1.TabIndex = 5;
			this.label1.Text = "Resultado de la instalación";
			this.label1.Visible = false;
			// 
			// linkLabel1
			// 
			this.linkLabel1.AutoSize = true;
			this.linkLabel1.Font = new System.Drawing.Font("Verdana", 9F);
			this.linkLabel1.LinkColor = System.Drawing.SystemColors.ControlText;
			this.linkLabel1.Location = new System.Drawing.Point(79, 272);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(70, 14);
			this.linkLabel1.TabIndex = 7;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "linkLabel1";
			this.linkLabel1.Visible = false;
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// PrevPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox0);
			this.Controls.Add(this.label0);
			this.Controls.Add(this.lblTitle);
			this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "PrevPage";
			this.WizardCancel += new System.ComponentModel.CancelEventHandler(this.PrevPage_WizardCancel);
			this.SetActive += new System.ComponentModel.CancelEventHandler(this.PrevPage_SetActive);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox0)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// InitializeComponent must run first because the lines below touch BackgroundImage and
		/// lblTitle, which it sets up.
		/// </summary>
		public PrevPage()
		{
			this.InitializeComponent();

			this.BackgroundImage = Tools.SetBackgroundImage();
			// Flips the shared background image so this page doesn't use the same orientation as
			// the image Tools.SetBackgroundImage returns.
			this.BackgroundImage.RotateFlip( RotateFlipType.Rotate180FlipX );

			Assembly asm = null;
			Stream stm = null;

			// Any failure while loading the icons is swallowed, so a missing resource assembly
			// does not stop the page from opening; the page only loses its icons.
			try
			{
				// The resource assembly is loaded from a relative file name, and the three PNG
				// streams below are read from its manifest by their full resource names.
				asm = Assembly.LoadFrom( "Sage.Resource.dll" );

				stm = asm.GetManifestResourceStream( "Sage.Resource.Resources.Cross.png" );
				this.B_ERROR = new Bitmap( stm );

				stm = asm.GetManifestResourceStream( "Sage.Resource.Resources.Accept.png" );
				this.B_OK = new Bitmap( stm );

				stm = asm.GetManifestResourceStream( "Sage.Resource.Resources.Exclamation.png" );
				this.B_INFO = new Bitmap( stm );
			}
			catch { }

			// Cambiar título 
			this.lblTitle.Text = "Bienvenido al proceso de conversión de Class a Murano";
		}

		// Se ejecuta cuando se activa el formulario del asistente
		private void form_Activated( object sender, EventArgs e )
		{
			// Runs only while this page is the visible one, because the handler stays attached to
			// the wizard form for the form's whole lifetime.
			if( this.Visible )
			{
				// A page that stopped at a failed prerequisite keeps its Cancel-only buttons;
				// rechecking processes then could enable Next by mistake.
				if( _cancelButton )
				{
					return;
				}

				// Carga procesos
				if( this.LoadProcesses() )
					// En ejecución
					this.SetWizardButtons( WizardButtons.None );
				else
					// Instalando o Error
					this.SetWizardButtons( WizardButtons.Next );
			}
		}

		// Se ejecuta cuando este WizardPage se activa
		private void PrevPage_SetActive( object sender, System.ComponentModel.CancelEventArgs e )
		{
			// Añade el evento Activated de barra de título una sola vez
			if( !_formActivated )
			{
				// Throws InvalidCastException if the page is hosted by a form other than
				// SetupWizard.
				SetupWizard form = (SetupWizard)this.ParentForm;
				form.Activated += new EventHandler( this.form_Activated );
				// Marked after subscribing, so a second visit to the page does not add a duplicate
				// Activated handler.
				_formActivated = true;
			}

			// Assumes failure until the last check passes at the end of this method.
			_cancelButton = true;

			// Only Cancel is offered while the checks run and after any of them fails, so the user
			// can't move on past an unmet prerequisite.
			this.SetWizardButtons( WizardButtons.Cancel );

			// Logging is turned on before the first StackErrorCollection entry is written.
			Setup.AddLogInformation( true );

			StackErrorCollection.AddInformation( Setup.InstallProcessEnum.Verificate, "Detectando prerrequisitos." );

			// The page can be entered more than once, so the secondary result line and the link
			// are hidden again before the checks redraw them.
			this.pictureBox1.Visible = false;
			this.label1.Visible = false;
			this.linkLabel1.Visible = false;

			// Dentro de terminal server
			if( SystemInformation.TerminalServerSession && Tools.IsTerminalServerInstalled() && !Tools.TerminalServerAppInstallMode() )
			{
				// Error if install mode is false
				this.pictureBox0.Image = this.B_ERROR;
				// Reached only when the session is a terminal server session, terminal services
				// are installed and the session is not in install mode; all three must hold.
				this.label0.Text = "Para ejecutar esta instalación bajo entorno Terminal server utilice la utilidad Agregar o quitar programas del panel de control, o escriba 'change user /install' en el símbolo del sistema para colocar la sesión en modo de instalación.";
				StackErrorCollection.AddError( Setup.InstallProcessEnum.Verificate, 0, this.label0.Text, false );
				return;
			}

			// Cargar clave Sage
			try
			{
				// A throw here means no Sage registry key could be read, which the catch reports
				// as missing Logic Class.
				Tools.LoadRegistry( true );
			}
			catch( Exception ex )
			{
				// Falta producto
				this.pictureBox0.Image = this.B_ERROR;
				this.label0.Text = "No se ha detectado una instalación de Logic Class en este equipo." + Environment.NewLine +
					Environment.NewLine + ex.Message;
				StackErrorCollection.AddError( Setup.InstallProcessEnum.Verificate, 0, this.label0.Text, false );

				this.linkLabel1.Visible = true;
				this.linkLabel1.Text = "Preparar equipo como servidor de servicios";
				// Tag "2" sends a click to the license-server-only route in
				// linkLabel1_LinkClicked.
				this.linkLabel1.Tag = "2";

				return;
			}

			// Check product
			string productName = this.GetProductName();
			// Names are compared case-insensitively; GetProductName returns an empty string, never
			// null, so the Trim call further down is safe on a missing name.
			if( string.Compare( productName, Consts.ProductName.LogicClass, true ) != 0 &&
				string.Compare( productName, Consts.ProductName.ClassExpress, true ) != 0 )
			{
				// Caso en el que sólo se quiera convertir bases de datos
				if( string.Compare( productName, Consts.ProductName.Current, true ) == 0 )
				{
					// Tiene el producto actual y sólo quiere convertir bases de datos

					this.pictureBox0.Image = this.B_OK;
					// Having the target product already installed is logged as a warning, not an
					// error, and the link (Tag "1") offers converting databases without
					// reinstalling.
					this.label0.Text = string.Format( "Ya tiene instalado {0} en este equipo.", Consts.ProductName.Current );
					StackErrorCollection.AddWarning( Setup.InstallProcessEnum.Verificate, 0, this.label0.Text, false );

					this.linkLabel1.Visible = true;
					this.linkLabel1.Text = "Convertir otras bases de datos";
					this.linkLabel1.Tag = "1";

					return;
				}

				// Falta producto
				this.pictureBox0.Image = this.B_ERROR;
				this.label0.Text = string.Format( "No se ha detectado una instalación de {0} en este equipo.", Consts.ProductName.LogicClass );
				// The installed product's name is appended only when the registry returned one
				// that is not blank.
				if( !string.IsNullOrEmpty( productName.Trim() ) ) this.label0.Text += Environment.NewLine + Environment.NewLine + string.Format( "Tiene instalado {0}.", productName );
				StackErrorCollection.AddError( Setup.InstallProcessEnum.Verificate, 0, this.label0.Text, false );

				this.linkLabel1.Visible = true;
				this.linkLabel1.Text = "Preparar equipo como servidor de servicios";
				this.linkLabel1.Tag = "2";

				return;
			}

			// Sólo se admite la actualización
			if( Setup.InstallMode != Setup.InstallModeEnum.Update )
			{
				// Any InstallMode other than Update is treated as a broken Class installation.
				this.pictureBox0.Image = this.B_ERROR;
				this.label0.Text = string.Format( "No se ha detectado una instalación de {0} en este equipo.", Consts.ProductName.LogicClass ) +
					Environment.NewLine + Environment.NewLine + "No parece estar instalada correctamente.";
				StackErrorCollection.AddError( Setup.InstallProcessEnum.Verificate, 0, this.label0.Text, false );

				this.linkLabel1.Visible = true;
				this.linkLabel1.Text = "Preparar equipo como servidor de servicios";
				this.linkLabel1.Tag = "2";

				return;
			}

			// Actualización, comprobar si la app ya está instalada
			string fileName = Path.Combine( Setup.SageRegistry.Global.Paths.PathPrograms, Consts.Files.LogicClass );
			// The Logic Class program file must exist under PathPrograms; for example, a registry
			// that names a program folder the user deleted ends here.
			if( !File.Exists( fileName ) )
			{
				this.pictureBox0.Image = this.B_ERROR;
				this.label0.Text = string.Format( "No se ha detectado una instalación de {0} en este equipo.", Consts.ProductName.LogicClass ) +
					Environment.NewLine + Environment.NewLine +
					string.Format( "No existe '{0}' en '{1}'.", Path.GetFileName( fileName ), Path.GetDirectoryName( fileName ) );
				StackErrorCollection.AddError( Setup.InstallProcessEnum.Verificate, 0, this.label0.Text, false );

				this.linkLabel1.Visible = true;
				this.linkLabel1.Text = "Preparar equipo como servidor de servicios";
				this.linkLabel1.Tag = "2";

				return;
			}

			// From this point on, failures are shown in the second icon and label pair, leaving
			// this success line visible above them.
			this.pictureBox0.Image = this.B_OK;
			this.label0.Text = string.Format( "Se ha detectado una instalación de {0} en este equipo.", Consts.ProductName.LogicClass );
			StackErrorCollection.AddInformation( Setup.InstallProcessEnum.Verificate, this.label0.Text );

			// Controlar si está instalada la app y la versión es correcta
			try
			{
				// DetectMaxApplication throws when it can't parse a version; its message and the
				// too-old message below both end up in label1 through the same catch.
				Version version = this.DetectMaxApplication();
				if( version.CompareTo( new Version( Consts.Requires.Version ) ) < 0 )
					throw new Exception( string.Format( "Se requiere tener instalada la versión {0}", Consts.Requires.Version ) );
			}
			catch( Exception ex )
			{
				// Reveals the second result line, which SetActive hid at its start.
				this.pictureBox1.Visible = true;
				this.label1.Visible = true;

				this.pictureBox1.Image = this.B_ERROR;
				this.label1.Text = ex.Message;
				StackErrorCollection.AddError( Setup.InstallProcessEnum.Verificate, 0, this.label1.Text, false );

				// Falta algún prerrequisito
				return;
			}

			// Configuración
			ConfigurationCfg dataCfg = Setup.DataCfg;
			// Filled in by each Detect method with the text to show when that method returns
			// false.
			string message = "";

			// Detectar versión master
			if( !this.DetectMaster( dataCfg, out message ) )
			{
				this.pictureBox1.Visible = true;
				this.label1.Visible = true;

				this.pictureBox1.Image = this.B_ERROR;
				this.label1.Text = "Faltan prerrequisitos." + Environment.NewLine + Environment.NewLine + message;
				StackErrorCollection.AddError( Setup.InstallProcessEnum.Verificate, 0, this.label1.Text, false );

				// Falta algún prerrequisito
				return;
			}

			// Detectar versión update si la versión es > versión minimum
			if( !this.DetectUpdate( dataCfg, out message ) )
			{
				// Same display as the master failure, but with the message from DetectUpdate.
				this.pictureBox1.Visible = true;
				this.label1.Visible = true;

				this.pictureBox1.Image = this.B_ERROR;
				this.label1.Text = "Faltan prerrequisitos." + Environment.NewLine + Environment.NewLine + message;
				StackErrorCollection.AddError( Setup.InstallProcessEnum.Verificate, 0, this.label1.Text, false );

				// Falta algún prerrequisito
				return;
			}

			// Detectar Licencias
			fileName = "";
			// The license, Search and subscription checks reuse fileName as an out value so the
			// message can name the expected folder.
			if( !this.DetectLicenseService( out fileName ) )
			{
				this.pictureBox1.Visible = true;
				this.label1.Visible = true;

				this.pictureBox1.Image = this.B_ERROR;
				this.label1.Text = "Faltan prerrequisitos." + Environment.NewLine + Environment.NewLine +
					string.Format( "No existe la instalación del servidor de licencias en '{0}'.", Path.GetDirectoryName( fileName ) );
				StackErrorCollection.AddError( Setup.InstallProcessEnum.Verificate, 0, this.label1.Text, false );

				// Falta algún prerrequisito
				return;
			}

			// Detectar Sage Search
			if( !this.DetectSageSearchService( out fileName ) )
			{
				this.pictureBox1.Visible = true;
				this.label1.Visible = true;

				this.pictureBox1.Image = this.B_ERROR;
				this.label1.Text = "Faltan prerrequisitos." + Environment.NewLine + Environment.NewLine +
					string.Format( "No existe la instalación del servidor de Sage Search en '{0}'.", Path.GetDirectoryName( fileName ) );
				StackErrorCollection.AddError( Setup.InstallProcessEnum.Verificate, 0, this.label1.Text, false );

				// Falta algún prerrequisito
				return;
			}

			// Detectar Subscriptions
			if( !this.DetectSageSubscriptions( out fileName ) )
			{
				this.pictureBox1.Visible = true;
				this.label1.Visible = true;

				this.pictureBox1.Image = this.B_ERROR;
				this.label1.Text = "Faltan prerrequisitos." + Environment.NewLine + Environment.NewLine +
					string.Format( "No existe la instalación del sistema de suscripciones en '{0}'.", Path.GetDirectoryName( fileName ) );
				StackErrorCollection.AddError( Setup.InstallProcessEnum.Verificate, 0, this.label1.Text, false );

				// Falta algún prerrequisito
				return;
			}

			// Todo correcto
			this.pictureBox1.Visible = true;
			// Reached only after every check above returned without failing.
			this.label1.Visible = true;

			this.pictureBox1.Image = this.B_OK;
			this.label1.Text = "Se han cumplido todos los prerrequisitos.";
			StackErrorCollection.AddInformation( Setup.InstallProcessEnum.Verificate, this.label1.Text );

			// Crear Setup.DataList (no en directorio master) para conversion
			this.LoadData();

			// Cleared before LoadProcesses so later Activated events may re-enable Next once the
			// running applications are closed.
			_cancelButton = false;

			// Carga procesos
			if( this.LoadProcesses() )
				// En ejecución
				this.SetWizardButtons( WizardButtons.None );
			else
				// Instalando o Error
				this.SetWizardButtons( WizardButtons.Next );
		}

		/// <summary>
		/// Cancelling the setter closes the whole wizard form directly instead of letting the
		/// wizard handle the cancel itself.
		/// </summary>
		private void PrevPage_WizardCancel( object sender, System.ComponentModel.CancelEventArgs e )
		{
			e.Cancel = true;
			this.ParentForm.Close();
		}

		private void linkLabel1_LinkClicked( object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e )
		{
			// The Tag set by the checks selects the action: "0" does nothing, "1" converts more
			// databases, "2" installs only the license server, and "3" lists running processes.
			string value = ( string )this.linkLabel1.Tag;
			if( string.Compare( value, "0", true ) == 0 )
			{
				// Descargar master
				return;
			}
			else if( string.Compare( value, "1", true ) == 0 )
			{
				// Convertir otras bases de datos
				this.LoadData();

				// These Setup flags tell later pages that this is a database-only conversion.
				Setup.Converted = true;
				Setup.OnlyConvertDatabases = true;

				// Activar luego siguiente página
				SetupWizard wizard = ( SetupWizard )this.ParentForm;
				// The page is looked up by name; a missing page or one of another type makes the
				// cast or the member access below throw.
				PathPage page = ( PathPage )wizard.Page( "PathPage" );

				// Goes to PathPage when it was already shown or needs attention; only when it was
				// never shown and needs nothing does it skip straight to ServerPage.
				if( !( !page.Shown && !page.RequireAttention() ) )
				{
					this.SetActivePage( "PathPage" );
					return;
				}

				// Instalar bases de datos
				this.SetActivePage( "ServerPage" );
			}
			else if( string.Compare( value, "2", true ) == 0 )
			{
				// LoadRegistry or LoadData may throw, for instance when the Sage key could not be
				// read earlier, and the error is shown in a message box instead of ending the
				// wizard.
				try
				{
					// Leer el registro la primera vez
					if( Setup.SageRegistry == null ) Tools.LoadRegistry( false );

					// LoadData needs Setup.SageRegistry, which is why the registry is loaded first
					// when it is still null.
					this.LoadData();

					// Ir a las claves
					Setup.HasErrors = false;
					// A custom install with only the License part selected turns the rest of the
					// wizard into a license-server setup, starting at LicensePage.
					Setup.Converted = true;
					Setup.OnlyInstallLicenseServer = true;
					Setup.InstallType = Setup.InstallTypeEnum.Custom;
					Setup.DataCustom.Database = false;
					Setup.DataCustom.Applications = false;
					Setup.DataCustom.License = true;
					this.SetActivePage( "LicensePage" );
				}
				catch( Exception ex )
				{
					System.Windows.Forms.MessageBox.Show( ex.Message, Setup.Caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
			}
			else if( string.Compare( value, "3", true ) == 0 )
			{
				// Procesos ejecución
				try
				{
					// Next is enabled only when the user answers Yes and a fresh scan finds no
					// running processes; LoadProcesses also refreshes the link and _processes.
					if( Tools.ShowActiveProcesses( this._processes ) == DialogResult.Yes && !this.LoadProcesses() )
						// Sin procesos en ejecución
						this.SetWizardButtons( WizardButtons.Next );
				}
				catch( Exception ex )
				{
					System.Windows.Forms.MessageBox.Show( ex.Message, Setup.Caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
			}
		}

		/// <summary>
		/// Any exception while reading the registry name, such as a null SageRegistry, yields an
		/// empty string so the caller's comparisons never get null.
		/// </summary>
		private string GetProductName()
		{
			string productName = "";
			try
			{
				productName = Setup.SageRegistry.Name ?? "";
			}
			catch { }

			return productName;
		}

		/// <summary>
		/// Starts from the registry's own version (or "0.0" when it is empty) and raises it to the
		/// highest version among the registered applications; for example, "2.0" with applications
		/// "1.5" and "3.1" returns 3.1.
		/// </summary>
		private Version DetectMaxApplication()
		{
			string strVersionMax = Setup.SageRegistry.Version;
			if( string.IsNullOrEmpty( strVersionMax ) ) strVersionMax = "0.0";

			Version vsnMax = new Version( "0.0" );
			try
			{
				vsnMax = new Version( strVersionMax );

				string strVersion;
				Version vsn;

				foreach( SageRegistryApplications app in Setup.SageRegistry.Global.Applications )
				{
					// A null application version becomes "", which the Version constructor
					// rejects, so the whole method fails with the generic message instead of
					// skipping that entry.
					strVersion = app.Version ?? "";

					vsn = new Version( strVersion );
					if( vsnMax.CompareTo( vsn ) < 0 ) vsnMax = vsn;
				}
			}
			catch
			{
				// Every parse or registry error is turned into one exception with a user-facing
				// message, which SetActive shows in label1.
				throw new Exception( "No se ha podido obtener la versión máxima instalada en el equipo." );
			}

			return vsnMax;
		}

		private bool DetectMaster()
		{
			string path = Path.Combine( Setup.SageRegistry.Global.Paths.PathServer, Consts.Paths.GetMaster() );
			if( !Directory.Exists( path ) || ( Directory.GetFiles( path, "*", SearchOption.AllDirectories ).Length > 1 ) )
			{
				this.pictureBox1.Visible = true;
				this.label1.Visible = true;
				this.linkLabel1.Visible = true;

				this.pictureBox1.Image = this.B_INFO;
				this.label1.Text = "No se ha detectado la copia de la instalación master en el directorio de datos compartidos.";
				this.linkLabel1.Text = "Descargar";
				this.linkLabel1.Tag = "0";

				return false;
			}

			return true;
		}

		/// <summary>
		/// Checks the shared directory in this order: the new-install folder, the configured
		/// version, the master folder and its contents file, the Entorno contents file and its
		/// version, and the files zip holding the hidden marker file; it stops at the first failure
		/// with a message for it.
		/// </summary>
		private bool DetectMaster( ConfigurationCfg dataCfg, out string message )
		{
			try
			{
				// Existe el directorio master installation ??
				string pathInstallation = Path.Combine( Setup.SageRegistry.Global.Paths.PathServer, Consts.Paths.NewInstala );
				if( !Directory.Exists( pathInstallation ) )
				{
					message = string.Format( "No existe el directorio {0} en '{1}'.", Path.GetFileName( pathInstallation ), Path.GetDirectoryName( pathInstallation ) );
					return false;
				}

				// Leer versión y validar contenido
				bool isVersion = dataCfg != null;
				if( isVersion )
				{
					try
					{
						string strVersion = string.IsNullOrEmpty( dataCfg.Version ) ? "0.0" : dataCfg.Version;
						// Only the first five characters are compared, so "1.2.3.4567" is read as
						// 1.2.3; a value that is too short, such as the "0.0" used for an empty
						// version, throws and the check counts as failed.
						Version version = new Version( strVersion.Substring( 0, 5 ) );
						// A version equal to the required master version passes here, unlike
						// DetectUpdate, which requires a strictly newer one.
						isVersion = version.CompareTo( new Version( Consts.Requires.VersionMaster.Substring( 0, 5 ) ) ) >= 0;
					}
					catch
					{
						isVersion = false;
					}
				}
				if( !isVersion )
				{
					message = string.Format( "No se ha podido determinar la versión mínima requerida ({0}) en '{1}'.", Consts.Requires.VersionMaster, pathInstallation );
					return false;
				}
				
				// Existe el directorio master ?
				string path = Path.Combine( Setup.SageRegistry.Global.Paths.PathServer, Consts.Paths.GetMaster() );
				if( !Directory.Exists( path ) )
				{
					message = string.Format( "Se ha detectado la versión {0} en el directorio compartido. No existe el directorio {1} en '{2}'.",
						dataCfg.Version, Path.GetFileName( path ), Path.GetDirectoryName( path ) );
					
					return false;
				}

				string fileName = Path.Combine( path, Consts.Files.ContentsTxt );
				if( !File.Exists( fileName ) )
				{
					message = string.Format( "Se ha detectado la versión {0} en el directorio compartido. No existe '{1}' en '{2}'.",
						dataCfg.Version, Path.GetFileName( fileName ), Path.GetDirectoryName( fileName ) );

					return false;
				}

				path = Path.Combine( path, Consts.Paths.Entorno );
				fileName = Path.Combine( path, Consts.Files.ContentsTxt );
				if( !File.Exists( fileName ) )
				{
					message = string.Format( "Se ha detectado la versión {0} en el directorio compartido. No existe '{1}' en '{2}'.",
						dataCfg.Version, Path.GetFileName( fileName ), Path.GetDirectoryName( fileName ) );

					return false;
				}

				// Reads the Version key of section Aplica1, whose value may be a list separated by
				// semicolons; only its first item is compared, using the same five-character rule
				// as above.
				string strVrs = IniFiles.IniGet( fileName, "Aplica1", "Version", "" );
				string[] vrsComp = strVrs.Split( ';' );
				isVersion = vrsComp.Length > 0;
				if( isVersion )
				{
					try
					{
						string strVersion = string.IsNullOrEmpty( vrsComp[0] ) ? "0.0" : vrsComp[0];
						Version version = new Version( strVersion.Substring( 0, 5 ) );
						isVersion = version.CompareTo( new Version( Consts.Requires.VersionMaster.Substring( 0, 5 ) ) ) >= 0;
					}
					catch
					{
						isVersion = false;
					}
				}
				if( !isVersion )
				{
					message = string.Format( "Se ha detectado la versión {0} en el directorio compartido. No se ha podido validar con la versión mínima requerida ({1}) en '{2}'.",
						dataCfg.Version, Consts.Requires.VersionMaster, fileName );

					return false;
				}

				fileName = Path.Combine( path, Consts.Files.FilesZip );
				if( !File.Exists( fileName ) )
				{
					message = string.Format( "Se ha detectado la versión {0} en el directorio compartido. No existe '{1}' en '{2}'.",
						dataCfg.Version, Path.GetFileName( fileName ), Path.GetDirectoryName( fileName ) );

					return false;
				}

				// Lists the zip entries without extracting them, then looks for an entry whose
				// path ends in the hidden marker name, matched case-insensitively.
				SageZip sageZip = new SageZip( fileName );
				sageZip.GetList();

				ZipEntryCollection entries = sageZip.Files;
				isVersion = false;
				foreach( ZipEntry2 entry in entries )
				{
					if( entry.Name.EndsWith( "/" + Consts.Files.HiddenMurano, StringComparison.InvariantCultureIgnoreCase ) )
					{
						isVersion = true;
						break;
					}
				}
				if( !isVersion )
				{
					message = string.Format( "Se ha detectado la versión {0} en el directorio compartido. No existe '{1}' en '{2}' o está defectuoso.",
						dataCfg.Version, Path.GetFileName( fileName ), Path.GetDirectoryName( fileName ) );

					return false;
				}

				message = "";
				return true;
			}
			catch
			{
				// Any exception not handled above, including a null registry or a zip that can't
				// be read, collapses into this single generic message.
				message = "No existe la versión master en el directorio compartido.";
				return false;
			}
		}

		/// <summary>
		/// Needs the update folder only when the configured version is strictly newer than the
		/// required master version; for an equal version it returns true after the new-install
		/// folder and the parse checks pass.
		/// </summary>
		private bool DetectUpdate( ConfigurationCfg dataCfg, out string message )
		{
			try
			{
				// Existe el directorio master installation ??
				string pathInstallation = Path.Combine( Setup.SageRegistry.Global.Paths.PathServer, Consts.Paths.NewInstala );
				if( !Directory.Exists( pathInstallation ) )
				{
					message = string.Format( "No existe el directorio {0} en '{1}'.", Path.GetFileName( pathInstallation ), Path.GetDirectoryName( pathInstallation ) );
					return false;
				}

				// Leer versión
				bool isVersion = false;
				// valid tracks whether the configured version could be read at all, while
				// isVersion separately records whether an update is required.
				bool valid = dataCfg != null;
				if( valid )
				{
					try
					{
						string strVersion = string.IsNullOrEmpty( dataCfg.Version ) ? "0.0" : dataCfg.Version;
						Version version = new Version( strVersion.Substring( 0, 5 ) );
						// With "1.2.4" configured and "1.2.3" required, the comparison gives 1, so
						// the update folder must exist; with "1.2.3" it gives 0 and the update
						// checks are skipped.
						isVersion = version.CompareTo( new Version( Consts.Requires.VersionMaster.Substring( 0, 5 ) ) ) > 0;

						valid = true;
					}
					catch
					{
						valid = false;
					}
				}
				if( !valid )
				{
					message = string.Format( "No se ha podido determinar la versión mínima requerida ({0}) en '{1}'.", Consts.Requires.VersionMaster, pathInstallation );
					return false;
				}

				// El master debe estar actualizado 
				if( isVersion )
				{
					// Existe el directorio update ?
					string path = Path.Combine( Setup.SageRegistry.Global.Paths.PathServer, Consts.Paths.GetUpdate() );
					if( !Directory.Exists( path ) )
					{
						message = string.Format( "Se ha detectado la versión {0} en el directorio compartido. No existe el directorio {1} en '{2}'.",
							dataCfg.Version, Path.GetFileName( path ), Path.GetDirectoryName( path ) );
						
						return false;
					}

					string fileName = Path.Combine( path, Consts.Files.ContentsTxt );
					if( !File.Exists( fileName ) )
					{
						message = string.Format( "Se ha detectado la versión {0} en el directorio compartido. No existe '{1}' en '{2}'.",
							dataCfg.Version, Path.GetFileName( fileName ), Path.GetDirectoryName( fileName ) );

						return false;
					}

					string strVrs = IniFiles.IniGet( fileName, "Aplica1", "Version", "" );
					string[] vrsComp = strVrs.Split( ';' );
					valid = vrsComp.Length > 0;
					if( valid )
					{
						try
						{
							string strVersion = string.IsNullOrEmpty( vrsComp[0] ) ? "0.0" : vrsComp[0];
							Version version = new Version( strVersion.Substring( 0, 5 ) );
							// The update contents file must also report a version strictly above
							// the master requirement, or the update copy is rejected.
							valid = version.CompareTo( new Version( Consts.Requires.VersionMaster.Substring( 0, 5 ) ) ) > 0;
						}
						catch
						{
							valid = false;
						}
					}
					if( !valid )
					{
						message = string.Format( "Se ha detectado la versión {0} en el directorio compartido. No se ha podido validar la versión en '{1}'.",
							dataCfg.Version, fileName );

						return false;
					}
				}

				message = "";
				return true;
			}
			catch
			{
				message = "No existe la versión update en el directorio compartido.";
				return false;
			}
		}

		/// <summary>
		/// Passes when the license service zip exists in the requirements folder of the shared
		/// server path; fileName is set even on failure so the caller can name the folder.
		/// </summary>
		private bool DetectLicenseService( out string fileName )
		{
			string path = Path.Combine( Setup.SageRegistry.Global.Paths.PathServer, Consts.Paths.GetRequirements() );
			fileName = Path.Combine( path, Consts.Files.LicenseServiceZip );

			return File.Exists( fileName );
		}

		/// <summary>
		/// Same lookup as DetectLicenseService, for the Search service package.
		/// </summary>
		private bool DetectSageSearchService( out string fileName )
		{
			string path = Path.Combine( Setup.SageRegistry.Global.Paths.PathServer, Consts.Paths.GetRequirements() );
			fileName = Path.Combine( path, Consts.Files.SearchServiceZip );

			return File.Exists( fileName );
		}

		/// <summary>
		/// Same lookup, but the zip name comes from ToolsSubscription instead of Consts.
		/// </summary>
		private bool DetectSageSubscriptions( out string fileName )
		{
			string path = Path.Combine( Setup.SageRegistry.Global.Paths.PathServer, Consts.Paths.GetRequirements() );
			fileName = Path.Combine( path, ToolsSubscription.SubscriptionZip );

			return File.Exists( fileName );
		}

		// Crea los datos para convertir los sgErpContext
		private void LoadData()
		{
			// Assumes Setup.SageRegistry and the current-user registry are already loaded; a null
			// one makes the accesses below throw.
			SageRegistry registry = Setup.SageRegistry;
			SageRegistryUser registryUser = Setup.SageRegistryCurrentUser;

			//***** Data
			Setup.PathApplication.Path = registry.Global.Paths.PathPrograms;
			Setup.PathDatabase.Path = registry.Global.Paths.DefaultPathData;
			// The user's shared and temp paths win over the machine-wide ones when they are set;
			// an empty user value falls back to the global path.
			Setup.PathShared.Path = string.IsNullOrEmpty( registryUser.PathServer ) ? registry.Global.Paths.PathServer : registryUser.PathServer;
			Setup.PathTemp.Path = string.IsNullOrEmpty( registryUser.PathTemp ) ? registry.Global.Paths.DefaultPathTemp : registryUser.PathTemp;
			Setup.DataLicenses.Server = registry.Global.License.Server;
			Setup.DataLicenses.Port = registry.Global.License.Port;

			Setup.InstallData datalist = new Setup.InstallData();

			// records usuario -> records local machine
			// si DataSource y Catalog == vacíos -> records local machine
			bool hasData = string.IsNullOrEmpty( registryUser.Connection.DataSource ) && string.IsNullOrEmpty( registryUser.Connection.Catalog );
			// The machine-wide connection is used only when both the user's DataSource and Catalog
			// are empty; if either is set, both values come from the user's record.
			datalist.DataSource = hasData ? registry.Global.Connection.DataSource : registryUser.Connection.DataSource;
			datalist.Catalog = hasData ? registry.Global.Connection.Catalog : registryUser.Connection.Catalog;

			datalist.pwdapp = "admin";

			// Clearing before adding leaves Setup.DataList with exactly one entry, even when this
			// method runs again from a link click.
			Setup.DataList.Clear();
			Setup.DataList.Add( datalist );
		}

		/// <summary>
		/// Returns true when applications are running from the program path, and shows the Tag "3"
		/// link that lets the user review and close them.
		/// </summary>
		private bool LoadProcesses()
		{
			// Comprobar procesos ejecución
			try
			{
				this._processes = Tools.GetProcesses( Setup.PathApplication.Path );
				if( this._processes != null && this._processes.Length > 0 )
				{
					this.linkLabel1.Visible = true;
					this.linkLabel1.Text = "Se han detectado aplicaciones en ejecución";
					this.linkLabel1.Tag = "3";

					// En ejecución
					return true;
				}

				// No processes, or a failure while listing them, hides the link and reports
				// nothing running, so the caller enables Next.
				this.linkLabel1.Visible = false;
				return false;
			}
			catch
			{
				this.linkLabel1.Visible = false;
				return false;
			}
		}
	}
}
