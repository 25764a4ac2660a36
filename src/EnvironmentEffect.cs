using UnityEngine;

/// <summary>
/// Scenery effect placed by the spawner; size sets the block footprint checked against terrain and
/// occupied space.
/// </summary>
public class EnvironmentEffect : MonoBehaviour
{
    //Used to determine the amount of blocks that this effect covers in the world.
    public Vector3Int size = new Vector3Int(1,1,1);
}
