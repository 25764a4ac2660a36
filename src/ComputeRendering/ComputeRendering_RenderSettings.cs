/*
 * Unity component that holds one disableBatching flag, which is on by default.
 */
using UnityEngine;

namespace ComputeRendering
{
    public class ComputeRendering_RenderSettings : MonoBehaviour
    {
        public bool disableBatching = true;
    }
}
