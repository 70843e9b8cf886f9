// Stand-in for the Unity engine's Rigidbody: plain, it keeps its settings; nothing simulates it, so it
// never moves. Impulses and velocity changes do change its velocity (and angular velocity); steady
// forces and accelerations, which need the simulation's steps, change nothing.
namespace UnityEngine
{
	public partial class Rigidbody : Component
	{
		float m_Mass = 1f;

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }

		public float mass
		{
			get { return m_Mass; }
			set { m_Mass = value > 1e-7f ? value : 1e-7f; }
		}

		Vector3 position
		{
			get { return transform != null ? transform.position : Vector3.zero; }
			set { if (transform != null) { transform.position = value; } }
		}

		public Quaternion rotation
		{
			get { return transform != null ? transform.rotation : Quaternion.identity; }
			set { if (transform != null) { transform.rotation = value; } }
		}

		public void MoveRotation(Quaternion rot)
		{
			rotation = rot;
		}

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic)
			{
				return;
			}
			if (mode == ForceMode.Impulse)
			{
				velocity += force / m_Mass;
			}
			else if (mode == ForceMode.VelocityChange)
			{
				velocity += force;
			}
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			if (isKinematic)
			{
				return;
			}
			AddForce(force, mode);
			Vector3 torque = Vector3.Cross(position - this.position, force);
			AddTorque(torque, mode);
		}

		// Takes the body as a unit-inertia one: the stand-in has no shapes to work out inertia from.
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (isKinematic)
			{
				return;
			}
			if (mode == ForceMode.Impulse)
			{
				angularVelocity += torque / m_Mass;
			}
			else if (mode == ForceMode.VelocityChange)
			{
				angularVelocity += torque;
			}
		}
	}
}
