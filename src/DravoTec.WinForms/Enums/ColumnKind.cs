using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// What the text provider read for a word: Numeric or Text, plus EndOfLine after the last
	/// word of a line.
	/// </summary>
	[Flags]
	public enum ColumnKind
	{
		Numeric		= 0x1,
		Text		= 0x2,
		EndOfLine	= 0x4,
	}
}
