/*
 * Small fixed-size window without a control box, centred on screen and owned by the form passed
 * in; its whole area is one label, set through the write-only Message property.
 */
using System;
using System.Windows.Forms;

namespace Sage.ClassConversion
{
	/// <summary>
	/// Modeless window shown while a search runs; the caller pumps messages meanwhile.
	/// </summary>
	public class ProgressForm : Form
	{
		private System.Windows.Forms.Label messageLabel;

		public ProgressForm(Form owner)
		{
			InitializeComponent();
			this.Owner = owner;
		}

		public string Message
		{
			set { messageLabel.Text = value; }
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.messageLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// messageLabel
			// 
			this.messageLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.messageLabel.Font = new System.Drawing.Font("Verdana", 9.75F);
			this.messageLabel.Name = "messageLabel";
			this.messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ProgressForm
			// 
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(300, 60);
			this.ControlBox = false;
			this.Controls.Add(this.messageLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "ProgressForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
