// Stand-in for CocosSharp's value types: points, sizes, rectangles, colours and the enums the game names.
using System;

namespace CocosSharp
{
    public struct CCPoint
    {
        public float X;
        public float Y;

        public CCPoint(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    public struct CCSize
    {
        public float Width;
        public float Height;

        public CCSize(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }

    public struct CCRect
    {
        public CCPoint Origin;
        public CCSize Size;

        public CCRect(float x, float y, float width, float height)
        {
            Origin = new CCPoint(x, y);
            Size = new CCSize(width, height);
        }

        public bool ContainsPoint(CCPoint point)
        {
            return point.X >= Origin.X && point.X <= Origin.X + Size.Width &&
                   point.Y >= Origin.Y && point.Y <= Origin.Y + Size.Height;
        }
    }

    public struct CCColor3B
    {
        public byte R;
        public byte G;
        public byte B;

        public CCColor3B(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }

        public static readonly CCColor3B White = new CCColor3B(255, 255, 255);
        public static readonly CCColor3B Black = new CCColor3B(0, 0, 0);
        public static readonly CCColor3B Yellow = new CCColor3B(255, 255, 0);
    }

    public struct CCColor4B
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public CCColor4B(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public static readonly CCColor4B Transparent = new CCColor4B(0, 0, 0, 0);
        public static readonly CCColor4B Gray = new CCColor4B(166, 166, 166, 255);
        public static readonly CCColor4B Red = new CCColor4B(255, 0, 0, 255);
    }

    public struct CCBlendFunc
    {
        /// <summary>
        /// Has no blend factors here, while the library's value blends by source alpha and one
        /// minus source alpha.
        /// </summary>
        public static readonly CCBlendFunc NonPremultiplied = new CCBlendFunc();
    }

    public enum CCLabelFormat
    {
        SystemFont
    }

    public enum CCSurfaceFormat
    {
        Color
    }

    public enum CCViewResolutionPolicy
    {
        NoBorder
    }
}
