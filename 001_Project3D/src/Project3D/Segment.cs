/*
 * Serializable geometry values for collision tests. Segment2 and Segment3 each store a start point
 * s and a direction v, with the end at s + v. Box stores a centre and a half-size, and
 * Segment2.GetHit is the one-sided crossing test the wall code builds on.
 */
using UnityEngine;
using System;

namespace Project3D
{
	[Serializable]
	public struct Segment2
	{
		public Vector2 s;
		public Vector2 v;

		public Segment2( Vector2 s, Vector2 v )
		{
			this.s = s;
			this.v = v;
		}

		public Vector2 e { get { return s + v; } }

		public Vector2 Fraction( float t ) { return s + v * t; }

		public Vector2 normal
		{
			get
			{
				var n = new Vector2( -v.y, v.x );
				return n.normalized;
			}
		}

		public void Draw( float y )
		{
			Gizmos.DrawRay( s.YtoZ( y ), v.YtoZ( 0f ) );
		}

		/// <summary>
		/// Solves s + v*L = p.s + p.v*L2, so L is the fraction along this segment and L2 the
		/// fraction along p. t equals p.v dotted with the unnormalized normal, so parallel segments
		/// and ones moving with the normal fail with both outs left at 0. Example: s (0,0), v (2,0)
		/// and p from (1,1) along (0,-2) give t -4, L 0.5 and L2 0.5.
		/// </summary>
		public bool GetHit( Segment2 p, out float L, out float L2 )
		{
			L = 0f;
			L2 = 0f;

			var t = v.x * p.v.y - v.y * p.v.x;
			if( t >= 0 ) { return false; }

			L = ( ( p.s.x - s.x ) * p.v.y - ( p.s.y - s.y ) * p.v.x ) / t;
			L2 = ( ( p.s.x - s.x ) * v.y - ( p.s.y - s.y ) * v.x ) / t;

			if( L < 0f || L > 1f || L2 < 0f || L2 > 1f )
			{
				return false;
			}

			return true;
		}
	}

	[Serializable]
	public struct Segment3
	{
		public Vector3 s;
		public Vector3 v;

		public Segment3( Vector3 s, Vector3 v )
		{
			this.s = s;
			this.v = v;
		}

		public Segment3( Ray ray )
		{
			s = ray.origin;
			// A ray becomes a segment 1000 units long along its direction.
			v = ray.direction * 1000f;
		}

		public Vector3 e { get { return s + v; } }

		public Vector3 Fraction( float t ) { return s + v * t; }
		/// <summary>
		/// Quadratic Bézier from s to the end with point as control point: at t 0.5 it gives a
		/// quarter of each endpoint plus half of point.
		/// </summary>
		public Vector3 Fraction( float t, Vector3 point )
		{
			var a = s + ( point - s ) * t;
			var b = point + ( e - point ) * t;

			return a + ( b - a ) * t;
		}

		public static Segment3 Get( Vector3 s, Vector3 e )
		{
			return new Segment3( s, e - s );
		}

		public void Draw()
		{
			Gizmos.DrawRay( s, v );
		}
	}

	[Serializable]
	public struct Box
	{
		public Vector3 pos;
		/// <summary>
		/// Half-extent per axis, so the box spans pos - size to pos + size, which is why Draw
		/// doubles it.
		/// </summary>
		public Vector3 size;

		public Box( Vector3 pos, Vector3 size )
		{
			this.pos = pos;
			this.size = size;
		}

		public void Draw()
		{
			Gizmos.DrawWireCube( pos, size * 2 );
		}
	}
}
