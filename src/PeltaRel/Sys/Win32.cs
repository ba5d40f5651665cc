using System;
using System.Runtime.InteropServices;
namespace PeltaRel.Sys
{
	/// <summary>
	/// Win32 API.
	/// </summary>
	public sealed class Win32
	{
		/// <summary>
		/// Plays a ding for info, exclaimation etc.
		/// </summary>  
		[DllImport("User32.dll",EntryPoint="MessageBeep",SetLastError=true)]
		public static extern bool MessageBeep(BeepType Type);
	}
}
