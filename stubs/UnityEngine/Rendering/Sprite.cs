// Stand-in for the engine's Sprite: a rectangle of a texture with its pivot, kept as data.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		[field: SerializeField] public Texture2D texture { get; private set; }
		[field: SerializeField] public Rect rect { get; private set; }
		public Rect textureRect => rect;
		[field: SerializeField] public Vector2 pivot { get; private set; }

		// The pivot is given relative to the rectangle and kept in pixels, as the engine does.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite
			{
				texture = texture,
				rect = rect,
				pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
			};
		}
	}
}
