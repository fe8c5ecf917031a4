/*
 * Runs Unity coroutines on one hidden host object that persists across scenes, so callers need no
 * MonoBehaviour of their own. Each routine is wrapped in a Holder whose Run pumps it. The Holder
 * also keeps the Unity Coroutine handle, an optional owner and the producing method in m_Holders
 * for later lookup. Stopping only nulls a Holder's fields, so its wrapper exits the next time
 * Unity resumes it. Cleanup runs every second and after each level load, and drops those spent
 * holders. A level load stops every holder not flagged DontStopOnLoad.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

[AddComponentMenu("")]
public class Coroutines : MonoBehaviour
{
	/// <summary>
	/// Wraps one routine. A Holder whose Routine is null counts as finished, and Cleanup removes
	/// it.
	/// </summary>
	sealed class Holder
	{
		public IEnumerator Routine;
		public object Owner;
		public MethodInfo Method;
		public Coroutine Coroutine;
		public bool DontStopOnLoad;

		/// <summary>
		/// Does not halt Unity's coroutine directly: Run sees the null Routine only when next
		/// resumed, so a routine waiting on a yield instruction ends after that wait.
		/// </summary>
		public void Stop()
		{
			Routine = null;
			Owner = null;
			Method = null;
			Coroutine = null;
		}

		/// <summary>
		/// Forwards each yielded value so Unity honours the inner routine's waits, then clears the
		/// Holder once the routine is exhausted.
		/// </summary>
		public IEnumerator Run()
		{
			while (Routine != null && Routine.MoveNext())
			{
				yield return Routine.Current;
			}

			Stop();
		}
	}
	
	static Coroutines m_Instance;
	FastList<Holder> m_Holders = new FastList<Holder>();

	/// <summary>
	/// Created on first use and throws outside play mode; the static Stop methods read m_Instance
	/// directly, so they never create the host.
	/// </summary>
	static Coroutines Instance
	{
		get
		{
			if (m_Instance == null)
			{
				if (!Application.isPlaying)
					throw new Exception("You CAN'T use Coroutines class in editor");

				var go = new GameObject("Coroutines");
				go.hideFlags = HideFlags.HideAndDontSave;
				m_Instance = go.AddComponent<Coroutines>();
				DontDestroyOnLoad(go);
			}
			return m_Instance;
		}
	}

	public static bool IsBusy(Coroutine coroutine)
	{
		if (coroutine == null) return false;

		// Stop nulls Coroutine, so a stopped or finished routine is no longer found here even
		// before Cleanup removes its Holder.
		var index = Instance.m_Holders.FindIndex(obj => obj.Coroutine == coroutine);
		return index != -1;
	}

	public static bool IsBusy(object owner)
	{
		if (owner == null) return false;

		var index = Instance.m_Holders.FindIndex(obj => obj.Owner == owner);
		return index != -1;
	}

	public static Coroutine Start(IEnumerator routine, bool dontStopOnLoad = false)
	{
		return Instance.StartCoroutine(routine, null, null, dontStopOnLoad);
	}

	public static Coroutine Start(object owner, IEnumerator routine, bool dontStopOnLoad = false)
	{
		return Instance.StartCoroutine(routine, owner, null, dontStopOnLoad);
	}

	public static Coroutine Start(Func<IEnumerator> routine, bool dontStopOnLoad = false)
	{
		// Target is null for a static method; Target and Method are kept so Stop with the same
		// delegate can find this routine by owner and method name.
		return Instance.StartCoroutine(routine(), routine.Target, routine.Method, dontStopOnLoad);
	}

	public static Coroutine Start<T>(Func<T, IEnumerator> routine, T arg, bool dontStopOnLoad = false)
	{
		return Instance.StartCoroutine(routine(arg), routine.Target, routine.Method, dontStopOnLoad);
	}

	public static Coroutine Start<T1, T2>(Func<T1, T2, IEnumerator> routine, T1 arg1, T2 arg2, bool dontStopOnLoad = false)
	{
		return Instance.StartCoroutine(routine(arg1, arg2), routine.Target, routine.Method, dontStopOnLoad);
	}

	public static Coroutine Start<T1, T2, T3>(Func<T1, T2, T3, IEnumerator> routine, T1 arg1, T2 arg2, T3 arg3, bool dontStopOnLoad = false)
	{
		return Instance.StartCoroutine(routine(arg1, arg2, arg3), routine.Target, routine.Method, dontStopOnLoad);
	}

	public static Coroutine Start(object owner, string method, bool dontStopOnLoad)
	{
		return Instance.StartCoroutineByName(owner, method, null, dontStopOnLoad);
	}

	public static Coroutine Start(object owner, string method, params object[] args)
	{
		return Instance.StartCoroutineByName(owner, method, args, false);
	}

	public static Coroutine Start(object owner, string method, bool dontStopOnLoad, params object[] args)
	{
		return Instance.StartCoroutineByName(owner, method, args, dontStopOnLoad);
	}

	public static void Stop(Coroutine coroutine)
	{
		if (m_Instance == null) return;
		if (coroutine == null) return;

		m_Instance.StopCoroutine(coroutine);
	}

	public static void Stop(Func<IEnumerator> routine)
	{
		if (routine == null) return;
		// Matches by target and method name only, so every routine started from a method of that
		// name on that target stops, whatever its arguments; a static method has a null Target,
		// which Stop(owner, method) returns on.
		Stop(routine.Target, routine.Method.Name);
	}

	public static void Stop<T>(Func<T, IEnumerator> routine)
	{
		if (routine == null) return;
		Stop(routine.Target, routine.Method.Name);
	}

	public static void Stop<T1, T2>(Func<T1, T2, IEnumerator> routine)
	{
		if (routine == null) return;
		Stop(routine.Target, routine.Method.Name);
	}

	public static void Stop<T1, T2, T3>(Func<T1, T2, T3, IEnumerator> routine)
	{
		if (routine == null) return;
		Stop(routine.Target, routine.Method.Name);
	}

	public static void Stop(object owner)
	{
		if (m_Instance == null) return;
		if (owner == null) return;

		m_Instance.StopCoroutine(owner, null);
	}

	public static void Stop(object owner, string method)
	{
		if (m_Instance == null) return;
		if (owner == null) return;
		if (string.IsNullOrEmpty(method)) return;

		m_Instance.StopCoroutine(owner, method);
	}

	public static void StopAll()
	{
		if (m_Instance == null) return;

		m_Instance.StopAllCoroutines();
	}
	
	/// <summary>
	/// Flags only the first holder with this handle; OnLevelWasLoaded reads the flag.
	/// </summary>
	public static void DontStopOnLoad(Coroutine coroutine)
	{
		if (m_Instance == null) return;
		if (coroutine == null) return;

		for (int i = 0, imax = m_Instance.m_Holders.Count; i < imax; ++i)
		{
			var holder = m_Instance.m_Holders[i];
			if (holder.Coroutine != coroutine)
				continue;

			holder.DontStopOnLoad = true;
			
			break;
		}
	}

	/// <summary>
	/// Unity runs this message as a coroutine on the host, pruning spent holders once a second
	/// while the instance exists.
	/// </summary>
	IEnumerator Start()
	{
		while (m_Instance != null)
		{
			yield return new WaitForSeconds(1f);

			Cleanup();
		}
	}

	void OnLevelWasLoaded(int level)
	{
		// Takes a snapshot array before stopping and skips null slots of the raw array.
		var dirty = Instance.m_Holders.RawArray().Where(obj => obj != null && !obj.DontStopOnLoad).ToArray();
		foreach (var holder in dirty)
		{
			holder.Stop();
		}

		Cleanup();
	}

	void OnApplicationQuit()
	{
		gameObject.hideFlags = HideFlags.None;

		Destroy(gameObject);
	}

	/// <summary>
	/// Clearing m_Instance lets the next Instance access build a new host.
	/// </summary>
	void OnDestroy()
	{
		StopAllCoroutines();
		m_Instance = null;
	}

	Coroutine StartCoroutine(IEnumerator routine, object owner, MethodInfo method, bool dontStopOnLoad)
	{
		var holder = new Holder
		{
			Routine = routine,
			Owner = owner,
			Method = method,
			DontStopOnLoad = dontStopOnLoad
		};

		holder.Coroutine = StartCoroutine(holder.Run());
		m_Holders.Add(holder);

		return holder.Coroutine;
	}

	Coroutine StartCoroutineByName(object owner, string method, object[] args, bool dontStopOnLoad)
	{
		if(owner == null)
			throw new MethodAccessException("Owner can't be null");

		// Instance methods only, public or not; GetMethod throws AmbiguousMatchException if the
		// name is overloaded.
		const BindingFlags bf = BindingFlags.Instance 
		                        | BindingFlags.Public
		                        | BindingFlags.NonPublic
		                        | BindingFlags.InvokeMethod;

		var routine = owner.GetType().GetMethod(method, bf);
		if (routine == null)
		{
			throw new MethodAccessException("Object " + owner + " doesn't contain method of name '" + method + "'");
		}
		// The return type must be exactly IEnumerator, so a method returning IEnumerator<T> is
		// rejected.
		if (routine.ReturnType != typeof(IEnumerator))
		{
			throw new MethodAccessException("Return value of method " + owner.GetType().Name+"."+method+"() should be of type IEnumerator");
		}

		// Null args invokes a parameterless method; an argument count that does not fit makes
		// Invoke throw.
		return StartCoroutine((IEnumerator) routine.Invoke(owner, args), owner, routine, dontStopOnLoad);
	}

	void StopCoroutine(Coroutine coroutine)
	{
		for (int i = 0, imax = m_Holders.Count; i < imax; ++i)
		{
			var holder = m_Holders[i];
			if (holder.Coroutine != coroutine)
				continue;

			holder.Stop();
			break;
		}
	}

	/// <summary>
	/// A null method stops every holder of the owner. Otherwise holders started from a raw
	/// IEnumerator, which have no Method, are skipped. Unlike the handle version, this keeps
	/// scanning and stops all matches.
	/// </summary>
	void StopCoroutine(object owner, string method)
	{
		for (int i = 0, imax = m_Holders.Count; i < imax; ++i)
		{
			var holder = m_Holders[i];
			if (holder.Owner != owner)
				continue;
			if (method != null && holder.Method == null)
				continue;
			if (method != null && holder.Method.Name != method)
				continue;

			holder.Stop();
		}
	}

	/// <summary>
	/// Unity halts every Run wrapper, so holders are dropped outright rather than stopped one by
	/// one.
	/// </summary>
	void StopAllCoroutines()
	{
		base.StopAllCoroutines();
		m_Holders.Clear();
	}

	void Cleanup()
	{
		// Walks backward so RemoveAt does not shift entries not yet visited.
		for (int i = m_Holders.Count - 1; i >= 0; --i)
		{
			var holder = m_Holders[i];
			if (holder.Routine != null)
				continue;

			m_Holders.RemoveAt(i);
		}
	}
}
