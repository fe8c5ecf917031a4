/*
 * Connects to Google Play Games. Connect starts authentication and subscribes to the success and
 * failure events. Those handlers mark the service ready and pass true or false to the stored
 * callback, and the finalizer removes the handlers.
 */
using UnityEngine;
using System;

/// <summary> 공통 클라우드 서비스 인터페이스로 구현된 구글 플레이 서비스 입니다.</summary>
public class GooglePlayService : IRemoteService
{
	private bool _isReady;
	private Action<bool> m_Callback;

	/// <summary>
	/// This overload stores no callback, so any callback set by an earlier call stays in place.
	/// </summary>
	public void Connect()
	{
		PlayGameServices.authenticate();

		GPGManager.authenticationFailedEvent += AuthFailed;
		GPGManager.authenticationSucceededEvent += AuthSuccess;
	}

	public void Connect(Action<bool> callback)
	{
		m_Callback = callback;
		PlayGameServices.authenticate();
		GPGManager.authenticationFailedEvent += AuthFailed;
		GPGManager.authenticationSucceededEvent += AuthSuccess;
	}

	public bool IsReady()
	{
		return _isReady;
	}

	private void AuthFailed(string msg)
	{
		// Ready is set on failure too, so IsReady means an answer arrived, not that sign-in
		// succeeded.
		_isReady = true;

		if (null != m_Callback)
		{
			m_Callback(false);
		}
	}

	private void AuthSuccess(string msg)
	{
		_isReady = true;

		if (null != m_Callback)
		{
			m_Callback(true);
		}
	}

	private void LoadFailed(string msg)
	{
		_isReady = true;
	}

	private void LoadSucceed(int key, string msg)
	{
		_isReady = true;
	}

	~GooglePlayService()
	{

		GPGManager.authenticationFailedEvent -= AuthFailed;
		GPGManager.authenticationSucceededEvent -= AuthSuccess;

		GPGManager.loadCloudDataForKeyFailedEvent -= LoadFailed;
		GPGManager.loadCloudDataForKeySucceededEvent -= LoadSucceed;
	}
}
