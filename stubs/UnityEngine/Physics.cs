// A plain stand-in of the Unity engine (not Unity's code): physics as far as the game's scripts ask, every collider being a box.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Impulse }

	public class Collider : Component
	{
		public Vector3 center, size = Vector3.one;
		public bool isTrigger;

		// The box's world bounds: its corners through the transform.
		public Bounds bounds
		{
			get
			{
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 min = Vector3.one * float.MaxValue, max = -min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 p = m.MultiplyPoint(center + Vector3.Scale(size * 0.5f, new Vector3(i & 1, (i >> 1) & 1, (i >> 2) & 1) * 2f - Vector3.one));
					for (int a = 0; a < 3; a++) { min[a] = System.Math.Min(min[a], p[a]); max[a] = System.Math.Max(max[a], p[a]); }
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);

		// Moves the transform by the motion, one axis at a time, stopping at solid colliders outside the mover.
		internal Vector3 Slide(Vector3 motion, Transform mover)
		{
			Bounds b = bounds;
			Vector3 done = Vector3.zero;
			List<Bounds> others = Physics.Solids().Where(c => !c.transform.IsChildOf(mover)).Select(c => c.bounds).ToList();
			for (int a = 0; a < 3; a++)
			{
				float d = motion[a];
				foreach (Bounds o in others)
				{
					Bounds moved = b;
					moved.center[a] += d;
					if (moved.Overlaps(o))
						d = d > 0 ? Mathf.Max(0f, o.min[a] - b.max[a]) : Mathf.Clamp(o.max[a] - b.min[a], d, 0f);
				}
				b.center[a] += d;
				done[a] = d;
			}
			mover.position += done;
			return done;
		}
	}

	public class BoxCollider : Collider { }
	public class MeshCollider : Collider { }

	public class CharacterController : Collider
	{
		public void Move(Vector3 motion) { Slide(motion, transform); }
	}

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public bool isKinematic, useGravity = true;
		public Vector3 velocity;
		bool grounded;

		public void AddForce(Vector3 force, ForceMode mode) { velocity += force / mass * (mode == ForceMode.Impulse ? 1f : Time.deltaTime); }
		public bool IsSleeping() => isKinematic || grounded && velocity.sqrMagnitude < 0.005f;

		// A free body falls and slides to rest on what it lands on.
		internal void Step(float dt)
		{
			if (isKinematic)
				return;
			if (useGravity)
				velocity += Physics.gravity * dt;
			Vector3 want = velocity * dt, done = GetComponent<Collider>().Slide(want, transform);
			grounded = done.y > want.y;
			for (int a = 0; a < 3; a++)
				if (done[a] != want[a]) velocity[a] = 0f;
			if (grounded)
				velocity = new Vector3(velocity.x * 0.8f, velocity.y, velocity.z * 0.8f);
		}

		// The body's box swept along the direction: every solid collider it meets, nearest first.
		public RaycastHit[] SweepTestAll(Vector3 direction)
		{
			Bounds b = GetComponent<Collider>().bounds;
			return Physics.Cast(b.center, direction.normalized, b.extents, float.PositiveInfinity, transform).ToArray();
		}
	}

	public class HingeJoint : Component
	{
		public Rigidbody connectedBody;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		internal static IEnumerable<Collider> Solids() => Engine.Active<Collider>().Where(c => !c.isTrigger);

		public static bool Raycast(Ray ray, float maxDistance) => Cast(ray.origin, ray.direction, Vector3.zero, maxDistance, null).Any();

		// A box of the given half size moved from the origin along the direction, against each solid box grown by that size;
	// each hit's point is the nearest point of the box met.
		internal static IEnumerable<RaycastHit> Cast(Vector3 origin, Vector3 dir, Vector3 extents, float maxDistance, Transform ignore)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Solids())
			{
				if (ignore != null && c.transform.IsChildOf(ignore))
					continue;
				Bounds o = c.bounds;
				float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
				for (int a = 0; a < 3; a++)
				{
					float min = o.min[a] - extents[a], max = o.max[a] + extents[a];
					if (Mathf.Abs(dir[a]) < 1e-6f)
					{
						if (origin[a] <= min || origin[a] >= max) exit = -1f;
						continue;
					}
					float t1 = (min - origin[a]) / dir[a], t2 = (max - origin[a]) / dir[a];
					enter = System.Math.Max(enter, System.Math.Min(t1, t2));
					exit = System.Math.Min(exit, System.Math.Max(t1, t2));
				}
				if (enter <= exit && enter >= 0f && enter <= maxDistance)
					hits.Add(new RaycastHit { collider = c, distance = enter, point = o.ClosestPoint(origin + dir * enter) });
			}
			return hits.OrderBy(h => h.distance);
		}
	}
}
