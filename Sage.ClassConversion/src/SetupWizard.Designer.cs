using Sage.UI;
using System.Windows.Forms;
using System;

namespace Sage.ClassConversion
{
    #region SetupWizard
    public partial class SetupWizard : FormWizard
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(708, 482);
            this.DoubleBuffered = true;
            this.Name = "SetupWizard";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Instalación de ";
            this.Load += new EventHandler(SetupWizard_Load);
            this.FormClosing += new FormClosingEventHandler(SetupWizard_FormClosing);
            this.ResumeLayout(false);
        }
    }
    #endregion
}
