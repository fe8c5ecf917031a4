using UnityEngine;
using System;

/// <summary> 클라우드 로그인을 처리하는 공통 인터페이스 입니다.</summary>
public interface IRemoteService
{
	void Connect();
	void Connect(Action<bool> callback);
	bool IsReady();
}
