// Stand-in for the post-processing stack (UnityEngine.Rendering.PostProcessing): no image effect runs; volumes, profiles and effect settings keep their values.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
	public enum PostProcessEvent { BeforeTransparent = 0, BeforeStack = 1, AfterStack = 2 }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class PostProcessAttribute : Attribute
	{
		public readonly Type renderer;
		public readonly PostProcessEvent eventType;
		public readonly string menuItem;

		/// <summary>
		/// allowInSceneView is dropped in this stub; the stack keeps it in a field of the
		/// attribute.
		/// </summary>
		public PostProcessAttribute(Type renderer, PostProcessEvent eventType, string menuItem, bool allowInSceneView = true)
		{
			this.renderer = renderer;
			this.eventType = eventType;
			this.menuItem = menuItem;
		}
	}

	/// <summary>
	/// Only the value is kept here; the stack's ParameterOverride also has an overrideState flag
	/// that decides whether a volume's value is used.
	/// </summary>
	[Serializable]
	public class ParameterOverride<T>
	{
		public T value;

		public static implicit operator T(ParameterOverride<T> prop) => prop.value;
	}

	[Serializable] public sealed class FloatParameter : ParameterOverride<float> { }
	[Serializable] public sealed class IntParameter : ParameterOverride<int> { }
	[Serializable] public sealed class BoolParameter : ParameterOverride<bool> { }
	[Serializable] public sealed class ColorParameter : ParameterOverride<Color> { }
	[Serializable] public sealed class Vector2Parameter : ParameterOverride<Vector2> { }

	[Serializable]
	public class PostProcessEffectSettings : ScriptableObject
	{
		public bool active = true;
	}

	[Serializable]
	public sealed class Vignette : PostProcessEffectSettings
	{
		public FloatParameter intensity = new FloatParameter { value = 0f };
		public FloatParameter smoothness = new FloatParameter { value = 0.2f };
	}

	public sealed class PostProcessProfile : ScriptableObject
	{
		public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

		/// <summary>
		/// Any setting that is a T or derives from it matches here; the stack picks only one whose
		/// type is exactly T.
		/// </summary>
		public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
		{
			outSetting = (T)settings.Find(s => s is T);
			return outSetting != null;
		}
	}

	public sealed class PostProcessVolume : MonoBehaviour
	{
		public PostProcessProfile profile;
		public bool isGlobal;
		public float weight = 1f;
	}

	public sealed class PostProcessLayer : MonoBehaviour
	{
	}

	public sealed class PropertySheet
	{
		internal PropertySheet(Material material)
		{
			this.material = material;
		}

		public MaterialPropertyBlock properties { get; } = new MaterialPropertyBlock();
		public Material material { get; }

	}

	public sealed class PropertySheetFactory
	{
		readonly Dictionary<Shader, PropertySheet> sheets = new Dictionary<Shader, PropertySheet>();

		public PropertySheet Get(Shader shader)
		{
			if (!sheets.TryGetValue(shader, out PropertySheet sheet))
			{
				sheet = new PropertySheet(new Material(shader) { name = "PostProcess - " + shader.name });
				sheets.Add(shader, sheet);
			}
			return sheet;
		}
	}

	public sealed class PostProcessRenderContext
	{
		public CommandBuffer command { get; set; }
		public RenderTargetIdentifier source { get; set; }
		public RenderTargetIdentifier destination { get; set; }
		public PropertySheetFactory propertySheets { get; set; } = new PropertySheetFactory();
	}

	public abstract class PostProcessEffectRenderer
	{
		public virtual void Init() { }
		public abstract void Render(PostProcessRenderContext context);
	}

	public abstract class PostProcessEffectRenderer<T> : PostProcessEffectRenderer where T : PostProcessEffectSettings
	{
		public T settings { get; internal set; }
	}

	public static class RuntimeUtilities
	{
		// Records the blit on the command buffer; nothing is drawn.
		public static void BlitFullscreenTriangle(this CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination, PropertySheet propertySheet, int pass, bool clear = false)
			=> cmd.Blit(source, destination, propertySheet.material);
	}
}
