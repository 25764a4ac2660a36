/*
 * Fills an ellipsoid of cube prefabs around this object in Start, with a randomly ragged outer
 * layer.
 */
using UnityEngine;
public class OreVoxelVein : MonoBehaviour
{
    public GameObject prefabCube;

    void Start()
    {
        Vector3Int checkCubeCount = new Vector3Int(3, 2, 9);
        Vector3Int offset = Vector3Int.zero;

        for (int x = -checkCubeCount.x; x <= checkCubeCount.x; x++)
        {
            for (int y = -checkCubeCount.y; y <= checkCubeCount.y; y++)
            {
                for (int z = -checkCubeCount.z; z <= checkCubeCount.z; z++)
                {
                    float distRatioX = ((float)x / checkCubeCount.x);

                    float distRatioY = ((float)y / checkCubeCount.y);

                    float distRatioZ = ((float)z / checkCubeCount.z);

                    // Normalized ellipsoid test with semi-axes of 3, 2 and 9 cells.
                    bool position = distRatioX * distRatioX + distRatioY * distRatioY + distRatioZ * distRatioZ <= 1.0f;

                    if (!position)
                    {
                        continue;
                    }

                    // Cells on an axis limit are dropped, so only x from -2 to 2, y from -1 to 1
                    // and z from -8 to 8 remain.
                    if (Mathf.Abs(x) == checkCubeCount.x ||
                        Mathf.Abs(y) == checkCubeCount.y ||
                        Mathf.Abs(z) == checkCubeCount.z)
                    {
                        continue;
                    }

                    // Outer cells beyond 0.8 are kept half the time, e.g. (2, 1, 4) gives 0.44 +
                    // 0.25 + 0.20 = 0.89 and may vanish, while (2, 1, 0) at 0.69 always stays.
                    if (distRatioX * distRatioX + distRatioY * distRatioY + distRatioZ * distRatioZ > 0.8f && Random.Range(0,2) == 0)
                    {
                        continue;
                    }

                    // Parented to this object, then placed at its cell in local space.
                    GameObject newCube = Instantiate(prefabCube, transform, true);
                    newCube.transform.localPosition = new Vector3(x, y, z);
                }
            }
        }
    }
}
