using System.Collections;
using UnityEngine;

namespace CloudAction
{
	/// <summary>
	/// A request to the cloud. Each Send* call returns a coroutine that ends when the action is done;
	/// the caller reads the result from the action then.
	/// </summary>
	public abstract class Base
	{
		/// <summary> True once the action got a good reply. </summary>
		public bool IsSuccess { get; protected set; }

		/// <summary> Sends the action now, beside any other action in flight. </summary>
		public Coroutine SendImmediate()
		{
			return Coroutines.Start(Process(), true);
		}

		/// <summary> Sends the action after every action queued before it is done. </summary>
		public Coroutine SendQueued()
		{
			return CloudActionManager.SendQueued(this);
		}

		/// <summary> Sends the action in one batch with the other actions batched in the same frame. </summary>
		public Coroutine SendBatched()
		{
			return CloudActionManager.SendBatched(this);
		}

		/// <summary> Does the whole exchange; ends when the action is done. </summary>
		internal abstract IEnumerator Process();
	}
}
