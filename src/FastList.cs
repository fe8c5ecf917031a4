using System;

/// <summary>
/// A list over a plain array that grows by doubling, without the bounds checks of List. RawArray
/// hands out the array itself, whose slots from Count on are empty (default).
/// </summary>
public class FastList<T>
{
	private T[] m_Items = new T[4];
	private int m_Count;

	public int Count
	{
		get { return m_Count; }
	}

	public T this[int index]
	{
		get { return m_Items[index]; }
	}

	public void Add(T item)
	{
		if (m_Count == m_Items.Length)
		{
			Array.Resize(ref m_Items, m_Items.Length * 2);
		}
		m_Items[m_Count++] = item;
	}

	/// <summary>
	/// Adds the item unless an equal one is already in the list.
	/// </summary>
	public void AddUnique(T item)
	{
		if (Array.IndexOf(m_Items, item, 0, m_Count) < 0)
		{
			Add(item);
		}
	}

	public void RemoveAt(int index)
	{
		--m_Count;
		Array.Copy(m_Items, index + 1, m_Items, index, m_Count - index);
		m_Items[m_Count] = default(T);
	}

	public void Clear()
	{
		Array.Clear(m_Items, 0, m_Count);
		m_Count = 0;
	}

	public int FindIndex(Predicate<T> match)
	{
		return Array.FindIndex(m_Items, 0, m_Count, match);
	}

	public T Find(Predicate<T> match)
	{
		int index = FindIndex(match);
		return index < 0 ? default(T) : m_Items[index];
	}

	public void ForEach(Action<T> action)
	{
		for (int i = 0; i < m_Count; ++i)
		{
			action(m_Items[i]);
		}
	}

	public T[] ToArray()
	{
		T[] array = new T[m_Count];
		Array.Copy(m_Items, array, m_Count);
		return array;
	}

	public T[] RawArray()
	{
		return m_Items;
	}
}
