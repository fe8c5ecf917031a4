/*
 * Keeps a scrollable list of inventory buttons built from the current model's part groups, and
 * acts as data provider for a GuiDragScroller so the player can drag a button's group into the
 * scene. OnInitialize wires the scroller and game events and OnDeinitialize undoes them; a model
 * change rebuilds the whole list through DestroyButtons then CreateButtons. When the model returns
 * its work group, a coroutine renders it to a texture, adds a button for it, and flies the image
 * along a Bezier curve into that button's slot. m_Items is shared by the scroller callbacks, the
 * drag handlers and that animation, and indexes into it go stale after any rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuiInventory : MonoBehaviour, IGuiListDataProvider
{
	#region Editor properties

	[Serializable]
	public class SoundInfo
	{
		public AudioClip DragStart;
		public AudioClip DragCancel;
		public AudioClip PutBack;
	}
	public SoundInfo SoundSetup = new SoundInfo();
	public float PutBackAnimDuration = 0.7f;

	#endregion

	/// <summary>
	/// Besides binding the button, this stores the renderer's current screen rect on the button;
	/// GetItemPosition and the put-back animation read that rect, so it is only meaningful after
	/// the scroller has rendered that index. It also caches the scroll position for RepaintButtons
	/// and the tutorial scroll lock.
	/// </summary>
	void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
	{
		GuiInventoryRenderer itemRenderer = renderer as GuiInventoryRenderer;
		if (itemRenderer == null)
		{
			return;
		}

		InventoryButton btn = m_Items[index];
		itemRenderer.Data = btn;
		m_Items[index].TrueScreenRect = itemRenderer.GuiTransform.Position;
		m_lastScrollPosition = m_Scroller.ScrollPosition;
	}

	int IGuiListDataProvider.ItemsCount
	{
		get
		{
			return m_Items.Count;
		}
	}

	/// <summary>
	/// Serves both as "no selection" for the scroller and as "no button being dragged".
	/// </summary>
	private const int invalidIndex = -1;

	private GuiDragScroller m_Scroller;

	private List<InventoryButton> m_Items = new List<InventoryButton>();
	private InventoryButton m_CurrentItem = null;

	/// <summary>
	/// Set by BeginDrag and read by OnDragEnds; it is reset wherever m_Items may be rebuilt or the
	/// drag is finished, because a stale index would point at the wrong button.
	/// </summary>
	private int m_DraggedButtonIndex = invalidIndex;
	private bool m_IsDragActive = false;

	private GuiTransform m_GuiTransform;
	private Rect m_AnimWgRect = new Rect();

	private GuiImage m_AnimatedItemImage;

	private Rect m_TopRect = new Rect();
	private Rect m_BottomRect = new Rect();

	/// <summary>
	/// Restored by RepaintButtons and by the tutorial lock in OnScrolling; OnDeinitialize sets it
	/// back to 0.
	/// </summary>
	private float m_lastScrollPosition = 0f;

	#region Properties
	private Model model	{ get { return Game.Instance ? Game.Instance.Model : null; } }
	private float btnWidth	{ get { return m_Scroller.GuiTransform.Position.width; } }
	/// <summary>
	/// Buttons are square, with both sides equal to the scroller's width.
	/// </summary>
	private float btnHeight	{ get { return this.btnWidth; } }

	public AudioClip SoundDragStart { get { return this.SoundSetup.DragStart; } }
	public AudioClip SoundDragCancel { get { return this.SoundSetup.DragCancel; } }
	public AudioClip SoundPutBack { get { return this.SoundSetup.PutBack; } }

	public GuiTransform GuiTransform { get { return m_GuiTransform; } }
	public InventoryButton currentItem
	{
		set { m_CurrentItem = value; }
		get { return m_CurrentItem; }
	}
	public GuiDragScroller scroller { get { return m_Scroller; } }
	
	public bool disableScrolling { get; set; }
	
	#endregion

	private void Awake()
	{
	}

	/// <summary>
	/// Returns an empty Rect when index is at or beyond the button count.
	/// </summary>
	public Rect GetItemPosition(int index) 
	{
		if(index < m_Items.Count)
		{
			return m_Items[index].TrueScreenRect;
		}

		return new Rect();
	}

	/// <summary>
	/// The animated image belongs to the workbench screen, so the put-back animation draws on that
	/// screen's image rather than on one owned here.
	/// </summary>
	private void Start()
	{
		m_GuiTransform = GetComponent<GuiTransform>();
		Player.Instance.DragEnds += OnDragEnds;
		GuiMenuWorkbench guiWorkbench = GuiFrontendTelrotro.GetScreen<GuiMenuWorkbench>();
		m_AnimatedItemImage = guiWorkbench.m_AnimatedItemImage;
	}

	/// <summary>
	/// The singletons may already be gone during teardown, so each unsubscribe is guarded.
	/// </summary>
	private void OnDestroy()
	{
		if (Player.Instance != null) 
		{
			Player.Instance.DragEnds -= OnDragEnds;
		}

		if (model != null)
		{
			model.WorkGroupReturn -= OnWorkGroupReturn;
			if (model.WorkGroupChanged != null)
			{
				model.WorkGroupChanged -= OnWorkGroupChanged;
			}
		}
	}

	#region IGuiController members
	/// <summary>
	/// WorkGroupReturn and WorkGroupChanged are not subscribed here; OnModelPreChange moves them to
	/// each new model. The Scrolling handler is attached only while the tutorial is unfinished.
	/// </summary>
	public void OnInitialize()
	{
		if (m_Scroller == null)
		{
			m_Scroller = GetComponent<GuiDragScroller>();
		}

		m_Scroller.DataProvider = this;
		m_Scroller.ItemChanged += OnInventoryChanged;
		m_Scroller.Selection = invalidIndex;
		m_Scroller.InputOpacity = E_InputOpacity.Transparent;


		Game.Instance.ModelPreChange += OnModelPreChange;
		Game.Instance.ModelPostChange += OnModelPostChange;
		Game.Instance.ModelShowBox += OnModelShowBox;

		if (Game.Instance.AssemblyManual != null)
		{
			Game.Instance.AssemblyManual.RequiredParts += OnRequiredParts;
			Game.Instance.AssemblyManual.PageWasFinished += OnPageWasFinished;
		}
		
		if (!Tutorial.Instance.finished)
		{
			m_Scroller.Scrolling += OnScrolling;
		}
	}

	public void OnDeinitialize()
	{
		m_Scroller.DataProvider = null;
		m_Scroller.ItemChanged -= OnInventoryChanged;

		if (Game.Instance != null)
		{
			Game.Instance.ModelPreChange -= OnModelPreChange;
			Game.Instance.ModelPostChange -= OnModelPostChange;
			Game.Instance.ModelShowBox -= OnModelShowBox;
			
			if (Game.Instance.AssemblyManual != null)
			{
				Game.Instance.AssemblyManual.RequiredParts -= OnRequiredParts;
				if (Game.Instance.AssemblyManual.PageWasFinished != null)
				{
					Game.Instance.AssemblyManual.PageWasFinished -= OnPageWasFinished;
				}
			}
		}

		if (Tutorial.Instance != null)
		{
			m_Scroller.Scrolling -= OnScrolling;
		}

		// A later initialization therefore starts scrolled to the top.
		m_lastScrollPosition = 0f;
	}
	#endregion

	private void OnInventoryChanged(GuiWidget widget, int prevValue, int currValue)
	{
	}

	public void Show(bool show)
	{
		// Avoid spam.
		if (m_Scroller.IsVisible == show)
		{
			return;
		}

		m_Scroller.IsVisible = show;
		m_Scroller.Selection = invalidIndex;
		if (show)
		{
			m_Scroller.Invalidate();
		}
	}

	#region Public buttons methods
	/// <summary>
	/// A hash of 0 never matches, so such groups always get their own button; otherwise the result
	/// is FindIndex's, -1 when absent.
	/// </summary>
	private int FindButton(int hash)
	{
		if (hash == 0)
		{
			return invalidIndex;
		}

		return m_Items.FindIndex(btn => btn.defaultGroup.hash == hash);
	}

	/// <summary>
	/// Lighting is borrowed and the cross section hidden only while icons are rendered, then both
	/// are restored. Bag buttons come first, then groups of the current bag, and groups sharing a
	/// hash are merged into one button.
	/// </summary>
	private void CreateButtons(float initScrollPosition = 0f)
	{
		GameCamera.Instance.BorrowLightFromMainCameraToTextureCamera(true);

		m_Items = new List<InventoryButton>();

		bool wasCrossSectionOn = false;
		if( model.CrossSectionMgr )
		{
			wasCrossSectionOn = model.CrossSectionMgr.isShown;
			model.CrossSectionMgr.ShowCrossSection(false);
		}

		// Put your workGroups into your inventory first
		if (model.hasBox)
		{
			for (int i = 0; i < model.Box.bags.Count; ++i )
			{
				Bag bag = model.Box.bags[i];
				if(!bag.assembled 
					|| bag == model.Box.currentBag
					|| bag.workGroupStore.empty)
				{
					continue;
				}

				// The group of the bag's first assembled part stands for the whole bag; bags whose
				// group is the current work group or is null get no button.
				Group randomGroup = bag.assembledParts[0].Group;
				if (randomGroup == model.WorkGroup)
				{
					continue;
				}

				// Check if static group exists.
				if (randomGroup == null)
				{
					continue;
				}

				InventoryButton btn = new InventoryButton( randomGroup
                    , new Vector2(btnWidth,this.btnWidth)
                    , true, true, true, false
                    );
				btn.renderItem = true;
				m_Items.Add(btn);
			}
		}
		
		for (int i = 0; i < model.PartGroups.Count; ++i)
		{
			// With a box loaded, a group is skipped when its base part belongs to another bag. A
			// single group that is the current bag's initial part is also skipped, except while
			// the tutorial is running. Without a box, every group is kept.
			Bag box = model.hasBox ? model.Box.currentBag : null;
			// skip groups outside the current bag and its initial single part
			if (box != null && (  model.PartGroups[i].basePart.Bag != box
                                  || (   model.PartGroups[i].single 
                                         && box.initialPart == model.PartGroups[i].basePart 
                                         && (Tutorial.Instance == null || Tutorial.Instance.finished)
                                         )
				                  )
			)
			{continue;}

			// For example, a second group with the same hash as an existing button is added to
			// that button instead of creating a new one.
			int btnIndex = FindButton(model.PartGroups[i].hash);

			if (btnIndex == invalidIndex)
			{
				InventoryButton btn = new InventoryButton(model.PartGroups[i]
                	, new Vector2(btnWidth, btnWidth)
                	, true, false, true, false
                	);
				btn.renderItem = true;
				m_Items.Add(btn);
			}
			else
			{
				m_Items[btnIndex].AddItem(model.PartGroups[i]);
			}
		}

		for(int i = 0; i < m_Items.Count; ++i )
		{
			m_Items[i].SortItems();
			m_Items[i].RenderIcon(true);
		}
		
		if(model.CrossSectionMgr) model.CrossSectionMgr.ShowCrossSection(wasCrossSectionOn);
		m_Scroller.ScrollPosition = initScrollPosition;
		if (initScrollPosition.Equals(0f))
		{
			m_Scroller.Selection = 0;
			m_Scroller.Selection = invalidIndex;
		}
		// The call is made by method name after 0.01 seconds, so renaming the scroller's
		// Invalidate would break it without a compile error.
		m_Scroller.Invoke("Invalidate", 0.01f);

		GameCamera.Instance.BorrowLightFromMainCameraToTextureCamera(false);
	}

	/// <summary>
	/// Returns the index of the button holding the group: the button it merged into, or the new
	/// button's insert position. An index of invalidIndex means the position is chosen by volume.
	/// </summary>
	private int CreateButton(Group group, int index, bool defaultView, bool orthoProjection = false, bool renderItem = false)
	{
		GameCamera.Instance.BorrowLightFromMainCameraToTextureCamera(true);

		if (m_Items == null)
		{
			m_Items = new List<InventoryButton>();
		}

		int reusableGroupIndex = FindButton(group.hash);

		if (reusableGroupIndex == invalidIndex)
		{
			if (index == invalidIndex)
			{
				// For example, with volumes [5, 3, 1] and a new group of volume 4, FindIndexBySize
				// returns 1, giving [5, 4, 3, 1].
				index = FindIndexBySize(group);
			}
				
            InventoryButton btn = new InventoryButton(group
				, new Vector2(btnWidth,btnHeight), defaultView, false, orthoProjection, true
				);
			btn.renderItem = renderItem;
			if (index < 0 || index >= m_Items.Count)
			{
				m_Items.Add(btn);
			}
			else
			{
				m_Items.Insert(index, btn);
			}
		}
		else
		{
			m_Items[reusableGroupIndex].AddItem(group);
			m_Items[reusableGroupIndex].invalidate = true;
			m_Items[reusableGroupIndex].renderItem = renderItem;
		}
			
		m_Scroller.Invalidate();

		GameCamera.Instance.BorrowLightFromMainCameraToTextureCamera(false);

		return (reusableGroupIndex == invalidIndex ? index : reusableGroupIndex);
	}

	/// <summary>
	/// An out-of-range index is ignored.
	/// </summary>
	private void DestroyButton(int index)
	{
		if (index < 0 || index >= m_Items.Count)
		{
			return;
		}

		m_Items[index].Destroy();
		m_Items.RemoveAt(index);

		m_Scroller.Invalidate();
	}

	public void DestroyButton(Group group)
	{
		// Only a button that holds just this group is removed; merged buttons with more than one
		// group stay.
		int index = m_Items.FindIndex(ib => ib.defaultGroup == group && ib.multiCount == 1);
		if (index < 0)
		{
			return;
		}
		DestroyButton(index);
	}

	public void DestroyButtons(bool destroyAssembledBags = true)
	{
		if (m_Items == null || m_Items.Count == 0)
		{
			return;
		}

		// After RemoveAt, the i-- keeps the loop from skipping the element that moved into slot i.
		// When destroyAssembledBags is false, bag buttons survive.
		for (int i = 0; i < m_Items.Count; ++i)
		{
			if (!destroyAssembledBags && m_Items[i].isBag)
			{
				continue;
			}

			m_Items[i].Destroy();
			m_Items.RemoveAt(i);
			i--;
		}

		m_DraggedButtonIndex = invalidIndex;
		currentItem = null;

		m_Scroller.Invalidate();
	}

	/// <summary>
	/// Walks back from the end while the new volume is larger and returns the slot after the first
	/// item that is not smaller. The result assumes the list is in descending volume order and is
	/// always in the range 0..Count. Equal volumes go after existing items.
	/// </summary>
	private int FindIndexBySize(Group group)
	{
		float volume = group.volume;
		int i = m_Items.Count - 1;
		for(; (i >= 0) && (volume > m_Items[i].defaultGroup.volume); --i)
		{
            // decrementing (i--) happens in for-loop
		}
		return i + 1;
	}
	#endregion

	#region Drag & drop
	public void BeginDrag(Vector3 screenPos)
	{
		if (currentItem == null)
		{
			return;
		}
		BeginDrag(currentItem, screenPos);
	}

	public void BeginDrag(InventoryButton inventoryButton, Vector3 screenPos)
	{
		// During the tutorial, dragging is blocked while it is advancing, up to and including
		// GiveUsAMoment, and between HighlightBottomParts and HighlightBottomParts_Done.
		if (!Tutorial.Instance.finished)
		{
			if (Tutorial.Instance.advancing)
			{
				return;
			}

			if (Tutorial.Instance.progress <= Tutorial.E_Progress.GiveUsAMoment)
			{
				return;
			}

			if (Tutorial.Instance.progress >= Tutorial.E_Progress.HighlightBottomParts
				&& Tutorial.Instance.progress < Tutorial.E_Progress.HighlightBottomParts_Done)
			{
				return;
			}
		}

		// The drag group decides whether a drag really started; only then are the button index
		// recorded, the list redrawn and the sound played.
		m_IsDragActive = Player.Instance.BlackBoard.DragGroup.BeginDrag(inventoryButton.defaultGroup, screenPos);
		if (m_IsDragActive)
		{
			m_DraggedButtonIndex = m_Items.FindIndex(item => item == inventoryButton);
			m_Scroller.Invalidate();

			Player.Instance.PlaySound(SoundDragStart);
		}
	}

	public void EndDrag()
	{
		if (Player.Instance.IsDragging)
		{
			// Success passed to the drag group is whether the model's work group is empty.
			bool successfullyPlaced = model.WorkGroup.empty;
			Player.Instance.BlackBoard.DragGroup.EndDrag(successfullyPlaced);
        }

		m_Scroller.Selection = invalidIndex;
		m_DraggedButtonIndex = invalidIndex;
		currentItem = null;
    }
	
	/// <summary>
	/// m_DraggedButtonIndex is cleared by EndDrag right after DragGroup.EndDrag returns, so if this
	/// event arrives later the range check returns early and nothing is removed.
	/// </summary>
	private void OnDragEnds(Group originalGroup, Group draggedGroup, bool successfullyPlaced)
	{
		if (m_DraggedButtonIndex < 0 || m_DraggedButtonIndex >= m_Items.Count)
		{
			return;
		}

		if (successfullyPlaced)
		{
			// A single button is removed outright; a multi button only loses the placed group, and
			// it is removed once its count reaches zero.
			if (m_Items[m_DraggedButtonIndex].isSingle)
			{
				DestroyButton(m_DraggedButtonIndex);
			}
			else
			{
				m_Items[m_DraggedButtonIndex].RemoveItem(originalGroup);
                if (m_Items[m_DraggedButtonIndex].multiCount == 0)
				{
                    DestroyButton(m_DraggedButtonIndex);
				}
			}
		}
		else
		{
			Player.Instance.PlaySound(SoundDragCancel);
		}
		m_Scroller.Invalidate();
	}
	#endregion

	private void OnWorkGroupReturn(Group newGroup)
	{
		Player.Instance.PlaySound(SoundPutBack);
		StartCoroutine(_AnimateWorkGroupReturn(newGroup));
	}

	private IEnumerator _AnimateWorkGroupReturn(Group newGroup)
	{
		WaitForEndOfFrame waitOneFrame = new WaitForEndOfFrame();

		// The start point is taken before the camera reset, so it matches where the group was on
		// screen.
		Vector3 screenPos = GameCamera.Instance.WorldCamera.WorldToScreenPoint(newGroup.position);
		Vector2 canvasPos = m_AnimatedItemImage.Canvas.ScreenToCanvasPoint(screenPos);

		GameCamera.Instance.ResetOrbitCamera();

		// Create new material for our item render.
		Material oldMaterial = m_AnimatedItemImage.Material;
		// The copy keeps the shared material unchanged; the copy and its render texture are
		// destroyed when the animation ends.
		Material newMaterial = new Material(m_AnimatedItemImage.Material);
		newMaterial.name = "AnimatedItemImageMaterial";
		newMaterial.mainTexture = CreateWgTexture(newGroup);

		int buttonIndex = CreateButton(newGroup, invalidIndex, true, true);

		// The button's own icon is hidden during the flight, so the item is not drawn twice.
		m_Items[buttonIndex].renderItem = false;
		GameCamera.Instance.RevertOrbitCameraAfterReset();

		m_Scroller.StopScrolling();
		m_Scroller.Selection = buttonIndex;

		// wait for textures to be regenerated
		yield return waitOneFrame;
		yield return waitOneFrame;

		// setup our new material
		m_AnimatedItemImage.Material = newMaterial;
		m_AnimatedItemImage.Mapping = new Rect(0, 0, 1, 1);

		// save initial rect
		Rect initRect = m_AnimatedItemImage.GuiTransform.LocalPosition;
		Vector2 initScale = m_AnimatedItemImage.GuiTransform.LocalScale;
		float initRot = m_AnimatedItemImage.GuiTransform.LocalRotation;

		// setup our inventory image transform
		Rect newRect = initRect; 
		// For example, at an aspect of 16/9 a width of 1600 becomes 900.
		newRect.width /= GameCamera.Instance.WorldCamera.aspect;
		newRect.center = canvasPos;
		m_AnimatedItemImage.GuiTransform.LocalPosition = newRect;

		// The scale is multiplied by the texture camera's FOV over the world camera's; for
		// example, 30 over 60 halves it.
		m_AnimatedItemImage.GuiTransform.LocalScale *= GameCamera.Instance.TextureCamera.fieldOfView / GameCamera.Instance.WorldCamera.fieldOfView;

		// invalidate scrolling list
		m_Scroller.Invalidate();
		// wait again
		yield return waitOneFrame;
		yield return waitOneFrame;

		m_AnimatedItemImage.IsVisible = true;

		// start animation here!
		float wstart = m_AnimatedItemImage.GuiTransform.LocalPosition.width;
		Vector2 startPos = newRect.center;
		Vector2 p1 = Vector2.zero;
		Vector2 p2 = Vector2.zero;
		// Control points depend on which half of the canvas the start lies in: starts with a
		// larger y bend through the corner at full width and height, the others through the corner
		// at full width and zero height.
		if (startPos.y > (m_AnimatedItemImage.Canvas.ScreenSize.y / 2))
		{
			p1 = new Vector2(m_AnimatedItemImage.Canvas.ScreenSize.x, m_AnimatedItemImage.Canvas.ScreenSize.y);
			p2 = new Vector2(m_AnimatedItemImage.Canvas.ScreenSize.x * 0.4f, m_AnimatedItemImage.Canvas.ScreenSize.y * 0.75f);
		} 
		else 
		{
			p1 = new Vector2(m_AnimatedItemImage.Canvas.ScreenSize.x, 0f);
			p2 = new Vector2(m_AnimatedItemImage.Canvas.ScreenSize.x * 0.4f, m_AnimatedItemImage.Canvas.ScreenSize.y * 0.25f);
		}

		float initTime = Time.time;
		// t runs from 0 to just under 1 over PutBackAnimDuration. The target rect is read every
		// frame, so the flight follows the slot if it moves, and the final assignment snaps
		// exactly onto the slot.
		while (Time.time - initTime < PutBackAnimDuration)
		{
			float t = (Time.time - initTime) / PutBackAnimDuration;
			float wnew = Mathf.SmoothStep(wstart, m_Items[buttonIndex].TrueScreenRect.width, t);
			newRect = m_AnimatedItemImage.GuiTransform.LocalPosition;
			newRect.width = wnew;
			newRect.height = wnew;
			newRect.center = Bezier3(startPos, p1, p2, m_Items[buttonIndex].TrueScreenRect.center, t);
			m_AnimatedItemImage.GuiTransform.LocalPosition = newRect;
			yield return waitOneFrame;
		}
		m_AnimatedItemImage.GuiTransform.LocalPosition = m_Items[buttonIndex].TrueScreenRect;
		yield return waitOneFrame;

		// animation completed here.
		m_AnimatedItemImage.IsVisible = false;
		m_AnimatedItemImage.GuiTransform.LocalScale = initScale;
		m_AnimatedItemImage.GuiTransform.LocalRotation = initRot;
		m_AnimatedItemImage.GuiTransform.LocalPosition = initRect;

		// restore material
		m_AnimatedItemImage.Material = oldMaterial;
		Destroy(newMaterial.mainTexture);
		newMaterial.mainTexture = null;
		Destroy(newMaterial);

		// The button's icon shows again only after the overlay is hidden and reset.
		m_Items[buttonIndex].renderItem = true;
		m_Scroller.Selection = invalidIndex;
		m_Scroller.Invalidate();

		//finally!
		GameCamera.Instance.ResetOrbitCameraView();
	}

	/// <summary>
	/// The 512-pixel square texture is owned by the caller; _AnimateWorkGroupReturn destroys it.
	/// </summary>
	private RenderTexture CreateWgTexture(Group group)
	{
		int textureSize = 512;
		RenderTexture wgTexture = new RenderTexture(textureSize, textureSize, 8, RenderTextureFormat.ARGB32);
		wgTexture.name = "InventoryWG";

		GameCamera.Instance.SetupRenderToTexture(false);
		GameCamera.Instance.RenderToTexture(
			wgTexture, GameCamera.Instance.TextureCamera, null 
		);

		return wgTexture;
	}

	private void OnWorkGroupChanged(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason)
	{
	}

	/// <summary>
	/// This is the only place these model events are subscribed; OnDestroy removes them from
	/// whichever model is current.
	/// </summary>
	private void OnModelPreChange(Model oldModel, Model newModel)
	{
		if (oldModel != null)
		{
			oldModel.WorkGroupReturn -= OnWorkGroupReturn;
			oldModel.WorkGroupChanged -= OnWorkGroupChanged;
		}
	
		if (newModel != null)
		{
			newModel.WorkGroupReturn += OnWorkGroupReturn;
			newModel.WorkGroupChanged += OnWorkGroupChanged;
		}
	}

	/// <summary>
	/// The rebuild starts with the scroll position at 0.
	/// </summary>
	private void OnModelPostChange(Model newModel)
	{
		DestroyButtons();
		CreateButtons();
	}

	/// <summary>
	/// Bag buttons are removed too, since DestroyButtons defaults to destroying them.
	/// </summary>
	private void OnModelShowBox(Model newModel)
	{
		DestroyButtons();
	}

	private void OnRequiredParts(List<Part> parts, List<MultiPart> multiParts)
	{
		m_Scroller.Invalidate();
	}
	
	private void OnPageWasFinished(bool leftPage, int finishedIndex)
	{
	}

    /// <summary>
    /// Unity runs this message as a coroutine, so the repaint happens one frame after focus
    /// returns.
    /// </summary>
    private IEnumerator OnApplicationFocus(bool focus)
    {
        yield return null;
		if (focus)
		{
			RepaintButtons();
		}
    }

	public void RepaintButtons()
	{
		// Ensure that we're not loading upcoming model.
		if (model != null && model.WorkGroup != null)
		{
			model.WorkGroup.Show(E_ShowStyle.Hide, true);

			DestroyButtons();
			// The rebuild keeps the scroll position last seen in UpdateRenderer instead of jumping
			// to the top.
			CreateButtons(m_lastScrollPosition);

			model.WorkGroup.Show(E_ShowStyle.Normal, true);
		}
	}

	/// <summary>
	/// Before InventoryBlinking the list is held at position 0; at ConnectFirstPart or while
	/// advancing, it is pinned at the last rendered position.
	/// </summary>
	private void OnScrolling()
	{
		if (!Tutorial.Instance.finished)
		{
			if (Tutorial.Instance.progress < Tutorial.E_Progress.InventoryBlinking)
			{
				m_Scroller.StopScrolling();
				m_Scroller.SetScrollPosition(0);
			}
			else if (Tutorial.Instance.progress == Tutorial.E_Progress.ConnectFirstPart
				|| Tutorial.Instance.advancing)
			{
				// Lock scrolling after circle appears.
				m_Scroller.StopScrolling();
				m_Scroller.ScrollPosition = m_lastScrollPosition;
			}
		}
	}

	/// <summary>
	/// Cubic Bezier in Horner form. At t=0 it gives s; at t=1 the s, st and et terms cancel and it
	/// gives e; st and et are the control points.
	/// </summary>
	private Vector2 Bezier3(Vector2 s, Vector2 st, Vector2 et, Vector2 e, float t)
	{
		return (((-s + 3 * (st - et) + e) * t + (3 * (s + et) - 6 * st)) * t + 3 * (st - s)) * t + s;
	}
}
