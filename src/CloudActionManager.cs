using System.Collections;
using UnityEngine;

/// <summary>
/// Sends the cloud actions through the product's Cloud.Service; it is enabled once that service
/// exists. Queued actions are sent one at a time in the order they were queued; batched actions of
/// one frame are sent together as one batch.
/// </summary>
public static class CloudActionManager
{
	static Coroutine m_LastQueued;
	static CloudAction.Batch m_PendingBatch;
	static Coroutine m_PendingBatchSend;

	public static bool IsEnabled { get { return Service != null; } }

	/// <summary> Set by the Cloud.Service constructor. </summary>
	internal static Cloud.Service Service { get; set; }

	internal static Coroutine SendQueued(CloudAction.Base action)
	{
		m_LastQueued = Coroutines.Start(ProcessQueued(m_LastQueued, action), true);
		return m_LastQueued;
	}

	internal static Coroutine SendBatched(CloudAction.Base action)
	{
		if (m_PendingBatch == null || !Coroutines.IsBusy(m_PendingBatchSend))
		{
			m_PendingBatch = new CloudAction.Batch("batched");
			m_PendingBatchSend = Coroutines.Start(SendPendingBatch(), true);
		}

		m_PendingBatch.Add(action);

		// Each caller gets a coroutine of its own to wait on.
		return Coroutines.Start(WaitWhileBusy(m_PendingBatchSend), true);
	}

	static IEnumerator ProcessQueued(Coroutine previous, CloudAction.Base action)
	{
		while (Coroutines.IsBusy(previous))
		{
			yield return null;
		}

		yield return Coroutines.Start(action.Process(), true);
	}

	static IEnumerator SendPendingBatch()
	{
		// The actions batched until the next frame go in this batch.
		yield return null;

		CloudAction.Batch batch = m_PendingBatch;
		m_PendingBatch = null;

		yield return SendQueued(batch);
	}

	static IEnumerator WaitWhileBusy(Coroutine coroutine)
	{
		while (Coroutines.IsBusy(coroutine))
		{
			yield return null;
		}
	}
}
