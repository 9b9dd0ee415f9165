/*
 * Shows the outcome of the installation on the last wizard page, and lets the user open or mail
 * the error log when setup recorded errors. On activation the page closes the error log and then
 * picks one of three outcomes from the Setup flags: errors, cancellation or success. Each outcome
 * gets its own message and icon, and the icons come from an embedded resource assembly loaded in
 * the constructor. The view link opens the log through the shell. The send link zips the log into
 * the temp folder, builds a mail body describing the install, and tries the default mail client
 * before falling back to a MailConfig form. It then deletes the zip. Pressing Space on either link
 * runs the same code as clicking it.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using System.Reflection;
using Sage.UI;

namespace Sage.ClassConversion
{
    /// <summary>
    /// Final wizard page. It shows the outcome, and offers the view and send links only when setup
    /// recorded errors.
    /// </summary>
    public class ResultPage : WizardPage
    {
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The base class is disposed on every call, whether or not disposing is true.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the label, the 16x16 picture box and the two links, and wires their click and key
        /// handlers. It also hooks the page's SetActive and WizardFinish events to the handlers
        /// below.
        /// </summary>
        private void InitializeComponent()
        {
            this.resultLabel = new System.Windows.Forms.Label();
            this.resultPictureBox = new System.Windows.Forms.PictureBox();
            this.sendLog = new System.Windows.Forms.LinkLabel();
            this.viewLog = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.resultPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // resultLabel
            // 
            this.resultLabel.BackColor = System.Drawing.Color.Transparent;
            this.resultLabel.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultLabel.Location = new System.Drawing.Point(43, 327);
            this.resultLabel.Name = "resultLabel";
            this.resultLabel.Size = new System.Drawing.Size(449, 59);
            this.resultLabel.TabIndex = 0;
            this.resultLabel.Text = "Resultado de la instalación";
            // 
            // resultPictureBox
            // 
            this.resultPictureBox.Location = new System.Drawing.Point(21, 327);
            this.resultPictureBox.Name = "resultPictureBox";
            this.resultPictureBox.Size = new System.Drawing.Size(16, 16);
            this.resultPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.resultPictureBox.TabIndex = 1;
            this.resultPictureBox.TabStop = false;
            // 
            // sendLog
            // 
            this.sendLog.AutoSize = true;
            this.sendLog.BackColor = System.Drawing.Color.Transparent;
            this.sendLog.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sendLog.LinkColor = System.Drawing.SystemColors.ControlText;
            this.sendLog.Location = new System.Drawing.Point(507, 387);
            this.sendLog.Name = "sendLog";
            this.sendLog.Size = new System.Drawing.Size(118, 14);
            this.sendLog.TabIndex = 4;
            this.sendLog.TabStop = true;
            this.sendLog.Text = "Enviar incidencias";
            this.sendLog.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.sendLog_PreviewKeyDown);
            this.sendLog.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.sendLog_LinkClicked);
            // 
            // viewLog
            // 
            this.viewLog.AutoSize = true;
            this.viewLog.BackColor = System.Drawing.Color.Transparent;
            this.viewLog.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.viewLog.LinkColor = System.Drawing.SystemColors.ControlText;
            this.viewLog.Location = new System.Drawing.Point(507, 362);
            this.viewLog.Name = "viewLog";
            this.viewLog.Size = new System.Drawing.Size(100, 14);
            this.viewLog.TabIndex = 5;
            this.viewLog.TabStop = true;
            this.viewLog.Text = "Ver incidencias";
            this.viewLog.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.viewLog_PreviewKeyDown);
            this.viewLog.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.viewLog_LinkClicked);
            // 
            // ResultPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.viewLog);
            this.Controls.Add(this.sendLog);
            this.Controls.Add(this.resultPictureBox);
            this.Controls.Add(this.resultLabel);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ResultPage";
            this.SetActive += new System.ComponentModel.CancelEventHandler(this.ResultPage_SetActive);
            this.WizardFinish += new System.ComponentModel.CancelEventHandler(this.ResultPage_WizardFinish);
            ((System.ComponentModel.ISupportInitialize)(this.resultPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label resultLabel;
        private System.Windows.Forms.PictureBox resultPictureBox;
        private System.Windows.Forms.LinkLabel sendLog;
        private System.Windows.Forms.LinkLabel viewLog;

        #region Variables Locales

        /// <summary>
        /// The icons are set in the constructor and shown by SetActive for the error, success and
        /// cancel outcomes.
        /// </summary>
        private Bitmap B_ERROR;
        private Bitmap B_OK;
        private Bitmap B_INFO;

        /// <summary>
        /// SetActive puts one of these three messages into resultLabel, replacing the text set in
        /// the designer.
        /// </summary>
        private string M_ERROR = "La instalación ha finalizado con incidencias.";
        private string M_OK = "La instalación ha finalizado correctamente.";
        private string M_CANCEL = "Instalación cancelada por el usuario.";

        /// <summary>
        /// These five values are passed unchanged to MailConfig as its initial sender and server
        /// settings when the default mail client cannot be used.
        /// </summary>
        private string sAddressFrom = "dirección correo personal";
        private string sHost = "servidor de correo";
        private int nPort = 587;
        private string sUser = "usuario";
        private string sPassword = "";

        #endregion

        #region Constructor

        public ResultPage()
        {
            InitializeComponent();
            // The background image is set after InitializeComponent, so it replaces the designer's
            // plain white background.
            BackgroundImage = Tools.SetBackgroundImage();

            // Load resources
            Assembly a = null;
            Stream istream = null;
            try
            {
                // LoadFrom resolves this relative name against the current directory. Any failure
                // is swallowed, so the bitmaps not yet loaded stay null and the picture box shows
                // no image.
                a = Assembly.LoadFrom("Sage.Resource.dll");
                istream = a.GetManifestResourceStream("Sage.Resource.Resources.Cross.png");
                B_ERROR = new Bitmap(istream);
                istream = a.GetManifestResourceStream("Sage.Resource.Resources.Accept.png");
                B_OK = new Bitmap(istream);
                istream = a.GetManifestResourceStream("Sage.Resource.Resources.Exclamation.png");
                B_INFO = new Bitmap(istream);
            }
            catch { }
        }
        #endregion

        #region Control
        private void ResultPage_SetActive(object sender, CancelEventArgs e)
        {
            SetWizardButtons(WizardButtons.Finish);
            // The log is closed on entering this page, before either link can open or zip the file
            // at its FileName.
            StackErrorCollection.Close();
            // Both links are hidden and disabled first, so every run of this handler starts from
            // the same state. Only the error branch turns them back on.
            sendLog.Visible = false;
            sendLog.Enabled = false;
            viewLog.Visible = false;
            viewLog.Enabled = false;
            // Errors take precedence over cancellation. A cancelled run that also has errors shows
            // the error message and both links.
            if (Setup.HasErrors)
            {
                resultLabel.Text = M_ERROR;
                resultPictureBox.Image = B_ERROR;
                sendLog.Visible = true;
                sendLog.Enabled = true;
                viewLog.Visible = true;
                viewLog.Enabled = true;
            }
            else if (Setup.CancelInstall == true)
            {
                resultLabel.Text = M_CANCEL;
                resultPictureBox.Image = B_INFO;
            }
            else
            {
                resultLabel.Text = M_OK;
                resultPictureBox.Image = B_OK;
            }
            // Repaints the page at once so the new text and icon appear without waiting for the
            // next paint.
            Refresh();
        }

        /// <summary>
        /// The handler leaves e.Cancel untouched, so nothing here stops the wizard from finishing.
        /// </summary>
        private void ResultPage_WizardFinish(object sender, CancelEventArgs e)
        {
        }
        #endregion

        #region Enviar Log
        /// <summary>
        /// Works on the log file named by StackErrorCollection.FileName, which SetActive has
        /// already closed. The zip is protected with Setup.PasswordZip and addressed to
        /// Setup.MailAddress.
        /// </summary>
        private void sendLog_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            bool bSendMail = false;
            string sPath = StackErrorCollection.FileName;
            // The zip goes to the temp folder under the log's name with ".log" replaced. For
            // example, "conv.log" becomes "%TEMP%\conv.zip". Replace affects every occurrence, and
            // a name without ".log" keeps its own extension.
            string sPathZip = Path.Combine(Path.GetTempPath(), Path.GetFileName(sPath).Replace(".log", ".zip"));
            int filesCount = 0;
            // If compression fails, no mail is attempted and only the message below is shown.
            if (Tools.AddZip(sPath, sPathZip, Setup.PasswordZip, ref filesCount, false))
            {
                // Both the MAPI popup and the MailConfig form reuse this subject and the body
                // built below.
                string subject = Setup.Caption;
                StringBuilder sbTmp = new StringBuilder();
                sbTmp.AppendLine("");
                sbTmp.AppendLine("Se adjunta archivo de la conversión :");
                sbTmp.AppendLine("");
                sbTmp.AppendLine("\tProducto   : " + Setup.SageRegistry.Name);
                sbTmp.AppendLine("\tVersión    : " + Setup.SageRegistry.Version);
                // The suffix is appended directly after the enum name, with no space. For example,
                // a Server install with OnlyConvertDatabases set gives "Server* Convertir otras
                // bases de datos". Enum.GetName returns null for an undefined value, and the
                // concatenation then adds nothing for it.
                sbTmp.AppendLine("\tTipo       : " + Enum.GetName(typeof(Setup.InstallTypeEnum), Setup.InstallType) + (Setup.OnlyConvertDatabases ? "* Convertir otras bases de datos" : ""));
                // The three custom flags are listed for every install type, not only for custom
                // installs.
                sbTmp.AppendLine("\t  - Base de datos : " + (Setup.DataCustom.Database ? "Sí" : "No"));
                sbTmp.AppendLine("\t  - Archivos aplicación : " + (Setup.DataCustom.Applications ? "Sí" : "No"));
                sbTmp.AppendLine("\t  - Servidor licencias  : " + (Setup.DataCustom.License ? "Sí" : "No"));
                sbTmp.AppendLine("\tMódulo lic.: " + Setup.DataLicenses.Module);
                sbTmp.AppendLine("\tEquipo     : " + Tools.GetNameComputer());
                // The database list is added only for server installs, or for custom installs that
                // include the database.
                if ((Setup.InstallType == Setup.InstallTypeEnum.Server) ||
            (Setup.InstallType == Setup.InstallTypeEnum.Custom && Setup.DataCustom.Database))
                {
                    sbTmp.AppendLine("");
                    sbTmp.AppendLine("");
                    sbTmp.AppendLine("Bases de datos :");
                    sbTmp.AppendLine("");
                    // Each database adds a server line, a catalog line and a blank line. An empty
                    // DataList leaves only the "Bases de datos" heading.
                    for (int i = 0; i < Setup.DataList.Count; i++)
                    {
                        sbTmp.AppendLine("\tServidor   : " + Setup.DataList[i].DataSource);
                        sbTmp.AppendLine("\tBase datos : " + Setup.DataList[i].Catalog);
                        sbTmp.AppendLine("");
                    }
                }
                // The own mail form below opens only if a MAPI step throws before bSendMail is
                // set.
                try
                {
                    // Cliente de correo por defecto
                    SendMailMapi moduloCorreo = new SendMailMapi();
                    // The zip is attached by path, so it must still exist while the mail client
                    // reads it. The deletion comes only after this whole block.
                    moduloCorreo.AddAttachment(sPathZip);
                    moduloCorreo.AddRecipientTo(Setup.MailAddress);
                    moduloCorreo.SendMailPopup(subject, sbTmp.ToString());
                    bSendMail = true;
                    moduloCorreo = null;
                    throw new Exception();
                }
                catch
                {
                }

                if (!bSendMail)
                {
                    //Cliente correo propio
                    string[] Files = new string[] { sPathZip };
                    // The form is created only when Setup.ActiveForm returns false for
                    // "MailConfig". Otherwise no mail form is shown from this click.
                    if (!Setup.ActiveForm("MailConfig"))
                    {
                        MailConfig addForm = new MailConfig();
                        addForm.AddressTo = Setup.MailAddress;
                        addForm.Subject = subject;
                        addForm.Body = sbTmp.ToString();
                        addForm.FilesAttach = Files;
                        addForm.AddressFrom = sAddressFrom;
                        addForm.Host = sHost;
                        addForm.Port = nPort;
                        addForm.User = sUser;
                        addForm.Password = sPassword;
                        // ShowDialog is modal, so the zip still exists while the form uses it. The
                        // deletion below runs only after the form closes.
                        addForm.ShowDialog(this);
                        // A form shown with ShowDialog is not disposed when it closes, so it is
                        // disposed here explicitly.
                        addForm.Dispose();
                    }
                }
            }
            else
            {
                MessageBox.Show("No se ha comprimido el archivo de incidencias.\n\rSe cancela envio por correo.", Setup.Caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            // The temporary zip is removed on every path, including after a failed compression.
            // Delete errors are ignored.
            try
            {
                // Checking first means that a zip that was never created is not treated as an
                // error.
                if (File.Exists(sPathZip))
                {
                    File.Delete(sPathZip);
                }
            }
            catch { }
        }

        private void sendLog_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Space on the focused link runs the click handler. Sender is null and the arguments
            // carry no link, so both handlers must not rely on them.
            if (e.KeyValue == Convert.ToInt32(Keys.Space))
            {
                sendLog_LinkClicked(null, new LinkLabelLinkClickedEventArgs(null));
            }
        }

        #endregion

        #region Ver Log
        /// <summary>
        /// The file name is read at click time, so the link follows whatever path
        /// StackErrorCollection holds at that moment.
        /// </summary>
        private void viewLog_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string sLogFile = StackErrorCollection.FileName;
            // The shell opens the log with its associated program. Nothing happens if the file is
            // missing.
            if (File.Exists(sLogFile))
                System.Diagnostics.Process.Start(sLogFile);
        }

        /// <summary>
        /// Space is handled the same way as on the send link, and the click handler is given a null
        /// sender.
        /// </summary>
        private void viewLog_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyValue == Convert.ToInt32(Keys.Space))
            {
                viewLog_LinkClicked(null, new LinkLabelLinkClickedEventArgs(null));
            }
        }
        #endregion

    }
}
