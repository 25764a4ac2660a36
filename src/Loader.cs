/// <summary>
/// The face of the target block that a loader snaps to.
/// </summary>
public static class Loader
{
    public static class GridSnapMode
    {
        public const int XPOS = 0;
        public const int XNEG = 1;
        public const int YPOS = 2;
        public const int YNEG = 3;
        public const int ZPOS = 4;
        public const int ZNEG = 5;
    }
}
