/*
 * An empty MonoBehaviour with a parameterless constructor that does nothing.
 */
using MessagePack;
using UnityEngine;

public class CubeAnalytics : MonoBehaviour
{

    public CubeAnalytics()
    {
    }

}
