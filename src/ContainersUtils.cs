using System.Collections.Generic;
using System.Collections;


public static class ContainersUtils
{
    /// <summary>
    /// Returns -1 for null, so a missing array can be told apart from an empty one.
    /// </summary>
    public static int SafeLength<T>(this T[] array)
    {
        return array != null ? array.Length : -1;
    }
    public static int SafeCount(this IList list)
    {
        return list != null ? list.Count : -1;
    }

    /// <summary>
    /// Shuffle array elements as though the array is a shuffled deck of cards
    /// </summary>
    public static void Shuffle<T>(this T[] array)
    {
        int n = array.Length;
        while (n > 1)
        {
            // Fisher-Yates. Before the decrement, k ranges over 0..n-1, so the slot being filled
            // may keep its own element.
            int k = MiscUtils.SysRandom.Next(0, n);
            --n;

            //swap it with the last element.
            T temp = array[k];
            array[k] = array[n];
            array[n] = temp;
        }
    }
    /// <summary>
    /// Shuffle array elements as though the array is a shuffled deck of cards
    /// </summary>
    public static void Shuffle<T>(this List<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            int k = MiscUtils.SysRandom.Next(0, n);
            --n;

            //swap it with the last element.
            T temp = list[k];
            list[k] = list[n];
            list[n] = temp;
        }
    }
    /// <summary>
    /// Shuffle array elements as though the array is a shuffled deck of cards
    /// </summary>
    public static void Shuffle<T>(this T[] array, int idxFrom, int idxTo)
    {
        // The range is inclusive at both ends, and Next's upper bound is exclusive, hence n + 1.
        // Example: idxFrom 2 and idxTo 4 shuffles indices 2, 3 and 4.
        for (int n = idxTo; n > idxFrom; --n)
        {
            int k = MiscUtils.SysRandom.Next(idxFrom, n + 1);
            //swap it with the last element.
            T temp = array[n];
            array[n] = array[k];
            array[k] = temp;
        }
    }
    /// <summary>
    /// Shuffle array elements as though the array is a shuffled deck of cards
    /// </summary>
    public static void Shuffle<T>(this List<T> list, int idxFrom, int idxTo)
    {
        for (int n = idxTo; n > idxFrom; --n)
        {
            int k = MiscUtils.SysRandom.Next(idxFrom, n + 1);
            //swap it with the last element.
            T temp = list[n];
            list[n] = list[k];
            list[k] = temp;
        }
    }

    /// <summary>
    /// Adds an unique item to list. (!) Not a fast method, so do not use it for large or performance critical lists.
    /// </summary>
    public static void AddUnique<T>(this List<T> list, T item)
    {
        // Linear search using the type's default equality.
        if (list.IndexOf(item) == -1)
        {
            list.Add(item);
        }
    }
    /// <summary>
    /// Checks if item is not null and adds it to the list.
    /// </summary>
    public static void AddIfNotNull<T>(this List<T> list, T item)
    {
        // For unconstrained T this is a plain null check, so a non-nullable value type is always
        // added.
        if (item != null)
        {
            list.Add(item);
        }
    }
    /// <summary>
    /// Checks if item is not null and adds it to the list.
    /// </summary>
    public static void AddIfNotNull(this IList list, object item)
    {
        if (item != null)
        {
            list.Add(item);
        }
    }

    /// <summary>
    /// Returns last value of the list.
    /// </summary>
    public static T Last<T>(this List<T> list)
    {
        // Throws on an empty list.
        return list[list.Count - 1];
    }
    /// <summary>
    /// Removes the first item from the list and returns this item. 
    /// </summary>
    public static T PopFirst<T>(this List<T> list)
    {
        // Throws on an empty list. RemoveAt(0) shifts every remaining element down by one.
        var item = list[0];
        list.RemoveAt(0);
        return item;
    }
    /// <summary>
    /// Removes the last item from the list and returns this item. 
    /// </summary>
    public static T PopLast<T>(this List<T> list)
    {
        // Throws on an empty list. Removing the last element shifts nothing.
        int lastIdx = list.Count - 1;
        T item = list[lastIdx];
        list.RemoveAt(lastIdx);
        return item;
    }


    /// <summary>
    /// Swaps two array elements. (this[idxA] <-> this[idxB])
    /// </summary>
    public static void Swap(this IList list, int idxA, int idxB)
    {
        // Equal indices skip the swap. Otherwise both indices must be in range.
        if (idxA != idxB)
        {
            var temp = list[idxA];
            list[idxA] = list[idxB];
            list[idxB] = temp;
        }
    }
    /// <summary>
    /// Swaps two array elements. (this[idxA] <-> this[idxB])
    /// </summary>
    public static void Swap<T>(this T[] array, int idxA, int idxB)
    {
        if (idxA != idxB)
        {
            var temp = array[idxA];
            array[idxA] = array[idxB];
            array[idxB] = temp;
        }
    }

    /// <summary>
    /// Move an item to a new position. All items in that range shift appropriately.
    /// </summary>
    public static void Move<T>(this T[] array, int idxFrom, int idxTo)
    {
        if (idxFrom == idxTo)
            return;

        // Saved first because the shift overwrites idxFrom. Example with [a,b,c,d]: Move(0,2)
        // gives [b,c,a,d], and Move(3,1) gives [a,d,b,c].
        T temp = array[idxFrom];

        if (idxFrom < idxTo)
        {
            do
            {
                ++idxFrom;
                array[idxFrom - 1] = array[idxFrom];
            }
            while (idxFrom < idxTo);
        }
        else
        {
            do
            {
                --idxFrom;
                array[idxFrom + 1] = array[idxFrom];
            }
            while (idxFrom > idxTo);
        }

        array[idxTo] = temp;
    }

    public static T GetRandomItem<T>(this T[] array)
    {
        // Null or empty returns default(T), which can't be told apart from a stored default value.
        if (array != null && array.Length > 0)
        {
            int idx = MiscUtils.SysRandom.Next(0, array.Length);
            return array[idx];
        }

        return default(T);
    }
    public static T GetRandomItem<T>(this List<T> list)
    {
        if (list != null && list.Count > 0)
        {
            int idx = MiscUtils.SysRandom.Next(0, list.Count);
            return list[idx];
        }

        return default(T);
    }

    public static void SortAndRandomizeEqual<T>(this T[] array, System.Comparison<T> cmp)
    {
        // After sorting, each run of items that compare equal is shuffled, so ties come out in
        // random order. A run ends at the first item that differs from the run's first item.
        // Example: keys 1,1,2,3,3,3 shuffles indices 0..1 and 3..5.
        System.Array.Sort(array, cmp);
        int itemsWithEqualWeight = 0;
        int to = array.Length;
        for (int i = 1; i < to; ++i)
        {
            if (cmp(array[itemsWithEqualWeight], array[i]) != 0)
            {
                int offset = i - itemsWithEqualWeight;
                // A run of one item needs no shuffle.
                if (offset > 1)
                    Shuffle(array, itemsWithEqualWeight, i - 1);
                itemsWithEqualWeight = i;
            }
        }

        // The last run has no differing item after it, so it is shuffled here, after the loop.
        int lastOffset = to - itemsWithEqualWeight;
        if (lastOffset > 1)
            Shuffle(array, itemsWithEqualWeight, to - 1);
    }
    public static void SortAndRandomizeEqual<T>(this List<T> list, System.Comparison<T> cmp)
    {
        // Same as the array version above.
        list.Sort(cmp);
        int itemsWithEqualWeight = 0;
        int to = list.Count;
        for (int i = 1; i < to; ++i)
        {
            if (cmp(list[itemsWithEqualWeight], list[i]) != 0)
            {
                int offset = i - itemsWithEqualWeight;
                if (offset > 1)
                    Shuffle(list, itemsWithEqualWeight, i - 1);
                itemsWithEqualWeight = i;
            }
        }

        int lastOffset = to - itemsWithEqualWeight;
        if (lastOffset > 1)
            Shuffle(list, itemsWithEqualWeight, to - 1);
    }
}
