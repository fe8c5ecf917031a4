using UnityEngine;
using System;

/// <summary> 공통 클라우드 서비스 인터페이스로 구현된 로컬 서비스 입니다.</summary>
public class LocalService : IRemoteService
{
	public void Connect()
	{
	}

	/// <summary>
	/// Reports failure at once, so callers still get their callback without any sign-in.
	/// </summary>
	public void Connect(Action<bool> callback)
	{
		if (null != callback)
		{
			callback(false);
		}
	}

	public bool IsReady()
	{
		return true;
	}
}
