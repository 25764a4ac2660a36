/*
 * Holds grid coordinates x, y and z together with an integer cell value.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

internal struct LiquidBevelCell
{
    public int x;

    public int y;

    public int z;

    public int cell;
}
