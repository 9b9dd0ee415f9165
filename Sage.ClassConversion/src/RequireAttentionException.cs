using System;

namespace Sage.ClassConversion
{
	/// <summary>
	/// Thrown by a page to stay where it is without any message.
	/// </summary>
	public class RequireAttentionException : Exception
	{
	}
}
