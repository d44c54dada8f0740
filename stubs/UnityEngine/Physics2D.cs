// Stand-in for the Unity engine: plain 2D physics (bodies moved by their velocities, circle overlaps sent
// as trigger/collision messages) and a 3D Rigidbody moved the same way.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		public static bool autoSimulation = true;

		static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
			if (ignore) ignoredLayers.Add(key); else ignoredLayers.Remove(key);
		}

		internal static void Reset()
		{
			autoSimulation = true;
			ignoredLayers.Clear();
			touching.Clear();
		}

		internal static void Step(float dt)
		{
			if (!autoSimulation) return;
			foreach (var body in Engine.Live<Rigidbody2D>())
				if (body.gameObject.activeInHierarchy) body.Move(dt);
			foreach (var body in Engine.Live<Rigidbody>())
				if (body.gameObject.activeInHierarchy) body.transform.position += body.velocity * dt;

			var colliders = new List<CircleCollider2D>();
			foreach (var c in Engine.Live<CircleCollider2D>())
				if (c.enabled && c.gameObject.activeInHierarchy) colliders.Add(c);

			var now = new HashSet<(Collider2D, Collider2D)>();
			var messages = new List<(GameObject, string, object)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					CircleCollider2D a = colliders[i], b = colliders[j];
					if (a.gameObject == b.gameObject) continue;
					if (a.attachedRigidbody == b.attachedRigidbody) continue; // both without a body, or one body
					int la = a.gameObject.layer, lb = b.gameObject.layer;
					if (ignoredLayers.Contains((Math.Min(la, lb), Math.Max(la, lb)))) continue;
					Vector2 ca = a.transform.position, cb = b.transform.position;
					float ra = a.worldRadius, rb = b.worldRadius;
					if ((cb - ca).magnitude >= ra + rb) continue;

					bool entered = !touching.Contains((a, b));
					now.Add((a, b));
					// Only enter and stay messages go out for triggers, and only enter for solid
					// contacts, with the overlap left in place; Unity also sends OnTriggerExit2D,
					// OnCollisionStay2D and OnCollisionExit2D and pushes dynamic bodies apart.
					if (a.isTrigger || b.isTrigger)
					{
						string message = entered ? "OnTriggerEnter2D" : "OnTriggerStay2D";
						messages.Add((a.gameObject, message, b));
						messages.Add((b.gameObject, message, a));
					}
					else if (entered)
					{
						// One contact halfway between the two circles' facing edges.
						Vector2 dir = (cb - ca).normalized;
						Vector2 point = ((ca + dir * ra) + (cb - dir * rb)) / 2f;
						messages.Add((a.gameObject, "OnCollisionEnter2D", new Collision2D(b, point)));
						messages.Add((b.gameObject, "OnCollisionEnter2D", new Collision2D(a, point)));
					}
				}
			}
			touching = now;
			foreach (var (target, message, arg) in messages)
				target.Send(message, arg);
		}
	}

	[Flags]
	public enum RigidbodyConstraints2D
	{
		None = 0,
		FreezePositionX = 1,
		FreezePositionY = 2,
		FreezeRotation = 4,
		FreezePosition = 3,
		FreezeAll = 7
	}

	public class Rigidbody2D : Component
	{
		[SerializeField] RigidbodyConstraints2D m_Constraints;

		Vector2 m_Velocity;
		float m_AngularVelocity;

		public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
		public float angularVelocity { get => m_AngularVelocity; set => m_AngularVelocity = value; } // degrees per second
		public RigidbodyConstraints2D constraints { get => m_Constraints; set => m_Constraints = value; }

		public Vector2 position
		{
			get => transform.position;
			set => transform.position = new Vector3(value.x, value.y, transform.position.z);
		}

		/// <summary>
		/// Always false in this stub; Unity returns true while a body has been put to sleep.
		/// </summary>
		public bool IsSleeping() => false;

		// Frozen axes lose their velocity, as the solver would zero it.
		internal void Move(float dt)
		{
			if ((m_Constraints & RigidbodyConstraints2D.FreezePositionX) != 0) m_Velocity.x = 0;
			if ((m_Constraints & RigidbodyConstraints2D.FreezePositionY) != 0) m_Velocity.y = 0;
			if ((m_Constraints & RigidbodyConstraints2D.FreezeRotation) != 0) m_AngularVelocity = 0;
			// Velocity alone moves the body, with no gravity, mass or drag; Unity's Rigidbody2D
			// also falls under gravity unless its gravityScale is zero.
			if (m_Velocity != Vector2.zero) transform.position += (Vector3)(m_Velocity * dt);
			if (m_AngularVelocity != 0) transform.rotation = Quaternion.AngleAxis(m_AngularVelocity * dt, new Vector3(0, 0, 1)) * transform.rotation;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }

		public bool IsSleeping() => false;
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;

		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

		public abstract Bounds bounds { get; }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal float worldRadius => radius * Math.Abs(transform.lossyScale.x);

		public override Bounds bounds
		{
			get { float r = worldRadius; return new Bounds(transform.position, new Vector3(2 * r, 2 * r, 0)); }
		}
	}

	public class Collision2D
	{
		public Collider2D collider { get; }
		public ContactPoint2D[] contacts { get; }

		internal Collision2D(Collider2D other, Vector2 point)
		{
			collider = other;
			contacts = new[] { new ContactPoint2D { point = point } };
		}
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; internal set; }
	}
}
