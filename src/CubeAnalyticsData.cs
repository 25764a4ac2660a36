// Analytics for Cubes Learn mode content.

using MessagePack;

/// <summary>
/// MessagePack serializes the fields below by their integer keys, so each flag is identified by its
/// key rather than its name; renumbering a key changes how existing serialized data maps onto the
/// fields.
/// </summary>
[MessagePackObject]
public class CubeAnalyticsData
{

    [Key(0)] public bool lab01_built;
    [Key(1)] public bool lab02_built;
    [Key(2)] public bool lab03_built;
    [Key(3)] public bool lab04_built;
    [Key(4)] public bool lab05_built;
    [Key(5)] public bool lab06_built;

    /// <summary>
    /// Overwrites all six flags with the values from the given instance; a null argument throws
    /// before any field changes.
    /// </summary>
    public void copyFrom(CubeAnalyticsData data)
    {
        lab01_built = data.lab01_built;
        lab02_built = data.lab02_built;
        lab03_built = data.lab03_built;
        lab04_built = data.lab04_built;
        lab05_built = data.lab05_built;
        lab06_built = data.lab06_built;
    }
}
