// Stand-in for the Unity engine's 2D physics: bodies that fall under gravity or move by their velocity,
// a spring joint that keeps its body hanging, axis-aligned trigger colliders and a point-test raycast.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		bool m_kinematic;
		public Vector2 velocity;
		public float mass = 1;
		public float gravityScale = 1;

		/// <summary>Turning kinematic stops the body; a kinematic body still moves by a velocity set later.</summary>
		public bool isKinematic
		{
			get { return m_kinematic; }
			set { if (value && !m_kinematic) velocity = Vector2.zero; m_kinematic = value; }
		}
		public float rotation
		{
			get { float z = transform.eulerAngles.z; return z > 180 ? z - 360 : z; }
		}
		public void MoveRotation(float angle) { transform.rotation = Quaternion.Euler(0, 0, angle); }
	}

	public class SpringJoint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
		public float distance = 1;
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		internal virtual Vector2 HalfSize { get { return Vector2.zero; } }
		internal Vector2 Center { get { return (Vector2)transform.position + new Vector2(offset.x * transform.lossyScale.x, offset.y * transform.lossyScale.y); } }
		internal bool Contains(Vector2 p)
		{
			Vector2 c = Center, h = HalfSize;
			return Math.Abs(p.x - c.x) <= h.x && Math.Abs(p.y - c.y) <= h.y;
		}
		internal bool Overlaps(Collider2D other)
		{
			Vector2 d = Center - other.Center, h = HalfSize + other.HalfSize;
			return Math.Abs(d.x) <= h.x && Math.Abs(d.y) <= h.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override Vector2 HalfSize
		{
			get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2); }
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override Vector2 HalfSize
		{
			get { Vector3 s = transform.lossyScale; float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); return new Vector2(r, r); }
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);

		/// <summary>With no direction this is a point test: the first collider under the point.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			foreach (Collider2D c in Colliders()) if (c.Contains(origin)) return new RaycastHit2D { collider = c };
			return new RaycastHit2D();
		}

		internal static List<Collider2D> Colliders()
		{
			List<Collider2D> list = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>()) if (c.enabled) list.Add(c);
			return list;
		}

		internal static void Step(float dt)
		{
			foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
			{
				if (!body.isKinematic) body.velocity += gravity * body.gravityScale * dt;
				body.transform.position += (Vector3)(body.velocity * dt);
			}
			foreach (SpringJoint2D joint in Object.FindObjectsOfType<SpringJoint2D>())
			{
				Rigidbody2D body = joint.connectedBody;
				if (!joint.enabled || body == null) continue;
				Vector3 anchor = joint.transform.position, p = body.transform.position, d = p - anchor;
				if (d.magnitude <= joint.distance) continue;
				body.transform.position = anchor + d.normalized * joint.distance;
				Rigidbody2D own = joint.rigidbody2D;
				body.velocity = new Vector2(body.velocity.x, own != null ? own.velocity.y : 0);
			}
		}
	}
}
