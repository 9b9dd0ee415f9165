/*
 * A Windows Forms dialog that collects SMTP settings (sender address, server, port, user, password
 * and an SSL checkbox) and sends mail through Tools.SendMail. The settings live in static fields,
 * so values set through the properties on one instance are seen by every instance and by any later
 * opening of the dialog. On Load the static fields are copied into the text boxes. Before each
 * send, SendMail copies the boxes back into the static fields, so whatever is on screen wins. The
 * accept button sends the stored subject, body and attachments to AddressTo and closes the dialog
 * only when the send succeeds. The test button sends a fixed message to the sender address typed
 * in the form.
 */
using System;
using System.Net.Mail;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.ServiceProcess;
using System.ComponentModel;
using System.Drawing;
using Microsoft.Win32;

namespace Sage.ClassConversion
{
    public class MailConfig : Form
    {
        #region "Variables"

        /// <summary>
        /// Static, not per instance: every MailConfig shares these values, and they outlive the
        /// form that set them.
        /// </summary>
        private static string mAddressFrom = "";
        private static string mAddressTo = "";
        private static string mHost = "";
        private static string mUser = "";
        private static string mPassword = "";
        private static int mPort = 0;
        private static bool mAutentication = false;
        private static string mSubject = "";
        private static string mBody = "";
        /// <summary>
        /// Starts as an empty array rather than null, so an accept with no attachments set still
        /// passes a non-null array to SendMail.
        /// </summary>
        private static string[] mFilesAttach = new string[0];
        #endregion

        #region "Constructor"
        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public MailConfig()
        {
            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();

            this.BackgroundImage = Tools.SetBackgroundImage();
        }
        #endregion

        #region "Properties"
        /// <summary>
        /// A partir del propiedad de clase AddressFrom establece y devuelve su valor
        /// </summary>
        public string AddressFrom
        {
            get
            {//Devuelve el valor asignado 
                // Null and empty both read as "". AddressTo, Subject and Body have no such guard
                // and return null if null was assigned.
                if (string.IsNullOrEmpty(mAddressFrom))
                {
                    return "";
                }

                return mAddressFrom;
            }
            set
            {//Establece el valor, recibe el parametro Value
                mAddressFrom = value;
            }
        }


        /// <summary>
        /// A partir del propiedad de clase Host establece y devuelve su valor
        /// </summary>
        public string Host
        {
            get
            {//Devuelve el valor asignado 
                if (string.IsNullOrEmpty(mHost))
                {
                    return "";
                }

                return mHost;
            }
            set
            {//Establece el valor, recibe el parametro Value
                mHost = value;
            }
        }


        /// <summary>
        /// A partir del propiedad de clase User establece y devuelve su valor
        /// </summary>
        public string User
        {
            get
            {//Devuelve el valor asignado 
                if (string.IsNullOrEmpty(mUser))
                {
                    return "";
                }

                return mUser;
            }
            set
            {//Establece el valor, recibe el parametro Value
                mUser = value;
            }
        }


        /// <summary>
        /// A partir del propiedad de clase Password establece y devuelve su valor
        /// </summary>
        public string Password
        {
            get
            {//Devuelve el valor asignado 
                if (string.IsNullOrEmpty(mPassword))
                {
                    return "";
                }

                return mPassword;
            }
            set
            {//Establece el valor, recibe el parametro Value
                mPassword = value;
            }
        }

        /// <summary>
        /// A partir del propiedad de clase Port establece y devuelve su valor
        /// </summary>
        public int Port
        {
            // Stays 0 until a port is assigned or parsed from the form, and 0 is also what an
            // empty port box gives.
            get
            {//Devuelve el valor asignado 
                return mPort;
            }
            set
            {//Establece el valor, recibe el parametro Value
                mPort = value;
            }
        }

        /// <summary>
        /// A partir del propiedad de clase Autentication establece y devuelve su valor
        /// </summary>
        public bool Autentication
        {
            // Backs the SSL checkbox, and its value goes to Tools.SendMail as the flag after the
            // port.
            get
            {//Devuelve el valor asignado 
                return mAutentication;
            }
            set
            {//Establece el valor, recibe el parametro Value
                mAutentication = value;
            }
        }

        /// <summary>
        /// A partir del propiedad de clase AddressTo establece y devuelve su valor
        /// </summary>
        public string AddressTo
        {
            // No null guard here, unlike AddressFrom; the accept button passes this value on as
            // the recipient.
            get
            {//Devuelve el valor asignado 
                return mAddressTo;
            }
            set
            {//Establece el valor, recibe el parametro Value
                mAddressTo = value;
            }
        }

        /// <summary>
        /// A partir del propiedad de clase Subject establece y devuelve su valor
        /// </summary>
        public string Subject
        {
            get
            {//Devuelve el valor asignado 
                return mSubject;
            }
            set
            {//Establece el valor, recibe el parametro Value
                mSubject = value;
            }
        }

        /// <summary>
        /// A partir del propiedad de clase Body establece y devuelve su valor
        /// </summary>
        public string Body
        {
            get
            {//Devuelve el valor asignado 
                return mBody;
            }
            set
            {//Establece el valor, recibe el parametro Value
                mBody = value;
            }
        }

        /// <summary>
        /// A partir del propiedad de clase FilesAttach establece y devuelve su valor
        /// </summary>
        public string[] FilesAttach
        {
            get
            {//Devuelve el valor asignado 
                return mFilesAttach;
            }
            set
            {//Establece el valor, recibe el parametro Value
                mFilesAttach = value;
            }
        }
        #endregion

        #region "Windows"

        private void acceptButton_Click(object sender, EventArgs e)
        {
            // An empty or non-numeric port leaves 0 here; SendMail reads the port box again and
            // reports a non-numeric one as a failed send.
            mAddressFrom = this.emailTextBox.Text;
            mHost = this.serverTextBox.Text;
            mUser = this.userTextBox.Text;
            mPassword = this.passwordTextBox.Text;
            int.TryParse(this.portTextBox.Text, out mPort);

            // SendMail reads every box again, including the SSL checkbox, which this handler does
            // not copy, so the assignments above are overwritten before the send.
            if (!SendMail(mSubject, mBody, mFilesAttach, mAddressTo))
            {
                // On failure the dialog stays open, so the user can correct the settings and try
                // again.
                MessageBox.Show(this, "No se ha podio enviar el archivo de incidencias.", Setup.Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            MessageBox.Show(this, "El archivo de incidencias se ha enviado correctamente.", Setup.Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            // Closing only after a successful send means the user cannot leave by this button
            // without a delivered message; the cancel button is the other way out.
            this.Close();
        }

        /// <summary>
        /// Because the fields are static, a second opening shows what was typed in an earlier one.
        /// A port never set shows as "0".
        /// </summary>
        private void MailConfig_Load(object sender, EventArgs e)
        {
            this.emailTextBox.Text = mAddressFrom;
            this.serverTextBox.Text = mHost;
            this.userTextBox.Text = mUser;
            this.passwordTextBox.Text = mPassword;
            this.portTextBox.Text = mPort.ToString();
            // The checkbox is loaded here, but the accept handler does not read it; only SendMail
            // copies it back.
            this.autenticationCheckBox.Checked = mAutentication;
        }

        /// <summary>
        /// The empty catch hides any exception from building the text or from MessageBox; SendMail
        /// already turns send errors into false.
        /// </summary>
        private void testButton_Click(object sender, EventArgs e)
        {
            try
            {
                string subject = "Mensaje de prueba de la instalación de " + Setup.InstallName;
                string body = "Mensaje de correo electrónico enviado automáticamente por la instalación de " + Setup.InstallName + " para comprobar la configuración de su cuenta.";
                // An empty array, so the test message carries no attachments.
                string[] attachments = new string[0];

                // The recipient is the sender address in the form, not AddressTo, so the test mail
                // goes back to the configured account itself.
                if (!SendMail(subject, body, attachments, this.emailTextBox.Text))
                {
                    MessageBox.Show(this, "No se ha podido enviar el correo de prueba.", "Configuración de correo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show(this, "El correo de prueba se ha enviado correctamente.", "Configuración de correo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            }
            catch
            {
            }
        }



        #endregion

        /// <summary>
        /// Returns true only when Tools.SendMail returns true. Any exception, such as a
        /// FormatException for a port box holding "abc", leaves bReturn false. The static fields
        /// are updated before the send, so they keep the on-screen values even when the send fails.
        /// </summary>
        private bool SendMail(string sSubject, string sBody, string[] sFiles, string sAddress)
        {
            bool bReturn = false;
            try
            {

                mAddressFrom = this.emailTextBox.Text;
                mHost = this.serverTextBox.Text;
                mUser = this.userTextBox.Text;
                mPassword = this.passwordTextBox.Text;
                if (!string.IsNullOrEmpty(portTextBox.Text))
                {
                    // Convert.ToInt32 allows surrounding spaces, so " 25 " gives 25. "abc" or a
                    // value above Int32.MaxValue throws, and the catch below turns that into a
                    // failed send.
                    mPort = Convert.ToInt32(this.portTextBox.Text);
                }
                else
                {
                    // An empty box gives port 0 here, the same result TryParse gives in the accept
                    // handler.
                    mPort = 0;
                }
                mAutentication = this.autenticationCheckBox.Checked;

                // Argument order matters: subject, body, recipient, files, sender, host, port, SSL
                // flag, user, password.
                if (Tools.SendMail(sSubject, sBody, sAddress, sFiles, mAddressFrom, mHost, mPort, mAutentication, mUser, mPassword))
                {
                    bReturn = true;
                }
            }
            catch
            {
            }
            return bReturn;
        }


        #region " Windows Forms Designer generated code "

        /// <summary>
        /// Only when called with disposing true are the designer components, among them the
        /// tooltip, released before the base form disposes itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!(components == null))
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        //Variable de clase requerida por el Diseñador de Windows Forms.
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// DialogResult.Cancel is set on this button in InitializeComponent and it has no Click
        /// handler, so pressing it closes the dialog without sending.
        /// </summary>
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button acceptButton;
        private System.Windows.Forms.Label Label1;
        /// <summary>
        /// PasswordChar is set to '*' on this box in InitializeComponent, so the typed password is
        /// masked on screen.
        /// </summary>
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.TextBox emailTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox serverTextBox;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// Free text, not a numeric control; the accept handler and SendMail parse it in different
        /// ways.
        /// </summary>
        private System.Windows.Forms.TextBox portTextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox userTextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button testButton;
        private System.Windows.Forms.CheckBox autenticationCheckBox;
        /// <summary>
        /// Created with the components container, so the container's disposal in Dispose also
        /// disposes the tooltip.
        /// </summary>
        private System.Windows.Forms.ToolTip toolTip1;

        //NOTA: el Diseñador de Windows Forms necesita el siguiente procedimiento
        //Puede modificarse utilizando el Diseñador de Windows Forms.  
        //No lo modifique con el editor de código.
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cancelButton = new System.Windows.Forms.Button();
            this.acceptButton = new System.Windows.Forms.Button();
            this.Label1 = new System.Windows.Forms.Label();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.emailTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.serverTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.portTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.userTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.testButton = new System.Windows.Forms.Button();
            this.autenticationCheckBox = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cancelButton.Location = new System.Drawing.Point(459, 311);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(89, 31);
            this.cancelButton.TabIndex = 7;
            this.cancelButton.Text = "&Cancelar";
            this.toolTip1.SetToolTip(this.cancelButton, "Cancela el envio.");
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // acceptButton
            // 
            this.acceptButton.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.acceptButton.Location = new System.Drawing.Point(364, 311);
            this.acceptButton.Name = "acceptButton";
            this.acceptButton.Size = new System.Drawing.Size(89, 31);
            this.acceptButton.TabIndex = 8;
            this.acceptButton.Text = "&Enviar";
            this.toolTip1.SetToolTip(this.acceptButton, "Envia el archivo de incidencias.");
            this.acceptButton.UseVisualStyleBackColor = true;
            this.acceptButton.Click += new System.EventHandler(this.acceptButton_Click);
            // 
            // Label1
            // 
            this.Label1.BackColor = System.Drawing.Color.Transparent;
            this.Label1.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Label1.Location = new System.Drawing.Point(38, 31);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(149, 22);
            this.Label1.TabIndex = 7;
            this.Label1.Text = "Dirección de correo";
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.passwordTextBox.Location = new System.Drawing.Point(193, 212);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.PasswordChar = '*';
            this.passwordTextBox.Size = new System.Drawing.Size(144, 23);
            this.passwordTextBox.TabIndex = 5;
            this.toolTip1.SetToolTip(this.passwordTextBox, "Contraseña del usuario de su cuenta de correo.");
            // 
            // emailTextBox
            // 
            this.emailTextBox.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.emailTextBox.Location = new System.Drawing.Point(193, 28);
            this.emailTextBox.Name = "emailTextBox";
            this.emailTextBox.Size = new System.Drawing.Size(319, 23);
            this.emailTextBox.TabIndex = 0;
            this.toolTip1.SetToolTip(this.emailTextBox, "Cuenta de correo del usuario desde la que desea enviar el correo.\r\n(p.e.  usuario@gmail.com)");
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(38, 215);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(120, 22);
            this.label2.TabIndex = 10;
            this.label2.Text = "Contraseña";
            // 
            // serverTextBox
            // 
            this.serverTextBox.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.serverTextBox.Location = new System.Drawing.Point(193, 76);
            this.serverTextBox.Name = "serverTextBox";
            this.serverTextBox.Size = new System.Drawing.Size(319, 23);
            this.serverTextBox.TabIndex = 1;
            this.toolTip1.SetToolTip(this.serverTextBox, "Servidor de correo saliente (SMTP). \r\n(p.e.  smtp.gmail.com)");
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(38, 79);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(149, 22);
            this.label3.TabIndex = 11;
            this.label3.Text = "Servidor (SMTP)";
            // 
            // portTextBox
            // 
            this.portTextBox.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.portTextBox.Location = new System.Drawing.Point(193, 121);
            this.portTextBox.Name = "portTextBox";
            this.portTextBox.Size = new System.Drawing.Size(74, 23);
            this.portTextBox.TabIndex = 2;
            this.toolTip1.SetToolTip(this.portTextBox, "Número del puerto del servidor de salida (SMTP).\r\n(p.e.  25)");
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(38, 124);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(149, 22);
            this.label4.TabIndex = 13;
            this.label4.Text = "Puerto";
            // 
            // userTextBox
            // 
            this.userTextBox.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.userTextBox.Location = new System.Drawing.Point(193, 165);
            this.userTextBox.Name = "userTextBox";
            this.userTextBox.Size = new System.Drawing.Size(319, 23);
            this.userTextBox.TabIndex = 4;
            this.toolTip1.SetToolTip(this.userTextBox, "Nombre de usuario de su cuenta de correo.\r\n(p.e.  usuario@gmail.com)");
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(38, 168);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(149, 22);
            this.label5.TabIndex = 15;
            this.label5.Text = "Usuario";
            // 
            // testButton
            // 
            this.testButton.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.testButton.Location = new System.Drawing.Point(193, 261);
            this.testButton.Name = "testButton";
            this.testButton.Size = new System.Drawing.Size(199, 31);
            this.testButton.TabIndex = 6;
            this.testButton.Text = "&Probar configuración de correo";
            this.toolTip1.SetToolTip(this.testButton, "Envia un correo de prueba con la configuración informada.");
            this.testButton.UseVisualStyleBackColor = true;
            this.testButton.Click += new System.EventHandler(this.testButton_Click);
            // 
            // autenticationCheckBox
            // 
            this.autenticationCheckBox.AutoSize = true;
            this.autenticationCheckBox.Location = new System.Drawing.Point(293, 124);
            this.autenticationCheckBox.Name = "autenticationCheckBox";
            this.autenticationCheckBox.Size = new System.Drawing.Size(225, 18);
            this.autenticationCheckBox.TabIndex = 3;
            this.autenticationCheckBox.Text = "Requiere conexión cifrada (SSL)";
            this.toolTip1.SetToolTip(this.autenticationCheckBox, "Indica si el servidor requiere conexión cifrada (SSL).");
            this.autenticationCheckBox.UseVisualStyleBackColor = true;
            // 
            // MailConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(560, 354);
            this.Controls.Add(this.autenticationCheckBox);
            this.Controls.Add(this.testButton);
            this.Controls.Add(this.userTextBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.portTextBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.serverTextBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.emailTextBox);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.acceptButton);
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MailConfig";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Configuración de su cuenta de correo";
            this.Load += new System.EventHandler(this.MailConfig_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }

}
