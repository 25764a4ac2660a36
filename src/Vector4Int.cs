/*
 * Plain mutable struct of four int components, all set together by its constructor.
 */
using System.Runtime.CompilerServices;

public struct Vector4Int
{
    public int x;
    public int y;
    public int z;
    public int w;

    public Vector4Int(int _x, int _y, int _z, int _w)
    {
        x = _x;
        y = _y;
        z = _z;
        w = _w;
    }
}
