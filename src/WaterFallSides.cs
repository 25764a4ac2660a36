/*
 * Bit flags, one per horizontal side, so sides combine; for example, XPos|ZNeg gives 1+8 = 9.
 */
using System;

[Flags]
internal enum WaterFallSides : byte
{
	XPos = 1,
	XNeg = 2,
	ZPos = 4,
	ZNeg = 8
}
