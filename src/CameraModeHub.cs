/*
 * Activate copies the hub camera's pose into a new object and into a clone kept as the default,
 * and works out the orbit's target, distance and start angles. GetWorldTransform then recomputes
 * the pose each time it is called: it applies a pending reset, the auto-rotation and the
 * blackboard's deltas to the angles, clamps them, and places the transform on the orbit.
 * Deactivate destroys both objects, so GetWorldTransform returns null until the next Activate.
 */
using UnityEngine;

/// <summary>
/// The hub's camera: it orbits the point it looks at when the scene starts, turned by the
/// player's camera input and by the auto-rotation when idle. A forced reset brings it back to
/// where it started.
/// </summary>
public class CameraModeHub : CameraMode
{
	private GameObject m_TransformObject;
	private Transform m_CurrentTransform;
	private Transform m_DefaultTransform;

	private Vector3 m_Target;
	private float m_Distance;
	private Vector2 m_Angles;
	private Vector2 m_DefaultAngles;

	public override void Activate()
	{
		base.Activate();

		Transform hubTransform = HubCamera.Instance.transform;

		m_TransformObject = new GameObject("CameraTransform_Hub");
		m_CurrentTransform = m_TransformObject.transform;
		m_CurrentTransform.position = hubTransform.position;
		m_CurrentTransform.rotation = hubTransform.rotation;

		// The clone is made right after the pose is copied, so it holds the starting pose for
		// GetDefaultWorldTransform.
		m_DefaultTransform = (GameObject.Instantiate(m_TransformObject) as GameObject).transform;
		m_DefaultTransform.name = "CameraTransform_HubDefault";

		// The camera orbits the point in front of it at its distance from the scene's origin.
		m_Distance = Mathf.Max(hubTransform.position.magnitude, 1.0f);
		m_Target = hubTransform.position + hubTransform.forward * m_Distance;

		Vector3 euler = hubTransform.eulerAngles;
		// eulerAngles gives pitch in 0..360; above 180 it is made negative (350 becomes -10), so
		// it can be clamped against the vertical limits.
		m_DefaultAngles = new Vector2(euler.y, euler.x < 180.0f ? euler.x : euler.x - 360.0f);
		m_Angles = m_DefaultAngles;
	}

	public override void Deactivate()
	{
		Destroy();

		base.Deactivate();
	}

	public override void Destroy()
	{
		if (m_TransformObject != null)
		{
			GameObject.Destroy(m_TransformObject);
		}

		if (m_DefaultTransform != null)
		{
			GameObject.Destroy(m_DefaultTransform.gameObject);
		}

		m_TransformObject = null;
		m_CurrentTransform = null;
		m_DefaultTransform = null;
	}

	public override Transform GetWorldTransform()
	{
		if (m_CurrentTransform == null)
			return null;

		HubCamera hubCamera = HubCamera.Instance;
		BlackBoard blackBoard = Player.Instance != null ? Player.Instance.BlackBoard : null;

		if (blackBoard != null)
		{
			if (blackBoard.Desire.ForceReset)
			{
				// The flag is cleared here, so a reset acts only once.
				blackBoard.Desire.ForceReset = false;
				m_Angles = m_DefaultAngles;
			}

			// Yaw limits within 0.01 of -360 and 360 count as a free orbit; only otherwise is yaw
			// clamped.
			bool isLimitedHorizontalAngles = hubCamera.m_HorizontalAngleLimits.x - 0.01f > -360.0f || hubCamera.m_HorizontalAngleLimits.y + 0.01f < 360.0f;
			if (hubCamera.autoRotate != null)
			{
				hubCamera.autoRotate.ComputeAutoRotate(isLimitedHorizontalAngles, blackBoard, m_Angles, 1.0f);
			}

			m_Angles += new Vector2(blackBoard.Desire.HorizontalDelta, blackBoard.Desire.VerticalDelta);

			m_Angles.y = Mathf.Clamp(m_Angles.y, hubCamera.m_VerticalAngleLimits.x, hubCamera.m_VerticalAngleLimits.y);
			if (isLimitedHorizontalAngles)
			{
				m_Angles.x = Mathf.Clamp(m_Angles.x, hubCamera.m_HorizontalAngleLimits.x, hubCamera.m_HorizontalAngleLimits.y);
			}
		}

		// With angles (0, 0) the camera stands at distance behind the target along -z.
		m_CurrentTransform.position = m_Target + Quaternion.Euler(m_Angles.y, m_Angles.x, 0.0f) * Vector3.back * m_Distance;
		m_CurrentTransform.LookAt(m_Target);

		return m_CurrentTransform;
	}

	public override Transform GetDefaultWorldTransform()
	{
		return m_DefaultTransform;
	}
}
