using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the Groups of one multi-part assembly. The first accepted group becomes the default, and
/// every later group must share its hash.
/// </summary>
public class MultiGroup
{
    public MultiGroup()
    {
        groups = new List<Group>();
        single = true;
        defaultGroup = null;
    }

    public Group defaultGroup { get; private set; }

    public List<Group> groups { get; private set; }

    public bool single { get; private set; }

    // Adds an item to this MultiGroup, inserting it at the given index when that index is in range
    public bool AddItem(Group group, int index = -1)
    {
        // Rejects a group whose hash differs from the default group's, and rejects duplicates, so
        // the list holds each group at most once.
        if ((defaultGroup != null && defaultGroup.hash != group.hash) || groups.Contains(group))
            return false;

        if (defaultGroup == null)
            defaultGroup = group;

        // An index that is negative or past the end appends; for example, with 3 groups, index 3
        // or -1 adds at the end and index 1 inserts second.
        if (index < 0 || index >= groups.Count)
            groups.Add(group);
        else
            groups.Insert(index, group);

        // If we've added more than one multiGroup to this collection it must not be a single multiGroup.
        if (groups.Count > 1)
        {
            // With one group the collection stays single and no multiGroup link is set; the links
            // are set only once a second group joins.
            single = false;
            // Parent of multiGroups shares the same multiGroup
            group.multiGroup = this;

            // Default group manages this multiGroup
            defaultGroup.multiGroup = this;
        }

        return true;
    }

    public bool RemoveItem(Group group)
    {
        bool reassignDefault = false;

        if (defaultGroup == group)
            reassignDefault = true;

        bool removed = groups.Remove(group);

        // When the default is removed, the first remaining group takes over; an empty list leaves
        // no default.
        if (reassignDefault && removed)
        {
            if (groups.Count > 0)
                defaultGroup = groups[0];
            else
                defaultGroup = null;
        }

        // The link is cleared even when the group was not in the list.
        group.multiGroup = null; // Remove defaultMultiGroup reference

        return removed;
    }

    public void Clear()
    {
        single = true;
        defaultGroup = null;

        for (int i = 0; i < groups.Count; i++)
            groups[i].multiGroup = null; // Remove defaultMultiGroup reference

        groups.Clear();
    }

    // This is need to set the hint anchors at the end of the chain if there is a multipart assembly
    public void Sort()
    {
        if (groups.Count <= 1)
            return;

        // An assembled chain keeps its current order and default.
        if (defaultGroup.assembled)
            return;    

        // Sorts by the base part's multiPartIndex, ascending, so the lowest index becomes the
        // default group.
        groups.Sort(CompareMultiPartIndex);

        defaultGroup = groups[0];
    }

    private static int CompareMultiPartIndex(Group group1, Group group2)
    {
        if (group1.basePart.multiPartIndex > group2.basePart.multiPartIndex)
            return 1;
        else if (group1.basePart.multiPartIndex < group2.basePart.multiPartIndex)
            return -1;
        return 0; // Equal
    }
}

[Serializable]
public class MaterialItem
{
    public Material Material;
}

[Serializable]
public class GroupOfMaterials
{
    public List<MaterialItem> Materials;
}

public class MultiMaterials : MonoBehaviour
{
    public List<GroupOfMaterials> MaterialGroups;
}

[Serializable]
public class MultiPart : MonoBehaviour
{
    public List<Part> parts;
    public MultiGroup multiGroup;
    void Awake()
    {
        InitMultiParts();
    }

    private void InitMultiParts()
    {
        for (int i = 0; i < parts.Count; ++i)
        {
            // Set the parent on the child parts
            if (parts[i] != null)
            {
                parts[i].ParentMultiPart = this;
                // The index is the slot in this list, which the MultiGroup ordering relies on;
                // null slots keep their numbering but get no index.
                parts[i].multiPartIndex = i;
            }
            else
                Debug.LogError(string.Format("Missing Multipart child on Part: {0}!", name));
        }
    }
}
