/*
 * An inventory slot that groups one or more parts under a single thumbnail. A MultiGroup holds the
 * parts, and its default group decides the icon. RenderIcon uses the part's ThumbnailOverride when
 * the default group is single and has one. Otherwise it renders the group through GameCamera into
 * a new RenderTexture sized from m_Size, hiding the cross-section during the render. Destroy
 * releases that render texture and empties the group list.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryButton
{
	private Rect	m_Rect;						// position on the inventory
	private Vector2	m_Size;
	private bool	m_Invalidate;

	public InventoryButton(Group group, Vector2 size, bool defaultView, bool bag, bool orthoProjection = false,
	                       bool disableCrossSection = true, Shader customShader = null)
	{
		m_Size			= size;

		// multiGroup must exist before AddItem, and AddItem must run before RenderIcon, because
		// RenderIcon reads defaultGroup from it.
		multiGroup		= new MultiGroup();
		isBag			= bag;
		material		= null;
		invalidate		= true;	// mark to rebuild thumbnail
		renderItem		= false;	// mark to render 3d models
		isPressed		= false;

		AddItem(group);

		RenderIcon(defaultView, orthoProjection, disableCrossSection, customShader);
	}

	public Texture	texture { get; private set; }
	public Material	material { get; set; }

	public MultiGroup	multiGroup { get; private set; }

	public Group		defaultGroup { get { return multiGroup.defaultGroup; } }		// the GroupFull when multiple has been selected (material, etc...)
	public List<Group>	groups { get { return multiGroup.groups; } }		// can be empty for RealLife bundle as the parts are disabled
	public int			multiCount { get { return multiGroup.groups.Count; } }				// number of GroupParts those select apply to
	public bool		    isSingle { get { return multiGroup.single; } }
	
	public bool			isBag { get; private set; }
	public bool			invalidate
	{
		get { return m_Invalidate; }

		set { m_Invalidate = value; }
	}

	public bool			isPressed { get; set; }
	public Rect			screenRect { get; set; }

	public bool			renderItem { get; set; }

	public Rect			TrueScreenRect { get; set; }

	///////////////////////////////////////////////////////////////////////////
	//	Utility methods
	///////////////////////////////////////////////////////////////////////////
	public void RenderIcon(bool defaultView, bool orthoProjection = false, bool disableCrossSection = true, Shader customShader = null)
	{
		// An override thumbnail is used only when the default group is single; otherwise the
		// render path below runs.
		if (defaultGroup.single && defaultGroup.basePart.ThumbnailOverride != null) {
			texture = defaultGroup.basePart.ThumbnailOverride;
		}
		else {
			// Release render texture if there's one
			RenderTexture renderIconTex = texture as RenderTexture;
		
			// Any earlier render texture is released before it is replaced, so re-rendering the
			// icon does not keep the old GPU buffer alive.
			if (renderIconTex != null && renderIconTex.IsCreated()) {
				renderIconTex.Release();
			}
		
		// Create
			renderIconTex = new RenderTexture((int)m_Size.x, (int)m_Size.y, 24, RenderTextureFormat.ARGB32);
			// The new texture has a 24-bit depth buffer and is named after the default group. It
			// is assigned to texture before the render that fills it.
			renderIconTex.name = "InventoryButton: " + defaultGroup.name;
			texture = renderIconTex;

			bool crossSectionWasShown = false;

			// The cross-section state is saved before hiding it and restored after the render, so
			// the icon shows the whole part without changing what the user sees.
			if (disableCrossSection && Game.Instance.Model.CrossSectionMgr) {
				crossSectionWasShown = Game.Instance.Model.CrossSectionMgr.isShown;
				Game.Instance.Model.CrossSectionMgr.ShowCrossSection(false);
			}

			GameCamera.Instance.RenderToTexture(renderIconTex, defaultGroup, defaultView, orthoProjection, customShader);

			if (disableCrossSection && Game.Instance.Model.CrossSectionMgr) {
				Game.Instance.Model.CrossSectionMgr.ShowCrossSection(crossSectionWasShown);
			}
		}
	}

	public bool AddItem(Group group)
	{
		return multiGroup.AddItem(group);
	}

	public bool RemoveItem(Group group)
	{
		return multiGroup.RemoveItem(group);
	}

	public void SortItems()
	{
		multiGroup.Sort();
	}

	public void Destroy()
	{
		// Only a rendered icon is released here; an override thumbnail is just dropped from
		// texture.
		if (texture is RenderTexture) {
			(texture as RenderTexture).Release();
		}

		texture = null;

		multiGroup.Clear();
	}

}
