// Sustituto del cuadro de mensajes de excepciones (no disponible) sobre el MessageBox de Windows
// Forms: muestra los mensajes de la excepción y de sus internas; dos botones propios se muestran
// como Sí/No y vuelven como Button1/Button2.
using System;
using System.Text;
using System.Windows.Forms;

namespace Microsoft.SqlServer.MessageBox
{
	public enum ExceptionMessageBoxButtons { OK, Custom }

	public enum ExceptionMessageBoxSymbol { Question, Warning }

	public enum ExceptionMessageBoxDefaultButton { Button1, Button2 }

	public enum ExceptionMessageBoxDialogResult { None, Button1, Button2 }

	public class ExceptionMessageBox
	{
		private string[] _buttonText;

		public string Caption { get; set; }
		public Exception Message { get; set; }
		public ExceptionMessageBoxButtons Buttons { get; set; }
		public ExceptionMessageBoxSymbol Symbol { get; set; }
		public ExceptionMessageBoxDefaultButton DefaultButton { get; set; }
		public ExceptionMessageBoxDialogResult CustomDialogResult { get; private set; }

		public void SetButtonText(params string[] text)
		{
			_buttonText = text;
		}

		public DialogResult Show(IWin32Window owner)
		{
			StringBuilder text = new StringBuilder();
			for (Exception e = Message; e != null; e = e.InnerException)
				text.AppendLine(e.Message);
			bool custom = Buttons == ExceptionMessageBoxButtons.Custom;
			DialogResult result = System.Windows.Forms.MessageBox.Show(owner, text.ToString(), Caption,
				custom ? MessageBoxButtons.YesNo : MessageBoxButtons.OK,
				Symbol == ExceptionMessageBoxSymbol.Question ? MessageBoxIcon.Question : MessageBoxIcon.Warning,
				DefaultButton == ExceptionMessageBoxDefaultButton.Button2 ? MessageBoxDefaultButton.Button2 : MessageBoxDefaultButton.Button1);
			if (custom)
				CustomDialogResult = result == DialogResult.Yes ? ExceptionMessageBoxDialogResult.Button1 : ExceptionMessageBoxDialogResult.Button2;
			return result;
		}
	}
}
