// Stand-in for the engine's Sprite: a rectangle of a texture with its pivot, kept as data.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		[field: SerializeField] public Texture2D texture { get; private set; }
		[field: SerializeField] public Rect rect { get; private set; }
		public Rect textureRect => rect;
		[field: SerializeField] public Vector2 pivot { get; private set; }
		[field: SerializeField] public float pixelsPerUnit { get; private set; } = 100f;
		public Bounds bounds => new Bounds(new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

		// The pivot is given relative to the rectangle and kept in pixels, as the engine does.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite
			{
				texture = texture,
				rect = rect,
				pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				pixelsPerUnit = pixelsPerUnit,
			};
		}
	}
}
