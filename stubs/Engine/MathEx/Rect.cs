// Engine stand-in: Engine.MathEx.Rect, an axis-aligned rectangle (left, top, right, bottom).
using System;
using System.Globalization;

namespace Engine.MathEx
{
	public struct Rect
	{
		public float Left;
		public float Top;
		public float Right;
		public float Bottom;

		public Rect( Vec2 leftTop, Vec2 rightBottom )
		{
			Left = leftTop.X;
			Top = leftTop.Y;
			Right = rightBottom.X;
			Bottom = rightBottom.Y;
		}

		public Rect( float left, float top, float right, float bottom )
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		/// <summary>The side of this index: 0 Left, 1 Top, 2 Right, 3 Bottom.</summary>
		public float this[ int index ]
		{
			get { return index == 0 ? Left : index == 1 ? Top : index == 2 ? Right : Bottom; }
			set
			{
				if( index == 0 ) Left = value;
				else if( index == 1 ) Top = value;
				else if( index == 2 ) Right = value;
				else Bottom = value;
			}
		}

		public Vec2 LeftTop { get { return new Vec2( Left, Top ); } }
		public Vec2 RightBottom { get { return new Vec2( Right, Bottom ); } }
		public Vec2 RightTop { get { return new Vec2( Right, Top ); } }

		public Vec2 GetSize()
		{
			return new Vec2( Right - Left, Bottom - Top );
		}

		/// <summary>Whether the point is inside the rectangle or on its sides.</summary>
		public bool IsContainsPoint( Vec2 point )
		{
			return point.X >= Left && point.X <= Right && point.Y >= Top && point.Y <= Bottom;
		}

		public override string ToString()
		{
			return string.Format( CultureInfo.InvariantCulture, "{0} {1} {2} {3}", Left, Top, Right, Bottom );
		}
	}
}
