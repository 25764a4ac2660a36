/*
 * Waterfall sections stored in one byte: None 0, Bottom 1, Middle 2, Top 3.
 */
using System;

[Flags]
internal enum WaterfallSection : byte
{
	None,
	Bottom,
	Middle,
	Top
}
