// Stand-in for the Unity engine: Rect, a 2D axis-aligned rectangle; only its size is read.
namespace UnityEngine
{
    public struct Rect
    {
        public Rect(float x, float y, float width, float height) { this.width = width; this.height = height; }

        public float width { get; }
        public float height { get; }
        public Vector2 size => new Vector2(width, height);
    }
}
