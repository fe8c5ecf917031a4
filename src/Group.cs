using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of parts handled as one piece: the parts joined so far (the work group, or a bag's stored
/// work group), a piece waiting in the inventory, or a dragged copy. The group has a GameObject of
/// its own: the parts of a copy are its children and move with it, while the parts of the model
/// stay where they are in the model's hierarchy and the group only knows them.
/// </summary>
public class Group
{
	public Group(string name, bool isWorkGroup)
	{
		this.name = name;
		this.isWorkGroup = isWorkGroup;

		gameObject = new GameObject(name);
		parts = new List<Part>();
		showStyle = E_ShowStyle.Normal;
		multiGroup = null;
	}

	public string name { get; private set; }

	public GameObject gameObject { get; private set; }

	public List<Part> parts { get; private set; }

	/// <summary>
	/// True for the model's work group and a bag's stored one: parts joined together.
	/// </summary>
	public bool isWorkGroup { get; private set; }

	public bool assembled { get { return isWorkGroup; } }

	/// <summary>
	/// The first part that came into the group.
	/// </summary>
	public Part basePart { get { return parts.Count > 0 ? parts[0] : null; } }

	public bool empty { get { return parts.Count == 0; } }

	public bool single { get { return parts.Count == 1; } }

	/// <summary>
	/// Groups with the same hash hold the same kind of parts and can stand in for each other:
	/// the members of one multi-part count as one kind. An empty group has hash 0.
	/// </summary>
	public int hash { get; private set; }

	public MultiGroup multiGroup { get; set; }

	public bool isMulti { get { return multiGroup != null && !multiGroup.single; } }

	public E_ShowStyle showStyle { get; private set; }

	public Vector3 position
	{
		get { return gameObject.transform.position; }
		set { gameObject.transform.position = value; }
	}

	/// <summary>
	/// The box around the renderers of the parts (and their sub-parts), read as they are now, so
	/// it follows a copy that is moved. An empty group has a zero box at its position.
	/// </summary>
	public Bounds bounds
	{
		get
		{
			RecalculateBounds();
			return m_Bounds;
		}
	}

	public float volume
	{
		get
		{
			Vector3 size = bounds.size;
			return size.x * size.y * size.z;
		}
	}

	Bounds m_Bounds;

	public void RecalculateBounds()
	{
		bool first = true;
		m_Bounds = new Bounds(position, Vector3.zero);

		for (int i = 0; i < parts.Count; ++i)
		{
			if (parts[i] == null || parts[i].renderer == null)
				continue;

			if (first)
			{
				m_Bounds = parts[i].renderer.bounds;
				first = false;
			}
			else
			{
				TelrotroUtils.ExtendBounds(ref m_Bounds, parts[i].renderer.bounds);
			}

			for (int j = 0; j < parts[i].SubParts.Count; ++j)
			{
				if (parts[i].SubParts[j].renderer != null)
					TelrotroUtils.ExtendBounds(ref m_Bounds, parts[i].SubParts[j].renderer.bounds);
			}
		}
	}

	public void AddPart(Part part)
	{
		if (part == null || parts.Contains(part))
			return;

		parts.Add(part);
		part.Group = this;

		UpdateHash();
	}

	/// <summary>
	/// Takes over the parts of another group; that group keeps its list until it is cleaned.
	/// </summary>
	public void AddGroup(Group group)
	{
		if (group == null)
			return;

		for (int i = 0; i < group.parts.Count; ++i)
		{
			AddPart(group.parts[i]);
		}
	}

	/// <summary>
	/// Forgets the parts. They keep pointing to the group they were last added to.
	/// </summary>
	public void RemoveAllParts()
	{
		parts.Clear();
		UpdateHash();
	}

	public bool Contains(Part part)
	{
		return parts.Contains(part);
	}

	/// <summary>
	/// True as soon as one member of the multi-part is in the group.
	/// </summary>
	public bool Contains(MultiPart multiPart)
	{
		return parts.Exists(p => p != null && p.ParentMultiPart == multiPart);
	}

	/// <summary>
	/// True when a part of the group and the given part name each other as connectors.
	/// </summary>
	public bool HasConnector(Part part)
	{
		for (int i = 0; i < parts.Count; ++i)
		{
			if (parts[i].HasConnector(part) || part.HasConnector(parts[i]))
				return true;
		}
		return false;
	}

	/// <summary>
	/// A group can go onto the work group when one of its parts can.
	/// </summary>
	public bool CanBePlaced(bool checkRequiredParts)
	{
		for (int i = 0; i < parts.Count; ++i)
		{
			if (parts[i].CanBePlaced(checkRequiredParts))
				return true;
		}
		return false;
	}

	public void Show(E_ShowStyle style, bool setMaterials = true)
	{
		showStyle = style;

		for (int i = 0; i < parts.Count; ++i)
		{
			if (parts[i] != null)
				parts[i].Show(style, setMaterials);
		}
	}

	public void SetTransparency(float amount, bool showRed = false)
	{
		for (int i = 0; i < parts.Count; ++i)
		{
			parts[i].SetTransparency(amount, showRed);
		}
	}

	public void SetLayer(string layerName)
	{
		SetLayer(LayerMask.NameToLayer(layerName));
	}

	public void SetLayer(int layer)
	{
		gameObject.layer = layer;

		for (int i = 0; i < parts.Count; ++i)
		{
			if (parts[i] != null)
				parts[i].SetLayer(layer, true);
		}
	}

	/// <summary>
	/// Destroys the group's GameObject (with the copies under it), and the parts too when asked.
	/// </summary>
	public void Destroy(bool destroyParts)
	{
		if (destroyParts)
		{
			for (int i = 0; i < parts.Count; ++i)
			{
				if (parts[i] != null)
					Object.Destroy(parts[i].gameObject);
			}
		}

		parts.Clear();
		UpdateHash();

		Object.Destroy(gameObject);
	}

	void UpdateHash()
	{
		int newHash = 0;
		for (int i = 0; i < parts.Count; ++i)
		{
			if (parts[i] == null)
				continue;

			newHash += parts[i].isMultiPart ? parts[i].ParentMultiPart.GetInstanceID() : parts[i].GetInstanceID();
		}
		hash = newHash;
	}
}
