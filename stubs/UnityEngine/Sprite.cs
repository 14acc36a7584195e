// Stand-in for UnityEngine: Sprite, a rectangle of a texture (blank art).
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        internal Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
    }
}
