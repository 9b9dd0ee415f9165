/*
 * Shows the licence terms in a read-only rich text box as one wizard page, and offers Next only
 * while the acceptance check box is ticked. Each time the page becomes active, it resets the
 * buttons and can pre-tick and lock the check box from Setup flags. It then replaces the resource
 * text with the EULA message from Setup.DataCfg, when one is present. Links clicked in the text
 * are handed to Process.Start.
 */
#region Using directives

using Sage.UI;
using System;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Sage.ClassConversion
{
	public class CLUFPage : Sage.UI.WizardPage
	{
		private System.ComponentModel.IContainer components;
		private RichTextBox CLUFRichTextBox;
		private Label CLUFLabel;
		private CheckBox CLUFCheckBox;

		/// <summary>
		/// Dispose del formulario para liberar recursos.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();

			base.Dispose( disposing );
		}

		#region Código generado por el Asistente para Windows Forms

		/// <summary>
		/// Método necesario para admitir el Diseñador. No se puede modificar
		/// el contenido del método con el editor de código.
		/// </summary>
		private void InitializeComponent()
		{
			  System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CLUFPage));
			this.CLUFRichTextBox = new System.Windows.Forms.RichTextBox();
			this.CLUFLabel = new System.Windows.Forms.Label();
			this.CLUFCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// CLUFRichTextBox
			// 
			this.CLUFRichTextBox.BackColor = System.Drawing.Color.White;
			this.CLUFRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.CLUFRichTextBox.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.CLUFRichTextBox.Font = new System.Drawing.Font("Verdana", 9.75F);
			this.CLUFRichTextBox.Location = new System.Drawing.Point(22, 68);
			this.CLUFRichTextBox.Name = "CLUFRichTextBox";
			this.CLUFRichTextBox.ReadOnly = true;
			this.CLUFRichTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
			this.CLUFRichTextBox.ShortcutsEnabled = false;
			this.CLUFRichTextBox.ShowSelectionMargin = true;
			this.CLUFRichTextBox.Size = new System.Drawing.Size(646, 312);
			this.CLUFRichTextBox.TabIndex = 1;
			this.CLUFRichTextBox.Text = resources.GetString("CLUFRichTextBox.Text");
			this.CLUFRichTextBox.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.CLUFRichTextBox_LinkClicked);
			// 
			// CLUFLabel
			// 
			this.CLUFLabel.AutoSize = true;
			this.CLUFLabel.BackColor = System.Drawing.Color.Transparent;
			this.CLUFLabel.Font = new System.Drawing.Font("Verdana", 11F);
			this.CLUFLabel.Location = new System.Drawing.Point(19, 33);
			this.CLUFLabel.Name = "CLUFLabel";
			this.CLUFLabel.Size = new System.Drawing.Size(266, 18);
			this.CLUFLabel.TabIndex = 0;
			this.CLUFLabel.Text = "Lea los términos de licencia de uso";
			// 
			// CLUFCheckBox
			// 
			this.CLUFCheckBox.AutoSize = true;
			this.CLUFCheckBox.BackColor = System.Drawing.Color.Transparent;
			this.CLUFCheckBox.Font = new System.Drawing.Font("Verdana", 9.75F);
			this.CLUFCheckBox.Location = new System.Drawing.Point(22, 397);
			this.CLUFCheckBox.Name = "CLUFCheckBox";
			this.CLUFCheckBox.Size = new System.Drawing.Size(233, 20);
			this.CLUFCheckBox.TabIndex = 2;
			this.CLUFCheckBox.Text = "&Acepto los términos de licencia";
			this.CLUFCheckBox.UseVisualStyleBackColor = true;
			this.CLUFCheckBox.CheckedChanged += new System.EventHandler(this.CLUFCheckBox_CheckedChanged);
			// 
			// CLUFPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.CLUFCheckBox);
			this.Controls.Add(this.CLUFLabel);
			this.Controls.Add(this.CLUFRichTextBox);
			this.Name = "CLUFPage";
			this.SetActive += new System.ComponentModel.CancelEventHandler(this.CLUFPage_SetActive);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public CLUFPage()
		{
			InitializeComponent();
			// RotateFlip changes the image in place; Rotate180FlipX gives the same result as a
			// plain vertical flip, so the background is turned upside down.
			this.BackgroundImage = Tools.SetBackgroundImage();
			this.BackgroundImage.RotateFlip(RotateFlipType.Rotate180FlipX);
		}

		private void CLUFPage_SetActive(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Runs first so the buttons match the check box on every visit. If the next block
			// ticks the box, CheckedChanged fires and calls SetButtons again, which enables Next.
			SetButtons();
			// Ya se habrá convertido la BBDD y la base de datos del LicenseServer ya estará instalada.
			if((Setup.Converted == true) && (Setup.OnlyConvertDatabases == true || Setup.OnlyInstallLicenseServer == true))
			{
				CLUFCheckBox.Enabled = false;
				CLUFCheckBox.Checked = true;
			}
			// Any exception, such as Rtf rejecting malformed RTF, is caught and ignored, so the
			// page keeps the text InitializeComponent loaded from resources.
			try
			{
				ConfigurationCfg cfg = Setup.DataCfg;
				if ((cfg != null) && (cfg.Setup != null) && (cfg.Setup.EULA != null) && (!string.IsNullOrEmpty(cfg.Setup.EULA.Message)))
				{
					string bodyText = cfg.Setup.EULA.Message.Trim();
					string prefixRTF = @"{\rtf";						
					// This is a case-sensitive test on the first five characters of the trimmed
					// message. A message shorter than five characters makes Substring throw, and
					// the empty catch leaves the resource text in place.
					if (string.Compare(bodyText.Substring(0, prefixRTF.Length), prefixRTF, false) == 0)
					{
						CLUFRichTextBox.Rtf = bodyText;					
					}
					else
					{
						CLUFRichTextBox.Text = bodyText;
					}
				}
			}
			catch
			{
			}
			
		}

		private void CLUFCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			SetButtons();
		}

		/// <summary>
		/// Back is always offered; Next is added only while the licence is accepted.
		/// </summary>
		private void SetButtons()
		{
			if(CLUFCheckBox.Checked)
			{
				this.SetWizardButtons(Sage.UI.WizardButtons.Back | Sage.UI.WizardButtons.Next);
			}
			else
			{
				this.SetWizardButtons(Sage.UI.WizardButtons.Back);
			}
		}

		private void CLUFRichTextBox_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			try
			{
				// Empty link text is ignored, and any failure to start the link is swallowed.
				if (!string.IsNullOrEmpty(e.LinkText))
					System.Diagnostics.Process.Start(e.LinkText);
			}
			catch
			{
			}
		}
	}
}
