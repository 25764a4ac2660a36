/*
 * Declares the inspector settings for the Knife/Outline post-processing effect, which the
 * post-processing stack pairs with OutlineRenderer and runs after the rest of the stack. Each
 * field is an overridable parameter with a default value, so a volume profile can override any
 * subset of them while the rest keep their defaults.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Knife.PostProcessing
{
    [Serializable]
    [PostProcess(typeof(OutlineRenderer), PostProcessEvent.AfterStack, "Knife/Outline")]
    public class Outline : PostProcessEffectSettings
    {
        [Tooltip("Outline alpha"), Range(0f, 1f)] public FloatParameter OutlineGlobalIntensity = new FloatParameter {value = 1f};
        /// <summary>
        /// Has no Range attribute, so the inspector does not clamp the thickness.
        /// </summary>
        [Tooltip("Lines thickness")] public IntParameter OutlineThickness = new IntParameter {value = 4};
        [Tooltip("Object color fill amount"), Range(0f, 1f)] public FloatParameter OutlineFillAmount = new FloatParameter {value = 0f};
        /// <summary>
        /// The Range attribute only bounds the inspector slider to 0–5000; a value assigned from
        /// code is not limited by it.
        /// </summary>
        [Tooltip("Depth threshold"), Range(0, 5000)] public FloatParameter DepthOverlap = new FloatParameter {value = 1f};
        [Tooltip("Cull outline by depth (GPU)")] public BoolParameter DepthCulling = new BoolParameter {value = true};
        [Tooltip("Invert outline culling by depth (draw not visible part of mesh if enabled)")] public BoolParameter InvertDepthCulling = new BoolParameter {value = false};
        [Tooltip("Break outline in intersections if enabled")] public BoolParameter DepthOutlineBreak = new BoolParameter {value = false};
        [Tooltip("Additional sampling for corner outlines")] public BoolParameter CornerOutlines = new BoolParameter {value = true};
        [Tooltip("Blur outlines after depth culling")] public BoolParameter BlurOutline = new BoolParameter {value = false};
        [Tooltip("Blur step amount")] public Vector2Parameter BlurScale = new Vector2Parameter {value = new Vector2(2f, 2f)};
        /// <summary>
        /// Together with BlurScale and DownsampleSize, this describes the blur pass that the
        /// BlurOutline toggle enables.
        /// </summary>
        [Tooltip("Blur iterations count")] public IntParameter Iterations = new IntParameter {value = 12};
        /// <summary>
        /// The 32–2048 range likewise only constrains editing in the inspector.
        /// </summary>
        [Tooltip("Blur textures downsampling size"), Range(32, 2048)] public IntParameter DownsampleSize = new IntParameter {value = 1024};
        [Tooltip("Overglow outline after blur"), Range(0, 10)] public FloatParameter OverGlow = new FloatParameter {value = 3f};
        [Tooltip("Hardness outline after blur"), Range(0f, 1f)] public FloatParameter Hardness = new FloatParameter {value = 0f};
    }
}
