/*
 * Fixed-size window without a control box, centred on screen, showing only a fixed wait message in
 * one label.
 */
using System;
using System.Windows.Forms;

namespace Sage.ClassConversion
{
	/// <summary>
	/// Small "please wait" window that Setup keeps showing over ProgressPage during the run.
	/// </summary>
	public class WaitingForm : Form
	{
		private System.Windows.Forms.Label waitingLabel;

		public WaitingForm()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.waitingLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// waitingLabel
			// 
			this.waitingLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.waitingLabel.Font = new System.Drawing.Font("Verdana", 9.75F);
			this.waitingLabel.Name = "waitingLabel";
			this.waitingLabel.Text = "Espere, por favor...";
			this.waitingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// WaitingForm
			// 
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(260, 60);
			this.ControlBox = false;
			this.Controls.Add(this.waitingLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "WaitingForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
