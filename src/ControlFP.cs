/*
 * Describes floating-point control-word bits as named flags and turns a raw control word into a
 * readable list of names, for example "_RC_DOWN|_RC_UP". The native controlfp_s call reads and
 * sets the word; TranslateControlBits picks out every known flag that shares a bit with it, and
 * TranslateControlBitsToString joins those names.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

public static class ControlFP
{
	/// <summary>
	/// Pairs a flag name with its bit mask; the name is only used for display.
	/// </summary>
	public struct Entry
	{
		public Entry(string _name, uint _flag)
		{
			name = _name;
			flag = _flag;
		}

		public uint flag;
		public string name;
	}

	[DllImport("FoundryNative", EntryPoint="controlfp_s")]
	public static extern int ControlFP_S(ref uint currentControl, uint newControl, uint mask);

	public static Entry _DN_FLUSH = new Entry("_DN_FLUSH", 0x01000000);
	// FPU exception mask
	public static Entry _EM_INEXACT = new Entry("_EM_INEXACT", 0x00000001);
	public static Entry _EM_UNDERFLOW = new Entry("_EM_UNDERFLOW", 0x00000002);
	public static Entry _EM_OVERFLOW = new Entry("_EM_OVERFLOW", 0x00000004);
	public static Entry _EM_ZERODIVIDE = new Entry("_EM_ZERODIVIDE", 0x00000008);
	public static Entry _EM_INVALID = new Entry("_EM_INVALID", 0x00000010);
	public static Entry _EM_DENORMAL = new Entry("_EM_DENORMAL", 0x00080000);
	// Rounding mask
	public static Entry _RC_UP = new Entry("_RC_UP", 0x00000200);
	public static Entry _RC_DOWN = new Entry("_RC_DOWN", 0x00000100);

	// Precision mask
	public static Entry _PC_53 = new Entry("_PC_53", 0x00010000);

	public static Entry _PC_24 = new Entry("_PC_24", 0x00020000);

		/// <summary>
		/// Static initializers run in text order, so this array must stay below the flag fields, or
		/// it would pick up default entries with a null name and flag 0. Entry is a struct, so the
		/// array holds copies, and later writes to the public fields do not change it.
		/// </summary>
		private static Entry[] entries = new Entry[]
	{
		_DN_FLUSH,
		_EM_INEXACT,
		_EM_UNDERFLOW,
		_EM_OVERFLOW,
		_EM_ZERODIVIDE,
		_EM_INVALID,
		_EM_DENORMAL,
		_RC_DOWN,
		_RC_UP,
		_PC_53,
		_PC_24,
	};

	/// <summary>
	/// Joins the matched names with "|" and adds no trailing separator. A word that matches no
	/// entry gives "". For 0x300 the result is "_RC_DOWN|_RC_UP", in array order.
	/// </summary>
	public static string TranslateControlBitsToString(uint controlBits)
	{
		List<Entry> entriesFromBits = TranslateControlBits(controlBits);
		string o = "";
		for (int i = 0; i < entriesFromBits.Count; i++)
		{
			o += entriesFromBits[i].name;
			if (i < entriesFromBits.Count - 1)
			{
				o += "|";
			}
		}
		return o;
	}

	public static List<Entry> TranslateControlBits(uint controlBits)
	{
		var o = new List<Entry>();
		foreach(var entry in entries)
		{
			// One shared bit is enough to match, so a multi-bit value is split into every flag it
			// overlaps. A new list is built on each call.
			if((entry.flag & controlBits) != 0)
			{
				o.Add(entry);
			}
		}
		return o;
	}
}
