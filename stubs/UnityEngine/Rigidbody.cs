// Stand-in for Unity's Rigidbody and ForceMode (engine not available here). Physics.Step integrates it.
namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag = 0f;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic = false;
		public float maxAngularVelocity = 7f;
		/// <summary>Diagonal inertia in the body's local axes.</summary>
		public Vector3 inertiaTensor = Vector3.one;

		// Accumulated until the next step, as the engine applies forces at the simulation step.
		Vector3 m_Force;          // world, N
		Vector3 m_Acceleration;   // world, m/s^2
		Vector3 m_VelocityChange; // world, m/s
		Vector3 m_Torque;         // world, N m
		Vector3 m_AngularAcceleration;
		Vector3 m_AngularVelocityChange;
		bool m_HasMovePosition, m_HasMoveRotation;
		Vector3 m_MovePosition;
		Quaternion m_MoveRotation;

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: m_Force += force; break;
				case ForceMode.Acceleration: m_Acceleration += force; break;
				case ForceMode.Impulse: m_VelocityChange += force / mass; break;
				case ForceMode.VelocityChange: m_VelocityChange += force; break;
			}
		}
		public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force), ForceMode.Force); }

		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: m_Torque += torque; break;
				case ForceMode.Acceleration: m_AngularAcceleration += torque; break;
				case ForceMode.Impulse: m_AngularVelocityChange += ApplyInverseInertia(torque); break;
				case ForceMode.VelocityChange: m_AngularVelocityChange += torque; break;
			}
		}

		/// <summary>World torque to world angular acceleration through the local diagonal inertia.</summary>
		Vector3 ApplyInverseInertia(Vector3 torque)
		{
			Quaternion rot = transform.rotation;
			Vector3 local = Quaternion.Inverse(rot) * torque;
			local = new Vector3(
				inertiaTensor.x > 0f ? local.x / inertiaTensor.x : 0f,
				inertiaTensor.y > 0f ? local.y / inertiaTensor.y : 0f,
				inertiaTensor.z > 0f ? local.z / inertiaTensor.z : 0f);
			return rot * local;
		}

		/// <summary>One simulation step: forces, gravity, drag, then the transform moves.</summary>
		internal void Integrate(float dt)
		{
			if (isKinematic)
			{
				if (m_HasMovePosition) transform.position = m_MovePosition;
				if (m_HasMoveRotation) transform.rotation = m_MoveRotation;
				ClearAccumulators();
				return;
			}
			if (m_HasMovePosition) transform.position = m_MovePosition;
			if (m_HasMoveRotation) transform.rotation = m_MoveRotation;

			Vector3 accel = m_Acceleration + (mass > 0f ? m_Force / mass : Vector3.zero);
			if (useGravity) accel += Physics.gravity;
			velocity += accel * dt + m_VelocityChange;
			velocity *= Mathf.Max(0f, 1f - drag * dt);

			// inertiaTensor stays at one on each axis unless it is set, whereas Unity computes it
			// from the attached colliders and mass.
			Vector3 angAccel = m_AngularAcceleration + ApplyInverseInertia(m_Torque);
			angularVelocity += angAccel * dt + m_AngularVelocityChange;
			angularVelocity *= Mathf.Max(0f, 1f - angularDrag * dt);
			float w = angularVelocity.magnitude;
			if (w > maxAngularVelocity) { angularVelocity *= maxAngularVelocity / w; w = maxAngularVelocity; }
			ClearAccumulators();

			// The body moves freely, and nothing in this stub stops or bounces it on contact as
			// Unity's solver would.
			transform.position = transform.position + velocity * dt;
			if (w > 0f)
			{
				Quaternion spin = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity);
				transform.rotation = spin * transform.rotation;
			}
		}

		void ClearAccumulators()
		{
			m_Force = Vector3.zero;
			m_Acceleration = Vector3.zero;
			m_VelocityChange = Vector3.zero;
			m_Torque = Vector3.zero;
			m_AngularAcceleration = Vector3.zero;
			m_AngularVelocityChange = Vector3.zero;
			m_HasMovePosition = false;
			m_HasMoveRotation = false;
		}
	}
}
