using UnityEngine;


/// <summary>
/// 클라우드 로그인을 처리하는 공통 인터페이스
/// </summary>
public class CloudLogin : MonoBehaviour
{
	public static CloudLogin Instance = null;
	
	void Awake()
	{
		// The first instance is kept. Later instances are not reachable through Instance.
		if (null == Instance)
		{
			Instance = this;
		}
	}
    
	/// <summary> 클라우드 로그인 처리 함수 입니다.</summary>
	public void Connect(System.Action<bool> callback)
	{
		// A new service is created on every call.
		remoteService = RemoteServiceAbstractfactory.GetService();
		remoteService.Connect(callback);
	}

    void OnDestroy()
	{
	}

	// 클라우드 로그인 서비스 입니다.
	private IRemoteService remoteService;
}
