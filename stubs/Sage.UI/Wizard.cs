// Sustituto del marco de asistentes Sage.UI (no disponible): un formulario con páginas y una
// barra de botones inferior, escrito a partir del uso que hacen las páginas del programa.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Sage.UI
{
	[Flags]
	public enum WizardButtons
	{
		None = 0,
		Back = 1,
		Next = 2,
		Finish = 4,
		Cancel = 8,
		Install = 16,
		Left = Back,
		Right = Next
	}

	public class WizardPageEventArgs : CancelEventArgs
	{
		public string NewPage { get; set; }
	}

	public delegate void WizardPageEventHandler(object sender, WizardPageEventArgs e);

	public class WizardPage : UserControl
	{
		public event CancelEventHandler SetActive;
		public event CancelEventHandler WizardCancel;
		public event CancelEventHandler WizardFinish;
		public event WizardPageEventHandler WizardNext;
		public event WizardPageEventHandler WizardBack;
		public event WizardPageEventHandler WizardInstall;

		public void SetWizardButtons(WizardButtons buttons)
		{
			FormWizard wizard = ParentForm as FormWizard;
			if (wizard != null)
				wizard.SetButtons(buttons);
		}

		public void SetActivePage(string name)
		{
			FormWizard wizard = ParentForm as FormWizard;
			if (wizard != null)
				wizard.ActivatePage(wizard.FindPage(name));
		}

		internal void Raise(WizardButtons button, CancelEventArgs e)
		{
			CancelEventHandler handler = button == WizardButtons.Cancel ? WizardCancel : button == WizardButtons.Finish ? WizardFinish : button == WizardButtons.None ? SetActive : null;
			WizardPageEventHandler move = button == WizardButtons.Next ? WizardNext : button == WizardButtons.Back ? WizardBack : button == WizardButtons.Install ? WizardInstall : null;
			if (handler != null)
				handler(this, e);
			if (move != null)
				move(this, (WizardPageEventArgs) e);
		}
	}

	public class FormWizard : Form
	{
		private readonly List<WizardPage> _pages = new List<WizardPage>();
		private readonly Dictionary<WizardButtons, Button> _buttons = new Dictionary<WizardButtons, Button>();
		private readonly Panel _bar = new Panel();
		private WizardPage _active;

		public FormWizard()
		{
			_bar.Dock = DockStyle.Bottom;
			_bar.Size = new Size(708, 57);
			WizardButtons[] kinds = { WizardButtons.Back, WizardButtons.Next, WizardButtons.Install, WizardButtons.Finish, WizardButtons.Cancel };
			string[] names = { "Back", "Next", "Install", "Finish", "Cancel" };
			string[] texts = { "< Atrás", "Siguiente >", "Instalar", "Finalizar", "Cancelar" };
			for (int i = 0; i < kinds.Length; i++)
			{
				WizardButtons which = kinds[i];
				Button button = new Button { Text = texts[i], Name = names[i] + "Button", Size = new Size(82, 26), Location = new Point(708 - (kinds.Length - i) * 88 - 12, 16), Visible = false };
				button.Click += (s, e) => Press(which);
				_buttons[which] = button;
				_bar.Controls.Add(button);
			}
			Controls.Add(_bar);
		}

		public List<WizardPage> Pages
		{
			get { return _pages; }
		}

		protected override void OnLoad(EventArgs e)
		{
			// El área de páginas crece hasta que caben los controles de todas ellas (otras fuentes
			// escalan las páginas).
			Size size = new Size(ClientSize.Width, ClientSize.Height - _bar.Height);
			foreach (WizardPage page in _pages)
				foreach (Control control in page.Controls)
					size = new Size(Math.Max(size.Width, control.Right + 12), Math.Max(size.Height, control.Bottom + 8));
			foreach (Button button in _buttons.Values)
				button.Left += size.Width - ClientSize.Width;
			ClientSize = new Size(size.Width, size.Height + _bar.Height);
			foreach (WizardPage page in _pages)
			{
				page.Visible = false;
				page.Location = Point.Empty;
				page.Size = size;
				Controls.Add(page);
			}
			base.OnLoad(e);
			if (_pages.Count > 0)
				ActivatePage(_pages[0]);
		}

		// Al cerrar la ventana sólo se valida el control activo, como en Windows, no todas las páginas
		public override bool ValidateChildren()
		{
			return Validate();
		}

		internal WizardPage FindPage(string name)
		{
			return _pages.Find(p => string.Compare(p.Name, name, true) == 0);
		}

		internal void SetButtons(WizardButtons buttons)
		{
			foreach (KeyValuePair<WizardButtons, Button> b in _buttons)
				b.Value.Visible = b.Value.Enabled = (buttons & b.Key) != 0;
		}

		internal void ActivatePage(WizardPage page)
		{
			if (page == null)
				return;
			if (_active != null && _active != page)
				_active.Visible = false;
			_active = page;
			page.Visible = true;
			page.Raise(WizardButtons.None, new CancelEventArgs());
		}

		private void Press(WizardButtons button)
		{
			WizardPage page = _active;
			if (page == null)
				return;
			if (button == WizardButtons.Cancel || button == WizardButtons.Finish)
			{
				CancelEventArgs e = new CancelEventArgs();
				page.Raise(button, e);
				if (!e.Cancel)
					Close();
				return;
			}
			WizardPageEventArgs args = new WizardPageEventArgs();
			page.Raise(button, args);
			if (args.Cancel)
				return;
			int index = _pages.IndexOf(page) + (button == WizardButtons.Back ? -1 : 1);
			if (args.NewPage != null)
				ActivatePage(FindPage(args.NewPage));
			else if (index >= 0 && index < _pages.Count)
				ActivatePage(_pages[index]);
		}
	}
}
