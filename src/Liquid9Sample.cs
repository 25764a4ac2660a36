/// <summary>
/// Holds one center liquid cell and 22 surrounding cells, with fields named by axis offsets, plus
/// the center's integer x, y, z. Each Cell carries a type index, a liquid amount and a solid flag.
/// </summary>
public struct Liquid9Sample
{
    public struct Cell
    {
        public byte typeIdx;
        public byte amount;
        public bool isSolid;

        public bool isSolidOrFull()
        {
            // An amount of 255, the byte maximum, counts as full. A solid cell counts here
            // whatever its amount.
            return amount == 255 || isSolid;
        }

        public bool isSolidOrHasLiquid()
        {
            return amount > 0 || isSolid;
        }
    }

    public Cell yPoszPos;
    public Cell xNegyPos;
    public Cell yPos;
    public Cell xPosyPos;
    public Cell yPoszNeg;
    public Cell xNegzPos;
    public Cell zPos;
    public Cell xPoszPos;
    public Cell xNeg;
    public Cell center;
    public Cell xPos;
    public Cell xNegzNeg;
    public Cell zNeg;
    public Cell xPoszNeg;
    public Cell yNegzPos;
    public Cell xNegyNeg;
    public Cell yNeg;
    public Cell xPosyNeg;
    public Cell yNegzNeg;
    public Cell xPosyPoszPos;
    public Cell xNegyPoszPos;
    public Cell xPosyPoszNeg;
    public Cell xNegyPoszNeg;
    public int x;
    public int y;
    public int z;
}
