namespace PeltaRel.Sys
{
	/// <summary>
	/// The sound types of MessageBeep, with their Windows values.
	/// </summary>
	public enum BeepType
	{
		SimpleBeep = -1,
		OK = 0x00,
		Question = 0x20,
		Exclamation = 0x30,
		Asterisk = 0x40,
	}
}
