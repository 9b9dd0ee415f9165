using System;
using System.Windows.Forms;
using System.Drawing;
using Sage.UI;
using System.IO;

namespace Sage.ClassConversion
{
    /// <summary>
    /// PathPage class
    /// </summary>
    public partial class PathPage : WizardPage
    {
        private bool bForzeValidating;
        private bool bShow;

        /// <summary>
        /// Constructor de la clase PathPage
        /// </summary>
        public PathPage()
        {
            InitializeComponent();
            // Inicializamos la imagen de fondo
            this.BackgroundImage = Tools.SetBackgroundImage();
            // Flipped after loading so this page's background is a mirror of the shared image; the
            // rotation acts on the Image object returned by Tools.SetBackgroundImage.
            this.BackgroundImage.RotateFlip(RotateFlipType.Rotate180FlipX);
        }

        /// <summary>
        /// Propiedad
        ///     Comprobamos si la página ha sido mostrada
        /// </summary>
        public bool Shown
        {
            get
            {
                return bShow;
            }
        }

        /// <summary>
        /// Método
        ///     Comprobación de validación de la página
        /// </summary>
        /// <returns>True: el asistente requiere atención, False: continúa</returns>
        public bool RequireAttention()
        {
            try
            {
                // Iniciamos los controles
                InitializeControls();

                // La página será dada por buena sólo si se especifica la capeta de instalación.
                installPathSharedTextBox.Tag = "check";
                // Passing false makes every PathPageException come back as true ("needs
                // attention") instead of a dialog.
                return RequireAttention(false);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Método
        ///     Comprobación de validación de la página
        /// </summary>
        /// <param name="throwError">True: comprueba las carpetas con errores.</param>
        /// <returns>True: el asistente requiere atención, False: continúa</returns>
        private bool RequireAttention(bool throwError)
        {
            try
            {
                // The textbox Validating handlers skip their checks unless this flag is set, so a
                // plain focus change stays quiet and only this path runs the full checks. The
                // finally block always clears it again.
                bForzeValidating = true;
                // Validación de controles
                if (!ValidateChildren())
                {
                    return true;
                }
                // Comprobamos las rutas de instalación
                string sError = "";
                // The trimmed paths must be stored in Setup before CheckTypePaths, CreateTempFile
                // and CheckSizePaths run, because those checks read Setup rather than the
                // textboxes.
                Setup.PathApplication.Path = installPathTextBox.Text.Trim();
                Setup.PathShared.Path = installPathSharedTextBox.Text.Trim();
                Setup.PathTemp.Path = installPathTempTextBox.Text.Trim();
                if (!Tools.CheckTypePaths(ref sError))
                {
                    throw new PathPageException(sError, "Comprobación de carpetas");
                }
                // Comprobamos el acceso a la carpeta de datos compartidos
                try
                {
                    // Creating a file is the write-access test. Any exception, whether the folder
                    // is missing or access is denied, gives the same message.
                    Tools.CreateTempFile(Setup.PathShared.Path);
                }
                catch
                {
                    string sMessage = string.Format("La carpeta {0} no se encuentra o no dispone de suficientes permisos.", Setup.PathShared.Path);
                    // The shared folder only warns (Required = false) for client installs, or for
                    // custom installs with applications but no database. Otherwise the failure
                    // blocks the page.
                    bool bOptional = Setup.InstallType == Setup.InstallTypeEnum.Client ||
                        (Setup.InstallType == Setup.InstallTypeEnum.Custom && !Setup.DataCustom.Database && Setup.DataCustom.Applications);
                    throw new PathPageException(sMessage, "Carpeta de compartidos", !bOptional);
                }
                if (!Tools.CheckSizePaths(ref sError))
                {
                    throw new PathPageException(sError, "Comprobación de espacio disponible");
                }
                return false;
            }
            catch
            {
                // WizardNext passes true so PathPageException reaches its handler, where it can be
                // a Yes/No question. With false, any failure only returns true.
                if (throwError) { throw; }
                return true;
            }
            finally
            {
                bForzeValidating = false;
                // The application path stays editable only while
                // Setup.PathApplication.RequireAttention is set. The application validator sets it
                // when no executable is found.
                installPathTextBox.Enabled = Setup.PathApplication.RequireAttention;
                installPathButton.Enabled = Setup.PathApplication.RequireAttention;
            }
        }

        /// <summary>
        /// Método
        ///     Iniciamos los controles
        /// </summary>
        private void InitializeControls()
        {
            installPathSharedPanel.Enabled = true;
            installPathSharedPanel.Visible = true;
            installPathPanel.Enabled = true;
            installPathPanel.Visible = true;
            installPathSize.Text = Setup.PathApplication.Size + " GB";
            installPathSharedSize.Text = Setup.PathShared.Size + " GB";
            installPathTempSize.Text = Setup.PathTemp.Size + " GB";
            // The detail boxes start hidden. The SetSize calls below then decide, from the free
            // space of each path, what to show.
            installPathgroupBox.Visible = false;
            installPathSharedgroupBox.Visible = false;
            installPathTempgroupBox.Visible = false;
            installPathTextBox.Text = Setup.PathApplication.Path;
            installPathSharedTextBox.Text = Setup.PathShared.Path;
            installPathTempTextBox.Text = Setup.PathTemp.Path;
            Tools.SetSize(installPathSizeFree, installPathTextBox.Text, Setup.PathApplication.Size, installPathgroupBox, installPathgroupBoxSize, false);
            Tools.SetSize(installPathSharedSizeFree, installPathSharedTextBox.Text, Setup.PathShared.Size, installPathSharedgroupBox, installPathSharedgroupBoxSize, false);
            Tools.SetSize(installPathTempSizeFree, installPathTempTextBox.Text, Setup.PathTemp.Size, installPathTempgroupBox, installPathTempgroupBoxSize, false);
        }

        #region Eventos

        /// <summary>
        /// Llega a la página tras la selección del tipo de instalación
        /// </summary>
        private void InstallPathPage_SetActive(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SetWizardButtons(WizardButtons.Right | WizardButtons.Left);

            // Inicamos los controles
            InitializeControls();

            // Página mostrada.
            bShow = true;
        }

        /// <summary>
        /// Pulsamos sobre el botón Back - Anterior
        /// </summary>
        private void InstallPathPage_WizardBack(object sender, WizardPageEventArgs e)
        {
            // Going back from a custom install returns to its options page; every other install
            // type returns to the install type choice.
            if (Setup.InstallType == Setup.InstallTypeEnum.Custom)
            {
                // Retrocedemos a la página de instalaciones personalizadas.
                e.NewPage = "CustomPage";
            }
            else
            {
                // Retrocedemos a la página de tipo de instalación.
                e.NewPage = "InstallTypePage";
            }
        }

        /// <summary>
        /// Pulsamos sobre el botón Next - Siguiente
        /// </summary>
        private void InstallPathPage_WizardNext(object sender, WizardPageEventArgs e)
        {
            try
            {
                // La siguiente página no mostrará advertencias al tener las carpetas compartidas en unidades locales.
                installPathSharedTextBox.Tag = null;
                // Comprobamos si queda algo por realizar en esta página
                e.Cancel = RequireAttention(true);
            }
            catch (PathPageException Ex)
            {
                #region Excepciones controladas
                if (!Ex.Required)
                {
                    // Answering Yes leaves e.Cancel false, so the wizard moves on despite the
                    // warning.
                    DialogResult dr = System.Windows.Forms.MessageBox.Show(Ex.Message + "\r\n¿Desea continuar?", Ex.Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (dr == DialogResult.No)
                    {
                        e.Cancel = true;
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(Ex.Message, Ex.Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    e.Cancel = true;
                }
                #endregion
            }
            catch (Exception Ex)
            {
                #region Excepciones no controladas
                // Errors that are not PathPageException cannot be overridden; the page always
                // stays put.
                System.Windows.Forms.MessageBox.Show(Ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
                #endregion
            }
            finally
            {
                // This repeats the reset in RequireAttention for the case where an exception
                // escapes before its finally block runs.
                bForzeValidating = false;
            }
        }

        /// <summary>
        /// Abrimos el texto
        /// </summary>
        private void toolTip_Popup(object sender, PopupEventArgs e)
        {
            // The message text is taken from the control's Tag, so the Tag must be a string when
            // it is set. The title is the control's Name.
            if (e.AssociatedControl.Tag != null)
            {
                string sTitle = e.AssociatedControl.Name;
                System.Windows.Forms.MessageBox.Show((string)e.AssociatedControl.Tag, sTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Validamos el texto de la instalación
        /// </summary>
        private void installPathTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Leaving the textbox for its own "..." button must not cancel the focus change,
                // or the folder dialog could not open.
                if (installPathButton.ContainsFocus) { return; }
                if (!bForzeValidating) { return; }

                string sText = installPathTextBox.Text.Trim();
                #region Comprobaciones de la carpeta de instalación

                if (string.IsNullOrEmpty(sText)) { throw new ArgumentException("Debe informar una carpeta."); }
                
                // Only a bare drive gets a separator, e.g. "C:" becomes "C:\". "C:x" or "C:\" are
                // left as typed.
                if (sText.Length == 2 && sText.EndsWith(":"))
                {
                    // Si no se ha informado la barra lo añadimos (C: -> C:\)
                    sText += @"\";
                    installPathTextBox.Text = sText;
                }

                Tools.SetSize(installPathSizeFree, sText, Setup.PathApplication.Size, installPathgroupBox, installPathgroupBoxSize, false);

                if (!Tools.CheckLocalDrive(sText)) { throw new ArgumentException(@"Solo se permiten unidades locales."); }

                // The folder is accepted if any one of the three executables exists in it.
                if (!File.Exists(Path.Combine(sText, Consts.Files.LogicClass)) && !File.Exists(Path.Combine(sText, Consts.Files.Murano)) && !File.Exists(Path.Combine(sText, Consts.Files.Despachos)))
                {
                    // A null registry name becomes "" so the comparisons below (case-insensitive)
                    // work. A recognised name is named in the message; any other name gets the
                    // generic "Logic Class" text.
                    string sName = Setup.SageRegistry.Name ?? "";
                    if (string.Compare(sName, Consts.ProductName.LogicClass, true) == 0 || string.Compare(sName, Consts.ProductName.ClassExpress, true) == 0 ||
                        string.Compare(sName, Consts.ProductName.Murano, true) == 0 || string.Compare(sName, Consts.ProductName.Despachos, true) == 0)
                    {
                        // Obligamos a la página a que se valide por si la instalación es correcta.
                        Setup.PathApplication.RequireAttention = true;
                        throw new ArgumentException(string.Format(@"No se ha detectado {0} en la carpeta {1}.", sName, sText));
                    }
                    else
                    {
                        // Obligamos a la página a que se valide por si la instalación es correcta.
                        Setup.PathApplication.RequireAttention = true;
                        throw new ArgumentException(string.Format(@"No se ha detectado una instalación de {0} en la carpeta {1}.", Consts.ProductName.LogicClass, sText));
                    }
                }

                #endregion
            }
            catch (ArgumentException Ex)
            {
                // ArgumentException marks an expected input problem and shows an information icon.
                // Anything else shows a warning. Both cancel, which keeps focus in the textbox and
                // makes ValidateChildren return false.
                MessageBox.Show(Ex.Message, "Carpeta de instalación", MessageBoxButtons.OK, MessageBoxIcon.Information);
                e.Cancel = true;
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message, "Carpeta de instalación", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Validamos el texto de datos compartidos
        /// </summary>
        private void installPathSharedTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (installPathSharedButton.ContainsFocus) { return; }

                string sText = installPathSharedTextBox.Text.Trim();
                #region Comprobaciones de la carpeta de instalación

                // An empty shared path is only rejected during a forced check, so the user can tab
                // through the field while it is still empty.
                if (bForzeValidating && string.IsNullOrEmpty(sText)) { throw new ArgumentException("Debe informar una carpeta."); }

                // A null Tag compares unequal to "check", so the local-drive warning only appears
                // while RequireAttention() has set the tag.
                if (bForzeValidating && string.Compare((string)installPathSharedTextBox.Tag, "check", true) == 0)
                {
                    // Si se especifica unidad local en la ruta pedimos confirmación...
                    if (Tools.CheckLocalDrive(sText))
                    {
                        string Text = string.Format(@"Se ha detectado que la carpeta de datos compartidos es una unidad local. Se recomienda que utilice una ruta válida del tipo UNC [\\server\share].", sText);
                        throw new ArgumentException(Text);
                    }
                }
                #endregion
            }
            catch (ArgumentException Ex)
            {
                MessageBox.Show(Ex.Message, "Carpeta de compartidos", MessageBoxButtons.OK, MessageBoxIcon.Information);
                e.Cancel = true;
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message, "Carpeta de compartidos", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Validamos el texto de temporales
        /// </summary>
        private void installPathTempTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Como en las otras carpetas: su botón "..." abre el diálogo, y un simple cambio de
                // foco sólo actualiza el espacio libre.
                if (installPathTempButton.ContainsFocus) { return; }

                string sText = installPathTempTextBox.Text.Trim();
                #region Comprobaciones de la carpeta de instalación

                if (bForzeValidating && string.IsNullOrEmpty(sText)) { throw new ArgumentException("Debe informar una carpeta."); }

                if (sText.Length == 2 && sText.EndsWith(":"))
                {
                    // Si no se ha informado la barra lo añadimos (C: -> C:\)
                    sText += @"\";
                    installPathTempTextBox.Text = sText;
                }

                Tools.SetSize(installPathTempSizeFree, sText, Setup.PathTemp.Size, installPathTempgroupBox, installPathTempgroupBoxSize, false);

                if (bForzeValidating && !Tools.CheckLocalDrive(sText)) { throw new ArgumentException(@"Solo se permiten unidades locales."); }

                #endregion
            }
            catch (ArgumentException Ex)
            {
                MessageBox.Show(Ex.Message, "Carpeta de temporales", MessageBoxButtons.OK, MessageBoxIcon.Information);
                e.Cancel = true;
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message, "Carpeta de temporales", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Seleccionamos una carpeta con el explorador para la carpeta principal de la aplicación
        /// </summary>
        private void installPathButton_Click(object sender, EventArgs e)
        {
            try
            {
                string sPath = Tools.OpenFolderDialog(this, installPathTextBox.Text, "Seleccione la carpeta de instalación de la aplicación.");
                // A non-local pick is rejected before the textbox is changed, so the previous
                // value stays.
                if (!Tools.CheckLocalDrive(sPath)) { throw new ArgumentException(@"Solo se permiten unidades locales."); }
                installPathTextBox.Text = sPath;
                // bForzeValidating is false here, so the flag-gated checks are skipped, apart from
                // the shared-folder checks that are not behind the flag.
                ValidateChildren();
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message, "Carpeta de instalación", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Seleccionamos una carpeta con el explorador para la carpeta de datos compartidos
        /// </summary>
        private void installPathSharedButton_Click(object sender, EventArgs e)
        {
            try
            {
                string sPath = Tools.OpenFolderDialog(this, installPathSharedTextBox.Text, "Seleccione la carpeta de datos compartidos.");
                // Convertimos la ruta local en ruta UNC
                sPath = Tools.GetUNCPath(sPath);
                if (!Tools.PathIsUNC(sPath)) { throw new Exception(string.Format(@"La carpeta {0} no es una ruta válida del tipo UNC [\\server\share].", sPath)); }
                installPathSharedTextBox.Text = sPath;
                ValidateChildren();
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message, "Carpeta de compartidos", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Seleccionamos una carpeta con el explorador para la carpeta de archivos temporales
        /// </summary>
        private void installPathTempButton_Click(object sender, EventArgs e)
        {
            try
            {
                string sPath = Tools.OpenFolderDialog(this, installPathTempTextBox.Text, "Seleccione la carpeta de archivos temporales.");
                if (!Tools.CheckLocalDrive(sPath)) { throw new ArgumentException(@"Solo se permiten unidades locales."); }
                installPathTempTextBox.Text = sPath;
                ValidateChildren();
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message, "Carpeta de temporales", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// No existe espacio suficiente para la instalación
        /// </summary>
        private void installPathgroupBoxSize_MouseCaptureChanged(object sender, EventArgs e)
        {
            string sPath = installPathTextBox.Text.Trim();
            // True is passed here, unlike the validation calls, so the size detail is refreshed
            // when the user clicks any part of the size display.
            Tools.SetSize(installPathSizeFree, sPath, Setup.PathApplication.Size, installPathgroupBox, installPathgroupBoxSize, true);
        }

        /// <summary>
        /// No existe espacio suficiente para la instalación de Shared
        /// </summary>
        private void installPathSharedgroupBoxSize_MouseCaptureChanged(object sender, EventArgs e)
        {
            string sPath = installPathSharedTextBox.Text.Trim();
            Tools.SetSize(installPathSharedSizeFree, sPath, Setup.PathShared.Size, installPathSharedgroupBox, installPathSharedgroupBoxSize, true);
        }

        /// <summary>
        /// No existe espacio suficiente para la instalación de Temp
        /// </summary>
        private void installPathTempgroupBoxSize_MouseCaptureChanged(object sender, EventArgs e)
        {
            string sPath = installPathTempTextBox.Text.Trim();
            Tools.SetSize(installPathTempSizeFree, sPath, Setup.PathTemp.Size, installPathTempgroupBox, installPathTempgroupBoxSize, true);
        }
        #endregion

        private void installPathAdvanced_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {

        }
    }
}
