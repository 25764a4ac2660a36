// Stand-in for the engine's UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, RawImage, Text): they keep their state; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		protected Color m_Color = Color.white;
		protected Material m_Material;
		private RectTransform m_RectTransform;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public virtual bool raycastTarget { get; set; } = true;

		// a graphic without its own material draws with the default one, as the engine's do
		static Material s_DefaultGraphicMaterial;
		public static Material defaultGraphicMaterial => s_DefaultGraphicMaterial ? s_DefaultGraphicMaterial : s_DefaultGraphicMaterial = new Material((Shader)null) { name = "Default UI Material" };

		public virtual Material material
		{
			get { return m_Material ? m_Material : defaultGraphicMaterial; }
			set { m_Material = value; }
		}

		public virtual Material materialForRendering => material;

		public virtual Texture mainTexture => null;

		public RectTransform rectTransform
		{
			get
			{
				if (m_RectTransform == null)
					m_RectTransform = GetComponent<RectTransform>();
				return m_RectTransform;
			}
		}

		public virtual void SetAllDirty()
		{
		}

		// No tween runs: the state colour is drawn by nobody.
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple,
			Sliced,
			Tiled,
			Filled
		}

		private float m_FillAmount = 1f;

		public Sprite sprite { get; set; }
		public Type type { get; set; }
		public bool preserveAspect { get; set; }

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}

		public override Texture mainTexture => sprite != null ? sprite.texture : null;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }

		public override Texture mainTexture => texture;
	}

	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
	}
}
