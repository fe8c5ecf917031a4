using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CloudAction
{
	/// <summary>
	/// Actions sent together: they are all sent at once, and the batch is done when the last of them
	/// is. It succeeds when every one of them does.
	/// </summary>
	public class Batch : Base
	{
		string m_Name;
		List<Base> m_Actions = new List<Base>();

		public Batch(string name)
		{
			m_Name = name;
		}

		public void Add(Base action)
		{
			m_Actions.Add(action);
		}

		internal override IEnumerator Process()
		{
			IsSuccess = false;

			List<Coroutine> sends = m_Actions.ConvertAll(action => Coroutines.Start(action.Process(), true));
			foreach (Coroutine send in sends)
			{
				yield return send;
			}

			IsSuccess = m_Actions.TrueForAll(action => action.IsSuccess);
		}
	}
}
