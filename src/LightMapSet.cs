using UnityEngine;

/// <summary>
/// Light maps of a model part for the states of an animation: an animation event switches the
/// listed renderers to one of the light maps, and back to their own. Found under the model's
/// "_LightMaps/" node by the AnimEventListener.
/// </summary>
public class LightMapSet : MonoBehaviour
{
	private const string lightMapProperty = "_LightMap";

	public Renderer[] m_Renderers;
	public Texture[] m_LightMaps;

	private Texture[][] m_OriginalLightMaps;
	private int m_CurrentIndex = -1;

	/// <summary>
	/// Shows the light map of the given animation state on the renderers.
	/// </summary>
	public void SetAnimLightMap(int index)
	{
		if (m_LightMaps == null || index < 0 || index >= m_LightMaps.Length)
			return;

		RememberOriginals();
		m_CurrentIndex = index;
		SetLightMap(m_LightMaps[index]);
	}

	/// <summary>
	/// The renderers get their own light maps back.
	/// </summary>
	public void ResetAnimationLightMap()
	{
		if (m_OriginalLightMaps == null)
			return;

		m_CurrentIndex = -1;

		for (int i = 0; i < m_Renderers.Length; ++i)
		{
			if (m_Renderers[i] == null)
				continue;

			Material[] materials = m_Renderers[i].sharedMaterials;
			for (int j = 0; j < materials.Length && j < m_OriginalLightMaps[i].Length; ++j)
			{
				if (materials[j] != null && materials[j].HasProperty(lightMapProperty))
					materials[j].SetTexture(lightMapProperty, m_OriginalLightMaps[i][j]);
			}
		}
	}

	/// <summary>
	/// Puts the light map of the current state on the renderers again (their materials may have
	/// been rebuilt since).
	/// </summary>
	public void ApplyCurrentLightMap()
	{
		if (m_CurrentIndex >= 0)
			SetLightMap(m_LightMaps[m_CurrentIndex]);
	}

	void SetLightMap(Texture lightMap)
	{
		for (int i = 0; i < m_Renderers.Length; ++i)
		{
			if (m_Renderers[i] == null)
				continue;

			Material[] materials = m_Renderers[i].sharedMaterials;
			for (int j = 0; j < materials.Length; ++j)
			{
				if (materials[j] != null && materials[j].HasProperty(lightMapProperty))
					materials[j].SetTexture(lightMapProperty, lightMap);
			}
		}
	}

	void RememberOriginals()
	{
		if (m_OriginalLightMaps != null || m_Renderers == null)
			return;

		m_OriginalLightMaps = new Texture[m_Renderers.Length][];
		for (int i = 0; i < m_Renderers.Length; ++i)
		{
			Material[] materials = m_Renderers[i] != null ? m_Renderers[i].sharedMaterials : new Material[0];
			m_OriginalLightMaps[i] = new Texture[materials.Length];
			for (int j = 0; j < materials.Length; ++j)
			{
				if (materials[j] != null && materials[j].HasProperty(lightMapProperty))
					m_OriginalLightMaps[i][j] = materials[j].GetTexture(lightMapProperty);
			}
		}
	}
}
