using UnityEngine;

public class SocialClub : MonoBehaviour
{
	void Awake()
	{
		// Deactivate for public
		gameObject.SetActive(false);
	}
	// Use this for initialization
	void Start()
	{
	}
	
	void OnDestroy()
	{
	}
}
