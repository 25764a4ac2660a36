/*
 * Keeps the rendering system's set of lights up to date. A newly created render character's
 * head-lamp fill light and spotlight are registered. On each late update the system compares the
 * current shadow-casting light with the last one it saw, unregisters the old one and registers the
 * new one. It then publishes that light's normalized forward direction as the global shader vector
 * _PrimaryLightDir.
 */
using UnityEngine;

namespace ComputeRendering
{
    public class SetupRenderingSystem : RENMETIX.SystemManager.System
    {
        int PRIMARY_LIGHT_DIR_ID = Shader.PropertyToID("_PrimaryLightDir");

        private Light shadowCastingLight = null;

        [EventHandler]
        void handle(OnClientRenderCharacterCreated evt)
        {
            var renderSystem = World.Systems.Get<RenderingSystem>();

            var headLamp = evt.renderCharacter.headLamp;

            renderSystem.RegisterLight(headLamp.fillLight);
            renderSystem.RegisterLight(headLamp.spotLight);
        }

        [EventHandler]
        void handle(OnLateUpdate evt)
        {
            updateShadowCastingLight();
        }

        void updateShadowCastingLight()
        {
            var newShadowCastingLight = CubeFactory.DayNightCycle.DayNightCycle.getShadowCastingLight();

            // Acts only when the light changes. The old light is unregistered before the new one
            // is registered, and null on either side is skipped.
            if (newShadowCastingLight != shadowCastingLight)
            {
                var renderSystem = World.Systems.Get<RenderingSystem>();

                if (shadowCastingLight != null)
                {
                    renderSystem.UnregisterLight(shadowCastingLight);
                }

                shadowCastingLight = newShadowCastingLight;

                if (newShadowCastingLight != null)
                {
                    renderSystem.RegisterLight(shadowCastingLight);
                }
            }

            // Unity's bool conversion is false both for null and for a destroyed light, so no
            // direction is set in either case.
            if (shadowCastingLight)
            {
                Shader.SetGlobalVector(PRIMARY_LIGHT_DIR_ID, shadowCastingLight.transform.forward.normalized);
            }
        }
    }
}
