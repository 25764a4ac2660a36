// Stand-in for the engine's physics module: there is no physics scene, so every query answers "nothing hit"; bodies and colliders keep their settings.
using System;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		/// <summary>
		/// Always null here, where Unity gives the collider hit; no query here ever hits.
		/// </summary>
		public Collider collider => null;
		public Rigidbody rigidbody => null;
		public Transform transform => null;
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;
		public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
	}

	public class Collider : Component
	{
		[field: SerializeField] public bool enabled { get; set; } = true;
		/// <summary>
		/// A zero-size box at the transform's position, where Unity gives the collider's world
		/// bounds.
		/// </summary>
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class BoxCollider : Collider
	{
		[field: SerializeField] public Vector3 center { get; set; }
		[field: SerializeField] public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);
	}

	public class MeshCollider : Collider
	{
		[field: SerializeField] public Mesh sharedMesh { get; set; }
		[field: SerializeField] public bool convex { get; set; }
	}

	// Moves by what it is given: with no colliders in the world, nothing stops it.
	public class CharacterController : Collider
	{
		[field: SerializeField] public float radius { get; set; } = 0.5f;
		[field: SerializeField] public float height { get; set; } = 2f;
		[field: SerializeField] public float stepOffset { get; set; } = 0.3f;
		[field: SerializeField] public float skinWidth { get; set; } = 0.08f;
		public Vector3 velocity { get; private set; }
		public bool isGrounded { get; private set; }

		public CollisionFlags Move(Vector3 motion)
		{
			transform.position += motion;
			float dt = Time.deltaTime;
			velocity = dt > 0f ? motion / dt : Vector3.zero;
			// Unity sets this when a move touches ground below; here it stays false after every
			// Move.
			isGrounded = false;
			return CollisionFlags.None;
		}
	}

	public class Rigidbody : Component
	{
		[field: SerializeField] public Vector3 velocity { get; set; }
		[field: SerializeField] public Vector3 angularVelocity { get; set; }
		[field: SerializeField] public float mass { get; set; } = 1f;
		[field: SerializeField] public bool isKinematic { get; set; }
		[field: SerializeField] public CollisionDetectionMode collisionDetectionMode { get; set; }
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

		// The velocity changes as the mode says; there is no simulation step to move the body.
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic)
				return;
			switch (mode)
			{
				// Applied at once, not on the next physics step: force 10 on mass 2 with
				// fixedDeltaTime 0.02 adds 0.1 to velocity.
				case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
			}
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 offset = position - explosionPosition;
			float distance = offset.magnitude;
			if (explosionRadius > 0f && distance > explosionRadius)
				return;
			// A body 3 units into a 6-unit radius gets half the force; radius 0 gives full force
			// at any distance.
			float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			Vector3 direction = distance > 0f ? offset / distance : Vector3.up;
			// Unity lowers the explosion point by upwardsModifier; here it is added to the unit
			// direction's y, which is then normalized again.
			direction.y += upwardsModifier;
			AddForce(direction.normalized * (explosionForce * falloff), mode);
		}

		/// <summary>
		/// Ignored, where Unity changes the angular velocity.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
		public void MovePosition(Vector3 position) => this.position = position;
		public void MoveRotation(Quaternion rotation) => this.rotation = rotation;
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = -5;
		const int AllLayers = -1;


		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => false;
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) { hitInfo = default; return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) { hitInfo = default; return false; }
		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => 0;
		public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => 0;
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) { hitInfo = default; return false; }
		public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => 0;
		public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => 0;
		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => false;
		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => 0;
		public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => 0;
		public static void SyncTransforms() { }
		public static void BakeMesh(int meshID, bool convex) { }
	}
}
