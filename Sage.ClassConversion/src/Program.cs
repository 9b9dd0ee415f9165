/*
 * Entry point: runs the setup only when no other setup session is active, and shows any exception
 * that escapes as a warning box.
 */
using System;
using System.Windows.Forms;

namespace Sage.ClassConversion
{
	internal static class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			try
			{
				if (!Sage.Engine.Application.ExistPrevInstance(Sage.Engine.Application.SessionType.Setup))
				{
					Setup.Execute(args);
				}
			}
			catch (Exception e)
			{
				string caption = "Setup";
				try
				{
					// If reading the caption throws, the empty catch keeps the "Setup" default so
					// the error box can still appear.
					caption = string.IsNullOrEmpty(Setup.Caption) ? Application.ProductName : Setup.Caption;
				}
				catch
				{
				}
				System.Windows.Forms.MessageBox.Show(Sage.ClassConversion.Tools.TraceError(e), caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
	}
}
