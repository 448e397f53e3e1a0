// Stand-in for the Unity engine (UnityEngine): Rect.
using System.Globalization;

namespace UnityEngine
{
    public struct Rect
    {
        float mX, mY, mWidth, mHeight;

        public Rect(float x, float y, float width, float height) { mX = x; mY = y; mWidth = width; mHeight = height; }

        public float x { get { return mX; } set { mX = value; } }
        public float y { get { return mY; } set { mY = value; } }
        public float width { get { return mWidth; } set { mWidth = value; } }
        public float height { get { return mHeight; } set { mHeight = value; } }
        /// <summary>
        /// The edge, min, max and center properties have no setters in this stub, unlike Unity's
        /// Rect, where each can be set.
        /// </summary>
        public float xMin { get { return mX; } }
        public float yMin { get { return mY; } }
        public float xMax { get { return mX + mWidth; } }
        public float yMax { get { return mY + mHeight; } }
        public Vector2 min { get { return new Vector2(xMin, yMin); } }
        public Vector2 max { get { return new Vector2(xMax, yMax); } }
        public Vector2 center { get { return new Vector2(mX + mWidth / 2f, mY + mHeight / 2f); } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", mX, mY, mWidth, mHeight);
        }
    }
}
