/*
 * Wizard page where the user chooses among three parts: database conversion, application files and
 * the license server. Each checkbox handler writes its choice straight into Setup.DataCustom, and
 * SetActive reloads the boxes from there. WizardNext requires at least one choice and picks the
 * next page from the combination. Converting the database always forces application files on.
 */
using System;
using Sage.UI;

namespace Sage.ClassConversion
{
	public class CustomPage : WizardPage
	{
		private System.ComponentModel.IContainer components;	
		private System.Windows.Forms.Label licenseserverLabel;
		private System.Windows.Forms.Label filesapplabel;
		private System.Windows.Forms.CheckBox licenseserverCheckBox;
		private System.Windows.Forms.CheckBox filesappCheckBox;
		private System.Windows.Forms.Label installTypeLabel;
		private System.Windows.Forms.Label updateBDlabel;
		private System.Windows.Forms.CheckBox updateBDCheckBox;
		public CustomPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Rotate180FlipX is a 180° rotation plus a horizontal mirror, which together give a
			// vertical flip of the image.
			this.BackgroundImage = (System.Drawing.Image)Tools.SetBackgroundImage();
			this.BackgroundImage.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
			updateBDlabel.Text = "Convierte la base de datos a Murano.";
		}		
		private void CustomPage_Load(object sender, System.EventArgs e)
		{
		}
		private void CustomPage_SetActive(object sender, System.ComponentModel.CancelEventArgs e)
		{
			base.SetWizardButtons(WizardButtons.Back | WizardButtons.Next);
			
			// Setting Checked fires CheckedChanged only on a change, and those handlers write back
			// to DataCustom. With Database true, the first line can tick the files box too, so the
			// next line then reads Applications as true.
			updateBDCheckBox.Checked = Setup.DataCustom.Database;
			filesappCheckBox.Checked = Setup.DataCustom.Applications;
			licenseserverCheckBox.Checked = Setup.DataCustom.License;

			if (Setup.Converted)
			{
				// In the only-convert and only-license modes the choices are fixed, so all three
				// boxes are locked.
				if (Setup.OnlyConvertDatabases || Setup.OnlyInstallLicenseServer)
				{
					updateBDCheckBox.Enabled = false;
					filesappCheckBox.Enabled = false;
					licenseserverCheckBox.Enabled = false;
				}
			}
		}
		private void CustomPage_WizardBack(object sender, Sage.UI.WizardPageEventArgs e)
		{
		}
		private void CustomPage_WizardNext(object sender, Sage.UI.WizardPageEventArgs e)
		{
			// The checkbox states and DataCustom stay equal through the handlers, so this test and
			// the following ones agree.
			if (!updateBDCheckBox.Checked && !filesappCheckBox.Checked
				&& !licenseserverCheckBox.Checked)
			{
				System.Windows.Forms.MessageBox.Show("No ha seleccionado ningún elemento a instalar.",
					Setup.Caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
				e.Cancel = true;
				return;
			}

			// License server alone needs no path or server pages, so the wizard jumps straight to
			// LicensePage.
			if (!Setup.DataCustom.Database && !Setup.DataCustom.Applications && Setup.DataCustom.License)
			{
				e.NewPage = "LicensePage";
				return;
			}

			SetupWizard setupWizard = (SetupWizard)ParentForm;
			PathPage pathPage = (PathPage)setupWizard.Page("PathPage");
			// PathPage is skipped only if it was never shown and needs nothing. Applications alone
			// then go to ServerPage, or to LicensePage if ServerPage can also be skipped; other
			// combinations go to ServerPage. Otherwise NewPage is left as it came.
			if ((!pathPage.Shown) && (!pathPage.RequireAttention()))
			{
				if (!Setup.DataCustom.Database && Setup.DataCustom.Applications && !Setup.DataCustom.License)
				{
					ServerPage serverPage = (ServerPage)setupWizard.Page("ServerPage");
					if ((!serverPage.Shown) && (!serverPage.RequireAttention()))
					{
						e.NewPage = "LicensePage";
						return;
					} 
					else
					{
						e.NewPage = "ServerPage";
						return;
					}
				}
				else
					e.NewPage = "ServerPage";
			}
		}
		private void updateBDCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			Setup.DataCustom.Database = updateBDCheckBox.Checked;

			// Ticking the database also ticks application files, except in the only-convert mode.
			if (!Setup.OnlyConvertDatabases && Setup.DataCustom.Database && !filesappCheckBox.Checked)
			{
				filesappCheckBox.Checked = true;
			}
		}
		private void filesappCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Setting Checked back to true re-enters this handler, which then passes the check and
			// stores Applications as true.
			if (Setup.DataCustom.Database && !filesappCheckBox.Checked)
			{
				System.Windows.Forms.MessageBox.Show("No se permite convertir una base de datos sin instalar los archivos de aplicación.", 
					 Setup.Caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);

				filesappCheckBox.Checked = true;
			}

			Setup.DataCustom.Applications = filesappCheckBox.Checked;
		}
		private void licenseserverCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			Setup.DataCustom.License = licenseserverCheckBox.Checked;
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}			
		
		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.licenseserverLabel = new System.Windows.Forms.Label();
			this.filesapplabel = new System.Windows.Forms.Label();
			this.licenseserverCheckBox = new System.Windows.Forms.CheckBox();
			this.filesappCheckBox = new System.Windows.Forms.CheckBox();
			this.installTypeLabel = new System.Windows.Forms.Label();
			this.updateBDlabel = new System.Windows.Forms.Label();
			this.updateBDCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// licenseserverLabel
			// 
			this.licenseserverLabel.BackColor = System.Drawing.Color.Transparent;
			this.licenseserverLabel.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.licenseserverLabel.Location = new System.Drawing.Point(91, 286);
			this.licenseserverLabel.Name = "licenseserverLabel";
			this.licenseserverLabel.Size = new System.Drawing.Size(464, 32);
			this.licenseserverLabel.TabIndex = 6;
			this.licenseserverLabel.Text = "Instala el servidor de licencias de la aplicación.";
			// 
			// filesapplabel
			// 
			this.filesapplabel.BackColor = System.Drawing.Color.Transparent;
			this.filesapplabel.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.filesapplabel.Location = new System.Drawing.Point(91, 202);
			this.filesapplabel.Name = "filesapplabel";
			this.filesapplabel.Size = new System.Drawing.Size(464, 32);
			this.filesapplabel.TabIndex = 4;
			this.filesapplabel.Text = "Instala los archivos de la aplicación.";
			// 
			// licenseserverCheckBox
			// 
			this.licenseserverCheckBox.AutoSize = true;
			this.licenseserverCheckBox.BackColor = System.Drawing.Color.Transparent;
			this.licenseserverCheckBox.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.licenseserverCheckBox.Location = new System.Drawing.Point(68, 263);
			this.licenseserverCheckBox.Name = "licenseserverCheckBox";
			this.licenseserverCheckBox.Size = new System.Drawing.Size(168, 20);
			this.licenseserverCheckBox.TabIndex = 5;
			this.licenseserverCheckBox.Text = "&Servidor de licencias.";
			this.licenseserverCheckBox.UseVisualStyleBackColor = false;
			this.licenseserverCheckBox.CheckedChanged += new System.EventHandler(this.licenseserverCheckBox_CheckedChanged);
			// 
			// filesappCheckBox
			// 
			this.filesappCheckBox.AutoSize = true;
			this.filesappCheckBox.BackColor = System.Drawing.Color.Transparent;
			this.filesappCheckBox.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.filesappCheckBox.Location = new System.Drawing.Point(68, 179);
			this.filesappCheckBox.Name = "filesappCheckBox";
			this.filesappCheckBox.Size = new System.Drawing.Size(195, 20);
			this.filesappCheckBox.TabIndex = 3;
			this.filesappCheckBox.Text = "A&rchivos de la aplicación.";
			this.filesappCheckBox.UseVisualStyleBackColor = false;
			this.filesappCheckBox.CheckedChanged += new System.EventHandler(this.filesappCheckBox_CheckedChanged);
			// 
			// installTypeLabel
			// 
			this.installTypeLabel.AutoSize = true;
			this.installTypeLabel.BackColor = System.Drawing.Color.Transparent;
			this.installTypeLabel.Font = new System.Drawing.Font("Verdana", 11F);
			this.installTypeLabel.Location = new System.Drawing.Point(25, 46);
			this.installTypeLabel.Name = "installTypeLabel";
			this.installTypeLabel.Size = new System.Drawing.Size(161, 18);
			this.installTypeLabel.TabIndex = 0;
			this.installTypeLabel.Text = "¿Qué desea instalar?";
			// 
			// updateBDlabel
			// 
			this.updateBDlabel.BackColor = System.Drawing.Color.Transparent;
			this.updateBDlabel.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.updateBDlabel.Location = new System.Drawing.Point(91, 119);
			this.updateBDlabel.Name = "updateBDlabel";
			this.updateBDlabel.Size = new System.Drawing.Size(464, 32);
			this.updateBDlabel.TabIndex = 2;
			this.updateBDlabel.Text = "Convierte la base de datos a Murano.";
			// 
			// updateBDCheckBox
			// 
			this.updateBDCheckBox.AutoSize = true;
			this.updateBDCheckBox.BackColor = System.Drawing.Color.Transparent;
			this.updateBDCheckBox.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.updateBDCheckBox.Location = new System.Drawing.Point(68, 96);
			this.updateBDCheckBox.Name = "updateBDCheckBox";
			this.updateBDCheckBox.Size = new System.Drawing.Size(121, 20);
			this.updateBDCheckBox.TabIndex = 1;
			this.updateBDCheckBox.Text = "&Base de datos";
			this.updateBDCheckBox.UseVisualStyleBackColor = false;
			this.updateBDCheckBox.CheckedChanged += new System.EventHandler(this.updateBDCheckBox_CheckedChanged);
			// 
			// CustomPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.updateBDlabel);
			this.Controls.Add(this.updateBDCheckBox);
			this.Controls.Add(this.installTypeLabel);
			this.Controls.Add(this.licenseserverLabel);
			this.Controls.Add(this.filesapplabel);
			this.Controls.Add(this.licenseserverCheckBox);
			this.Controls.Add(this.filesappCheckBox);
			this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "CustomPage";
			this.Load += new System.EventHandler(this.CustomPage_Load);
			this.WizardBack += new Sage.UI.WizardPageEventHandler(this.CustomPage_WizardBack);
			this.SetActive += new System.ComponentModel.CancelEventHandler(this.CustomPage_SetActive);
			this.WizardNext += new Sage.UI.WizardPageEventHandler(this.CustomPage_WizardNext);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion		
	}
}
