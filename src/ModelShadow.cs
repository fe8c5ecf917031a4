using UnityEngine;

/// <summary>
/// The fake ground shadow of one group of the model: a camera under this object (with a
/// ModelShadowHelper) looks down on the group from the casting distance before it is drawn, and
/// the receiver plane under the group is darkened by the shadow's lightness. With no target the
/// receiver is hidden.
/// </summary>
[AddComponentMenu("")]
public class ModelShadow : MonoBehaviour
{
	public Camera m_ShadowCamera;
	public Renderer m_Receiver;

	/// <summary>
	/// Darkness of the shadow at full strength, 0 to 1.
	/// </summary>
	public float m_Lightness = 0.5f;

	private Model m_Model;
	private Group m_Group;
	private float m_CastingDistance = 1.0f;

	/// <summary>
	/// Scales the lightness, e.g. to fade the shadow out for a flat camera.
	/// </summary>
	public float lightnessMod { get; set; }

	void Awake()
	{
		lightnessMod = 1.0f;
	}

	public void SetTarget(Model model, Group group)
	{
		m_Model = model;
		m_Group = group;

		if (m_Receiver != null)
		{
			m_Receiver.enabled = m_Model != null && m_Group != null && !m_Group.empty;
		}
	}

	public void SetCastingDistance(float distance)
	{
		m_CastingDistance = distance;
	}

	/// <summary>
	/// Aims the shadow camera down onto the group, wide enough to take it in.
	/// </summary>
	public void OnPreCull()
	{
		if (m_ShadowCamera == null || m_Model == null || m_Group == null || m_Group.empty)
			return;

		Bounds groupBounds = m_Group.bounds;

		Transform cameraTransform = m_ShadowCamera.transform;
		cameraTransform.position = groupBounds.center + Vector3.up * m_CastingDistance;
		cameraTransform.rotation = Quaternion.LookRotation(-Vector3.up, Vector3.forward);

		m_ShadowCamera.orthographic = true;
		m_ShadowCamera.orthographicSize = Mathf.Max(groupBounds.extents.x, groupBounds.extents.z);
		m_ShadowCamera.nearClipPlane = 0.01f;
		m_ShadowCamera.farClipPlane = m_CastingDistance + groupBounds.size.y;
	}

	/// <summary>
	/// Hands the shadow's strength to the receiver's material.
	/// </summary>
	public void OnPostRender()
	{
		if (m_Receiver == null || m_Receiver.sharedMaterial == null)
			return;

		Color color = m_Receiver.sharedMaterial.color;
		color.a = m_Lightness * lightnessMod;
		m_Receiver.sharedMaterial.color = color;
	}
}
