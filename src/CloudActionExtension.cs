/*
 * Lets a cloud action be sent in any of three modes before CloudActionManager is enabled. If the
 * manager is off, a coroutine polls once per frame and then yields the send's own coroutine. If it
 * is already on, the send starts at once and its coroutine is returned directly.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// <para> CloudAction 기초 class 에서 사용하는 extension 모음입니다.</para>
/// </summary>
public static class CloudActionExtension
{
	public static Coroutine SendImmediateExt(this CloudAction.Base @this)
	{
		return WaitForCloudActionManager(()=>
			{
				return @this.SendImmediate();
			});
	}

	public static Coroutine SendQueuedExt(this CloudAction.Base @this)
	{
		return WaitForCloudActionManager(()=>
			{
				return @this.SendQueued();
			});
	}

	public static Coroutine SendBatchedExt(this CloudAction.Base @this)
	{
		return WaitForCloudActionManager(()=>
			{
				return @this.SendBatched();
			});
	}

	private static IEnumerator WaitForCloudActionManagerCoroutine(Func<Coroutine> ready)
	{
		while (false == CloudActionManager.IsEnabled)
		{
			yield return null;
		}

		// Yielding the send's coroutine makes the waiting coroutine end only when the send does.
		yield return ready();
	}

	private static Coroutine WaitForCloudActionManager(Func<Coroutine> ready)
	{
		if (false == CloudActionManager.IsEnabled)
		{
			return Coroutines.Start(WaitForCloudActionManagerCoroutine(ready));
		}

		return ready();
	}
}
