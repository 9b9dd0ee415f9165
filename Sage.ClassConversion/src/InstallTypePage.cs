/*
 * Keeps three radio buttons and the static Setup.InstallType in step. When the page becomes
 * active, the buttons are set from the stored value, every later click writes the checked button's
 * value back, and Next reads that same value to pick the following page. Because Setup.InstallType
 * is static, the choice survives leaving and re-entering the page, and other pages can read it.
 */
using System;
using Sage.UI;

namespace Sage.ClassConversion
{
	/// <summary>
	/// Wizard page where the user picks the installation type (server, client or custom); the
	/// choice lives in Setup.InstallType. Custom goes on to CustomPage, the others to PathPage.
	/// </summary>
	public class InstallTypePage : WizardPage
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label installTypeLabel;
		private System.Windows.Forms.RadioButton serverRadioButton;
		private System.Windows.Forms.Label serverLabel;
		private System.Windows.Forms.RadioButton clientRadioButton;
		private System.Windows.Forms.Label clientLabel;
		private System.Windows.Forms.RadioButton customRadioButton;
		private System.Windows.Forms.Label customLabel;
		public InstallTypePage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The image from Tools.SetBackgroundImage is then flipped in place; Rotate180FlipX
			// gives the same result as a top-to-bottom flip.
			this.BackgroundImage = (System.Drawing.Image)Tools.SetBackgroundImage();
			this.BackgroundImage.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
		}
		private void InstallTypePage_SetActive(object sender, System.ComponentModel.CancelEventArgs e)
		{
			base.SetWizardButtons(WizardButtons.Back | WizardButtons.Next);

			// Each assignment can raise CheckedChanged. The button matching the stored value is
			// the one set to true, so the handler writes back the same value. If the stored value
			// is none of the three, all buttons end up unchecked.
			serverRadioButton.Checked = Setup.InstallType == Setup.InstallTypeEnum.Server;
			clientRadioButton.Checked = Setup.InstallType == Setup.InstallTypeEnum.Client;
			customRadioButton.Checked = Setup.InstallType == Setup.InstallTypeEnum.Custom;
		}
		private void InstallTypePage_WizardNext(object sender, Sage.UI.WizardPageEventArgs e)
		{
			// Only Custom leads to CustomPage; Server, Client or any other value goes to PathPage.
			e.NewPage = Setup.InstallType == Setup.InstallTypeEnum.Custom ? "CustomPage" : "PathPage";
		}
		/// <summary>
		/// All three buttons share this handler, so it also runs for the button being unchecked;
		/// when no button is checked, the stored value is left unchanged.
		/// </summary>
		private void installTypeRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			if (serverRadioButton.Checked)
				Setup.InstallType = Setup.InstallTypeEnum.Server;
			else if (clientRadioButton.Checked)
				Setup.InstallType = Setup.InstallTypeEnum.Client;
			else if (customRadioButton.Checked)
				Setup.InstallType = Setup.InstallTypeEnum.Custom;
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
			this.installTypeLabel = new System.Windows.Forms.Label();
			this.serverRadioButton = new System.Windows.Forms.RadioButton();
			this.serverLabel = new System.Windows.Forms.Label();
			this.clientRadioButton = new System.Windows.Forms.RadioButton();
			this.clientLabel = new System.Windows.Forms.Label();
			this.customRadioButton = new System.Windows.Forms.RadioButton();
			this.customLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// installTypeLabel
			// 
			this.installTypeLabel.AutoSize = true;
			this.installTypeLabel.BackColor = System.Drawing.Color.Transparent;
			this.installTypeLabel.Font = new System.Drawing.Font("Verdana", 11F);
			this.installTypeLabel.Location = new System.Drawing.Point(25, 46);
			this.installTypeLabel.Name = "installTypeLabel";
			this.installTypeLabel.Size = new System.Drawing.Size(232, 18);
			this.installTypeLabel.TabIndex = 0;
			this.installTypeLabel.Text = "Seleccione el tipo de instalación";
			// 
			// serverRadioButton
			// 
			this.serverRadioButton.AutoSize = true;
			this.serverRadioButton.BackColor = System.Drawing.Color.Transparent;
			this.serverRadioButton.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.serverRadioButton.Location = new System.Drawing.Point(68, 96);
			this.serverRadioButton.Name = "serverRadioButton";
			this.serverRadioButton.Size = new System.Drawing.Size(80, 20);
			this.serverRadioButton.TabIndex = 1;
			this.serverRadioButton.Text = "&Servidor";
			this.serverRadioButton.UseVisualStyleBackColor = false;
			this.serverRadioButton.CheckedChanged += new System.EventHandler(this.installTypeRadioButton_CheckedChanged);
			// 
			// serverLabel
			// 
			this.serverLabel.BackColor = System.Drawing.Color.Transparent;
			this.serverLabel.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.serverLabel.Location = new System.Drawing.Point(91, 119);
			this.serverLabel.Name = "serverLabel";
			this.serverLabel.Size = new System.Drawing.Size(464, 32);
			this.serverLabel.TabIndex = 2;
			this.serverLabel.Text = "Convierte la base de datos e instala los archivos de la aplicación.";
			// 
			// clientRadioButton
			// 
			this.clientRadioButton.AutoSize = true;
			this.clientRadioButton.BackColor = System.Drawing.Color.Transparent;
			this.clientRadioButton.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.clientRadioButton.Location = new System.Drawing.Point(68, 179);
			this.clientRadioButton.Name = "clientRadioButton";
			this.clientRadioButton.Size = new System.Drawing.Size(72, 20);
			this.clientRadioButton.TabIndex = 3;
			this.clientRadioButton.Text = "&Cliente";
			this.clientRadioButton.UseVisualStyleBackColor = false;
			this.clientRadioButton.CheckedChanged += new System.EventHandler(this.installTypeRadioButton_CheckedChanged);
			// 
			// clientLabel
			// 
			this.clientLabel.BackColor = System.Drawing.Color.Transparent;
			this.clientLabel.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.clientLabel.Location = new System.Drawing.Point(91, 202);
			this.clientLabel.Name = "clientLabel";
			this.clientLabel.Size = new System.Drawing.Size(464, 32);
			this.clientLabel.TabIndex = 4;
			this.clientLabel.Text = "Instala los archivos de la aplicación en este equipo.";
			// 
			// customRadioButton
			// 
			this.customRadioButton.AutoSize = true;
			this.customRadioButton.BackColor = System.Drawing.Color.Transparent;
			this.customRadioButton.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.customRadioButton.Location = new System.Drawing.Point(68, 263);
			this.customRadioButton.Name = "customRadioButton";
			this.customRadioButton.Size = new System.Drawing.Size(120, 20);
			this.customRadioButton.TabIndex = 5;
			this.customRadioButton.Text = "&Personalizada";
			this.customRadioButton.UseVisualStyleBackColor = false;
			this.customRadioButton.CheckedChanged += new System.EventHandler(this.installTypeRadioButton_CheckedChanged);
			// 
			// customLabel
			// 
			this.customLabel.BackColor = System.Drawing.Color.Transparent;
			this.customLabel.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.customLabel.Location = new System.Drawing.Point(91, 286);
			this.customLabel.Name = "customLabel";
			this.customLabel.Size = new System.Drawing.Size(464, 32);
			this.customLabel.TabIndex = 6;
			this.customLabel.Text = "Permite elegir qué se instala.";
			// 
			// InstallTypePage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.installTypeLabel);
			this.Controls.Add(this.serverRadioButton);
			this.Controls.Add(this.serverLabel);
			this.Controls.Add(this.clientRadioButton);
			this.Controls.Add(this.clientLabel);
			this.Controls.Add(this.customRadioButton);
			this.Controls.Add(this.customLabel);
			this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "InstallTypePage";
			this.SetActive += new System.ComponentModel.CancelEventHandler(this.InstallTypePage_SetActive);
			this.WizardNext += new Sage.UI.WizardPageEventHandler(this.InstallTypePage_WizardNext);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
