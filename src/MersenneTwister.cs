/*
 * MessagePack snapshot of generator state: the 312-entry state array and the current position.
 */
using MessagePack;

public class MersenneTwister
{
    [MessagePackObject(false)]
    public class MersenneSave
    {
        [Key(0)] public long[] MT = new long[312];
        [Key(1)] public long index;      
    }
}
