/*
 * Hosts the installer's pages in a fixed order and handles the window-level events around them.
 * Page finds a page by name and is what the close and move handlers use to reach ProgressPage. On
 * load, the title is built from Setup's caption plus certification markers. Closing is
 * intercepted: while the progress page is visible, the close is blocked and turned into that
 * page's own cancel handling; otherwise the user is asked to confirm unless Setup.Finish is set.
 * Moving the form keeps Setup.WaitingForm centred over the progress page.
 */
using System;
using System.Windows.Forms;
using Sage.UI;
using System.Reflection;
using System.ComponentModel;
using System.Drawing;

namespace Sage.ClassConversion
{
    #region SetupWizard
    public partial class SetupWizard : FormWizard
    {
        /// <summary>
        /// The order of Pages.Add is the order the wizard shows the pages; later lookups depend on
        /// each page's Name, e.g. "ProgressPage".
        /// </summary>
        public SetupWizard()
    {
        InitializeComponent();

        // Pages
        Pages.Add(new PrevPage());
        Pages.Add(new CLUFPage());
        Pages.Add(new InstallTypePage());
        Pages.Add(new CustomPage());
        Pages.Add(new PathPage());
        Pages.Add(new ServerPage());
        Pages.Add(new LicensePage());
        Pages.Add(new ProgressPage());
        Pages.Add(new ResultPage());
    }

    /// <summary>
    /// Linear scan with a case-insensitive name compare; returns the first match, or null when no
    /// page has that name.
    /// </summary>
    public WizardPage Page(string name)
    {
        foreach (WizardPage w in Pages)
        {
            if (string.Compare(w.Name, name, true) == 0)
            {
                return w;
            }
        }
        return null;
    }

    private void SetupWizard_Load(object sender, EventArgs e)
    {
        Text = Setup.Caption;
        // Markers are added only when QA detail text exists: " - Certificado QA" when
        // CertifiedDetail is empty, " - Certificado QA+" otherwise.
        if (!string.IsNullOrEmpty(Setup.CertifiedDetailQA))
        {
            if (string.IsNullOrEmpty(Setup.CertifiedDetail))
            {
                Text += " - Certificado QA";
            }
            else
            {
                Text += " - Certificado QA+";
            }

            // Expiry suffix: both certifications expired gives "(caducados)", only QA gives
            // "(caducado)", only the other gives "(caducado+)". E.g. CertifiedDetailQA "x",
            // CertifiedDetail "", CertifiedQA false yields "<Caption> - Certificado QA
            // (caducado)".
            if (Setup.CertifiedQA == false && !string.IsNullOrEmpty(Setup.CertifiedDetailQA) &&
                Setup.Certified == false && !string.IsNullOrEmpty(Setup.CertifiedDetail))
            {
                Text += " (caducados)";
            }
            else if (Setup.CertifiedQA == false && !string.IsNullOrEmpty(Setup.CertifiedDetailQA))
            {
                Text += " (caducado)";
            }
            else if (Setup.Certified == false && !string.IsNullOrEmpty(Setup.CertifiedDetail))
            {
                Text += " (caducado+)";
            }
        }
    }

    private void SetupWizard_FormClosing(object sender, FormClosingEventArgs e)
    {
        ProgressPage MyPage = (ProgressPage)Page("ProgressPage");
        if (MyPage != null && MyPage.Visible == true)
        {
            // Cancelación en progreso
            MethodInfo ProgressPage_WizardCancel = MyPage.GetType().GetMethod("ProgressPage_WizardCancel",
                BindingFlags.NonPublic | BindingFlags.Instance);
            // The private cancel handler is called with a null sender and a fresh CancelEventArgs,
            // whose result is not read; if the handler is not found, only the CancelInstall flag
            // is raised.
            if (ProgressPage_WizardCancel != null)
            {
                CancelEventArgs ev = new CancelEventArgs();
                ProgressPage_WizardCancel.Invoke(MyPage, new object[] { null, ev });
            }
            else
            {
                Setup.CancelInstall = true;
            }
            // The window is never closed while the progress page is showing.
            e.Cancel = true;
        }
        else if (!Setup.Finish)
        {
            // Answering No keeps the form open; answering Yes after a cancellation also logs it.
            if (MessageBox.Show("¿Desea salir de la instalación?", Text, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) != DialogResult.Yes)
            {
                e.Cancel = true;
            }
            else if (Setup.CancelInstall == true)
            {
                StackErrorCollection.AddInformation(Setup.InstallProcessEnum.Install, "El usuario ha cancelado la instalación.");
            }
        }
        else if (Setup.CancelInstall == true)
        {
            StackErrorCollection.AddInformation(Setup.InstallProcessEnum.Install, "El usuario ha cancelado la instalación.");
        }
    }

        protected override void OnMove(EventArgs e)
        {
            try
            {
                if (!object.ReferenceEquals(Setup.WaitingForm, null))
                {
                    // The waiting form is centred on the progress page, e.g. a 600-wide page and a
                    // 300-wide waiting form give an X offset of 150. A missing page or any other
                    // error is swallowed, and base.OnMove still runs.
                    ProgressPage p = (ProgressPage)this.Page("ProgressPage");
                    WaitingForm WaitingForm = Setup.WaitingForm;
                    Point l = PointToScreen(p.Location);
                    WaitingForm.Location = new Point(l.X + (p.Width - WaitingForm.Width) / 2, l.Y + (p.Height - WaitingForm.Height) / 2);

                    WaitingForm.Show();
                }
            }
            catch { }
            base.OnMove(e);
        }
    }
    #endregion
}
