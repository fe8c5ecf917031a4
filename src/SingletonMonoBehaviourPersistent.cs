using UnityEngine;

/// <summary>
/// One object of T that survives scene loads. Instance finds the object in the scene or creates
/// it on first use; a second object of T destroys itself. Subclasses hook BaseAwake and
/// BaseDestroy instead of Awake and OnDestroy.
/// </summary>
public class SingletonMonoBehaviourPersistent<T> : MonoBehaviour where T : SingletonMonoBehaviourPersistent<T>
{
	private static T m_Instance;

	public static T Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = (T)FindObjectOfType(typeof(T));
				if (m_Instance == null)
				{
					// Awake of the new component registers it.
					new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return m_Instance;
		}
	}

	void Awake()
	{
		if (m_Instance != null && m_Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		m_Instance = (T)this;
		DontDestroyOnLoad(gameObject);
		BaseAwake();
	}

	void OnDestroy()
	{
		if (m_Instance != this)
		{
			return;
		}

		BaseDestroy();
		m_Instance = null;
	}

	protected virtual void BaseAwake()
	{
	}

	protected virtual void BaseDestroy()
	{
	}
}
