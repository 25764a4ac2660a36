/*
 * Registers this object's renderer with OutlineRenderer as an occluder while the component is
 * enabled and unregisters it when disabled, passing the fixed-FOV flag both times.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

namespace Knife.PostProcessing
{
    [RequireComponent(typeof(Renderer))]
    public class OccluderRegister : MonoBehaviour
    {
        public Renderer CachedRenderer
        {
            get
            {
                // Looks the renderer up once and reuses it; RequireComponent ensures GetComponent
                // finds one.
                if (cachedRenderer == null)
                {
                    cachedRenderer = GetComponent<Renderer>();
                }
                return cachedRenderer;
            }
        }

        public bool useFixedFovProjectionMatrix;
        private Renderer cachedRenderer;


        private void OnEnable()
        {
            OutlineRenderer.AddOccluder(CachedRenderer, useFixedFovProjectionMatrix);
        }

        private void OnDisable()
        {
            OutlineRenderer.RemoveOccluder(CachedRenderer, useFixedFovProjectionMatrix);
        }
    }
}
