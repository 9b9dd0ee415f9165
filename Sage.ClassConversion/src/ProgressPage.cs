/*
 * When the page becomes active, it disables the Back and Next buttons and queues Execute, which
 * runs the whole job and then jumps to ResultPage. During the run, Setup.ExecuteInstall receives
 * this page and can report through the write-only setters for the bar range, the bar value and the
 * labels. Cancel never closes the wizard; it only asks the user and raises Setup.CancelInstall.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Sage.UI;

namespace Sage.ClassConversion
{
	/// <summary>
	/// Wizard page that runs the conversion (Setup.ExecuteInstall) or, in a licence-server-only
	/// run, the licence server install, and then moves on to ResultPage.
	/// </summary>
	public class ProgressPage : WizardPage
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label progressTitleLabel;
		private System.Windows.Forms.Label progressLabel;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label apliProgressLabel;
		public ProgressPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Same flip as on the other wizard pages: the background is turned upside down in
			// place.
			this.BackgroundImage = (System.Drawing.Image)Tools.SetBackgroundImage();
			this.BackgroundImage.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
		}

		public long ProgressBarMaximum
		{
			set { progressBar.Maximum = (int)value; }
		}

		public long ProgressBarMinimum
		{
			set { progressBar.Minimum = (int)value; }
		}

		/// <summary>
		/// ProgressBar throws ArgumentOutOfRangeException when the value lies outside the current
		/// Minimum to Maximum range, so set the range before the value. The long is narrowed to int
		/// here, as in the range setters.
		/// </summary>
		public long ProgressBarValue
		{
			set { progressBar.Value = (int)value; }
		}

		public string ProgressLabel
		{
			set { progressLabel.Text = value; }
		}

		public string ApliProgressText
		{
			get { return apliProgressLabel.Text; }
			set { apliProgressLabel.Text = value; }
		}

		private void ProgressPage_SetActive(object sender, CancelEventArgs e)
		{
			// Nothing in this method starts the job; BeginInvoke only queues Execute to run after
			// this handler returns.
			base.SetWizardButtons(WizardButtons.None);
			// The work starts once the page has been painted.
			this.BeginInvoke(new MethodInvoker(this.Execute));
		}

		/// <summary>
		/// Runs on the UI thread through BeginInvoke, so the page stays unresponsive, and the
		/// Cancel handler can only run, while the called code lets window messages through.
		/// </summary>
		private void Execute()
		{
			// Any exception from the licence server install is swallowed, and Finish is set to
			// true regardless.
			if (Setup.OnlyInstallLicenseServer)
			{
				// ExecuteInstall has no branch for this run; the error is already in the log.
				try
				{
					Tools.InstallLicenseServer(Setup.DataLicenses.Server, Setup.DataLicenses.Port, true);
				}
				catch
				{
				}
				Setup.Finish = true;
			}
			else
			{
				// A new WaitingForm is created for every run before ExecuteInstall starts.
				Setup.WaitingForm = new WaitingForm();
				Setup.ExecuteInstall(this);
			}
			// Reached after both branches whether the work succeeded or not, as long as no
			// exception escaped ExecuteInstall.
			this.SetActivePage("ResultPage");
		}

		/// <summary>
		/// e.Cancel is always set, so the wizard never closes from here; answering Yes only sets
		/// Setup.CancelInstall.
		/// </summary>
		private void ProgressPage_WizardCancel(object sender, CancelEventArgs e)
		{
			if (MessageBox.Show("¿Desea cancelar la instalación?", Setup.Caption, MessageBoxButtons.YesNo,
				MessageBoxIcon.Question) == DialogResult.Yes)
			{
				Setup.CancelInstall = true;
			}
			e.Cancel = true;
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
			this.progressTitleLabel = new System.Windows.Forms.Label();
			this.progressLabel = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.apliProgressLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// progressTitleLabel
			// 
			this.progressTitleLabel.AutoSize = true;
			this.progressTitleLabel.BackColor = System.Drawing.Color.Transparent;
			this.progressTitleLabel.Font = new System.Drawing.Font("Verdana", 11F);
			this.progressTitleLabel.Location = new System.Drawing.Point(25, 46);
			this.progressTitleLabel.Name = "progressTitleLabel";
			this.progressTitleLabel.Size = new System.Drawing.Size(200, 18);
			this.progressTitleLabel.TabIndex = 0;
			this.progressTitleLabel.Text = "Instalando";
			// 
			// progressLabel
			// 
			this.progressLabel.BackColor = System.Drawing.Color.Transparent;
			this.progressLabel.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.progressLabel.Location = new System.Drawing.Point(43, 300);
			this.progressLabel.Name = "progressLabel";
			this.progressLabel.Size = new System.Drawing.Size(620, 32);
			this.progressLabel.TabIndex = 1;
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(43, 340);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(620, 20);
			this.progressBar.TabIndex = 2;
			// 
			// apliProgressLabel
			// 
			this.apliProgressLabel.BackColor = System.Drawing.Color.Transparent;
			this.apliProgressLabel.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.apliProgressLabel.Location = new System.Drawing.Point(43, 96);
			this.apliProgressLabel.Name = "apliProgressLabel";
			this.apliProgressLabel.Size = new System.Drawing.Size(620, 180);
			this.apliProgressLabel.TabIndex = 3;
			// 
			// ProgressPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.progressTitleLabel);
			this.Controls.Add(this.progressLabel);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.apliProgressLabel);
			this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "ProgressPage";
			this.SetActive += new System.ComponentModel.CancelEventHandler(this.ProgressPage_SetActive);
			this.WizardCancel += new System.ComponentModel.CancelEventHandler(this.ProgressPage_WizardCancel);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
