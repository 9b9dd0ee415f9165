/*
 * Collects recipients and attachment paths in two lists. SendMailPopup then copies them into
 * unmanaged arrays of MAPI structures, hands them to MAPISendMail with the compose dialog shown,
 * and frees the arrays in a finally block. The lists are never cleared, so a second call uses the
 * same recipients and attachments again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Sage.ClassConversion
{
	/// <summary>
	/// Abre el cliente de correo por defecto mediante Simple MAPI (MAPISendMail). Sin MAPI la
	/// llamada lanza una excepción.
	/// </summary>
	public class SendMailMapi
	{
		/// <summary>
		/// Field order and types follow the Simple MAPI MapiMessage structure. Being a class, it is
		/// passed to MAPISendMail as a pointer, and its strings go as ANSI.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private class MapiMessage
		{
			public int reserved;
			public string subject;
			public string noteText;
			public string messageType;
			public string dateReceived;
			public string conversationID;
			public int flags;
			public IntPtr originator;
			public int recipCount;
			public IntPtr recips;
			public int fileCount;
			public IntPtr files;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private class MapiRecipDesc
		{
			public int reserved;
			public int recipClass;
			public string name;
			public string address;
			public int eIDSize;
			public IntPtr entryID;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private class MapiFileDesc
		{
			public int reserved;
			public int flags;
			/// <summary>
			/// A position of -1 tells MAPI not to place the attachment inside the body text.
			/// </summary>
			public int position = -1;
			public string path;
			public string name;
			public IntPtr type;
		}

		[DllImport("MAPI32.DLL")]
		private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

		/// <summary>
		/// MAPI_TO is a recipient class and MAPI_USER_ABORT a return code; both are 1 but mean
		/// different things.
		/// </summary>
		private const int MAPI_TO = 1;
		private const int MAPI_LOGON_UI = 0x1;
		private const int MAPI_DIALOG = 0x8;
		private const int MAPI_USER_ABORT = 1;

		private readonly List<string> _attachments = new List<string>();
		private readonly List<string> _recipients = new List<string>();

		public void AddAttachment(string fileName)
		{
			_attachments.Add(fileName);
		}

		public void AddRecipientTo(string address)
		{
			_recipients.Add(address);
		}

		public void SendMailPopup(string subject, string body)
		{
			MapiMessage message = new MapiMessage { subject = subject, noteText = body };
			// Each address serves as the display name and, with the SMTP: prefix, as the address
			// MAPI resolves.
			List<object> recips = _recipients.ConvertAll<object>(a => new MapiRecipDesc { recipClass = MAPI_TO, name = a, address = "SMTP:" + a });
			List<object> files = _attachments.ConvertAll<object>(f => new MapiFileDesc { path = f, name = System.IO.Path.GetFileName(f) });
			// ToArray writes the element count straight into the message's count field, so each
			// pointer and its count always match.
			message.recips = ToArray(recips, out message.recipCount);
			message.files = ToArray(files, out message.fileCount);
			try
			{
				// No session and no parent window are given. MAPI_LOGON_UI lets MAPI ask for a
				// logon, and MAPI_DIALOG shows the compose window, where the user sends or
				// discards the mail.
				int result = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
				// A user cancelling the dialog returns MAPI_USER_ABORT, which is not treated as an
				// error.
				if (result != 0 && result != MAPI_USER_ABORT)
					throw new Exception(string.Format("Error {0} al enviar el correo mediante MAPI.", result));
			}
			finally
			{
				Free(message.recips, recips);
				Free(message.files, files);
			}
		}

		/// <summary>
		/// Lays the items out one after another in a single HGlobal block. The element size comes
		/// from the first item, which holds because each list has only one type; for example, three
		/// recipients of 40 bytes each take 120 bytes at offsets 0, 40 and 80. An empty list gives
		/// IntPtr.Zero and a count of 0.
		/// </summary>
		private static IntPtr ToArray(List<object> items, out int count)
		{
			count = items.Count;
			if (count == 0)
				return IntPtr.Zero;
			int size = Marshal.SizeOf(items[0]);
			IntPtr block = Marshal.AllocHGlobal(size * count);
			for (int i = 0; i < count; i++)
				Marshal.StructureToPtr(items[i], new IntPtr(block.ToInt64() + i * size), false);
			return block;
		}

		private static void Free(IntPtr block, List<object> items)
		{
			// Matches the empty case of ToArray, where nothing was allocated.
			if (block == IntPtr.Zero)
				return;
			// DestroyStructure releases the ANSI strings that StructureToPtr allocated for each
			// element before the block itself is freed.
			int size = Marshal.SizeOf(items[0]);
			for (int i = 0; i < items.Count; i++)
				Marshal.DestroyStructure(new IntPtr(block.ToInt64() + i * size), items[i].GetType());
			Marshal.FreeHGlobal(block);
		}
	}
}
