/*
 * Adds this component to OutlineRenderer's static outline set in OnEnable and removes it in
 * OnDisable, so disabling the object drops its outline. The tint stays adjustable through
 * SetTintColor or the public field.
 */
using UnityEngine;

namespace Knife.PostProcessing
{
    /// <summary>
    /// Gives its renderer an outline in the tint colour while the component is enabled.
    /// </summary>
    [RequireComponent(typeof(Renderer))]
    public class OutlineRegister : MonoBehaviour
    {
        public Color OutlineTint = Color.white;

        public Renderer CachedRenderer
        {
            get
            {
                // The Renderer is looked up on the first read and then reused from the cache.
                if (cachedRenderer == null)
                {
                    cachedRenderer = GetComponent<Renderer>();
                }
                return cachedRenderer;
            }
        }

        private Renderer cachedRenderer;

        public void SetTintColor(Color color)
        {
            OutlineTint = color;
        }

        private void OnEnable()
        {
            OutlineRenderer.AddOutline(this);
        }

        private void OnDisable()
        {
            OutlineRenderer.RemoveOutline(this);
        }
    }
}
