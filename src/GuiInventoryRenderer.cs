/*
 * Renders one inventory slot: an item image and stack count for an InventoryButton, dimmed when
 * none of its groups can be placed or the tutorial hides it, and enlarged while pressed. Assigning
 * Data runs OnData, which gives the item its own copy of the image's original material and then
 * calls UpdateItem to work out visibility, placeability, alpha and size. OnHandleEvent turns
 * touches into isPressed changes and sets the owning GuiInventory's currentItem, but only while
 * the slot is enabled. OnInitialize must run before Data is set, because it resolves the image,
 * the count and the original rect.
 */
using System;

using UnityEngine;

public class GuiInventoryRenderer : GuiListItemRenderer
{
    private const string IMAGE = "/Item/Image";
    private const string COUNT = "/Item/Count/Value";

    private const string DISABLED = "Disabled";
	
	/// <summary>
	/// Static counter shared by every renderer; it is appended to each cloned material's name so
	/// that the names differ.
	/// </summary>
	private static int m_MaterialNameSuffix = 0;

    /// <summary>
    /// Raised at the end of every UpdateItem with the computed placeability and this renderer.
    /// </summary>
    public static event Action<bool, GuiInventoryRenderer> CanBePlaced;

    private Model model
    {
        get
        {
            return Game.Instance.Model;
        }
    }
    private GuiInventory m_Inventory;
    private InventoryButton m_Data;
    private GuiImage m_Image;
    private GuiText m_Count;
    /// <summary>
    /// Set by UpdateItem; touch handling reads it, so a disabled slot clears the inventory's
    /// current item instead of being pressed.
    /// </summary>
    private bool m_Enabled;

    private Material    m_OriginalMtl;
    /// <summary>
    /// Base image rect captured in OnInitialize; UpdateRect always grows from this copy, so
    /// repeated presses never make the image bigger and bigger.
    /// </summary>
    private Rect        m_OriginalLocalRect;

    public InventoryButton Data
    {
        get
        {
            return m_Data;
        }
        set
        {
            m_Data = value;
            OnData();
        }
    }

    public void UpdateItem(bool isDragged)
    {
        m_Data.invalidate = false;
        // When the item is dragged or not rendered, one piece counts as taken out, so a multiCount
        // of 3 shows 2.
        int k = (isDragged || !m_Data.renderItem) ?
                        (m_Data.multiCount - 1) : (m_Data.multiCount);
        m_Count.Text = k.ToString();
        // In the normal case the image is shown and the count only for stacks. Otherwise the image
        // stays only if a multi stack still has more than one piece, and everything is hidden in
        // the remaining cases.
        if (!isDragged && m_Data.renderItem)
        {
            if (m_Data.multiCount > 0 && !m_Data.isSingle)
            {
                m_Count.IsVisible = true;
            }
            else
            {
                m_Count.IsVisible = false;
            }
            m_Image.IsVisible = true;
        }
        else if (!m_Data.isSingle && m_Data.multiCount > 1)
        {
            m_Image.IsVisible = true;
        }
        else
        {
            m_Image.IsVisible = false;
            m_Count.IsVisible = false;
        }

        bool canBePlaced = false;
        if (m_Data.defaultGroup != null)
        {
            // Checks the first multiCount groups and stops at the first placeable one, so groups
            // must hold at least multiCount entries.
            for (int i = 0; i < m_Data.multiCount; i++)
            {
                if (m_Data.groups[i].CanBePlaced(false))
                {
                    canBePlaced = true;
                    break;
                }
            }
            // For a work group while a box exists, placing also needs the part's bag to be
            // assembled, and the box's current bag too if it has one.
            if (canBePlaced && model.hasBox && m_Data.defaultGroup.isWorkGroup)
            {
                if (!m_Data.defaultGroup.basePart.Bag.assembled ||
                    (model.Box.currentBag != null && !model.Box.currentBag.assembled))
                {
                    canBePlaced = false;
                }
            }
        }
        if (CanBePlaced != null)
        {
            CanBePlaced(canBePlaced, this);
        }

        bool isHidden = false;

        // An unfinished tutorial hides the slot up to FirstClosedPage and again from
        // AddingFirstPiece up to, but not including, DrillTutorial.
        if (!SingletonMonoBehaviourPersistent<Tutorial>.Instance.finished
            && SingletonMonoBehaviourPersistent<Tutorial>.Instance.progress <= Tutorial.E_Progress.FirstClosedPage)
        {
            isHidden = true;
        }

        // Hide on 5- 9page
        if (!SingletonMonoBehaviourPersistent<Tutorial>.Instance.finished &&
            (SingletonMonoBehaviourPersistent<Tutorial>.Instance.progress >= Tutorial.E_Progress.AddingFirstPiece &&
             SingletonMonoBehaviourPersistent<Tutorial>.Instance.progress < Tutorial.E_Progress.DrillTutorial))
        {
            isHidden = true;
        }

        if(canBePlaced && !isHidden)
        {
            // enable
            Color imageColor = Color.white;
            imageColor.a = 1.0f;
            m_Image.Color = imageColor;
            // Count alpha is only changed while the count is visible; a hidden count keeps its
            // earlier alpha.
            if (m_Count.IsVisible)
            {
                SetGuiAlpha(1.0f);
            }
            m_Enabled = true;
        }
        else
        {
            // disable
            Color imageColor = Color.white;
            imageColor.a = 0.2f;
            m_Image.Color = imageColor;
            if (m_Count.IsVisible)
            {
                SetGuiAlpha(0.2f);
            }
            m_Enabled = false;
        }
        UpdateRect();
    }

    protected override void OnClearData()
    {
        this.Data = null;
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        m_Image = this.GetChild<GuiImage>(IMAGE, false);
        m_Count = this.GetChild<GuiText>(COUNT, false);
        m_Inventory = this.Parent.GetComponent<GuiInventory>();
        // Keeps the prefab material so OnData can clone it for each item.
        m_OriginalMtl = m_Image != null ? m_Image.Material : null;
        m_OriginalLocalRect = m_Image.GuiTransform.LocalPosition;

        if (!SingletonMonoBehaviourPersistent<Tutorial>.Instance.finished)
        {
            // Subscribed only while the tutorial is unfinished; removing a handler that was never
            // added, as OnDeinitialize may do, has no effect on a C# event.
            SingletonMonoBehaviourPersistent<Tutorial>.Instance.AdvanceTutorial += OnTutorialAdvance;
        }
    }

    protected override void OnDeinitialize()
    {
        if (SingletonMonoBehaviourPersistent<Tutorial>.Instance != null)
        {
            SingletonMonoBehaviourPersistent<Tutorial>.Instance.AdvanceTutorial -= OnTutorialAdvance;
        }

        base.OnDeinitialize();
    }

    /// <summary>
    /// Grows the rect by delta on every side and keeps its center: (0,0,50,50) with delta 10
    /// becomes (-10,-10,70,70).
    /// </summary>
    private void ResizeRect(ref Rect rc, float delta)
    {
        rc.x -= delta;
        rc.y -= delta;
        rc.width += delta * 2.0f;
        rc.height += delta * 2.0f;
    }

    private void UpdateRect()
    {
        if (m_Data.isPressed)
        {
            Rect rect = m_OriginalLocalRect;
            ResizeRect(ref rect, 10.0f);
            m_Image.GuiTransform.LocalPosition = rect;
        }
        else
        {
            m_Image.GuiTransform.LocalPosition = m_OriginalLocalRect;
        }
    }

    protected override void OnHandleEvent()
    {
        switch (GuiEvent.Current.EventType)
        {
            case GuiEvent.Type.TouchBegin:
                if (m_Enabled)
                {
                    // A repeated TouchBegin while already pressed changes nothing.
                    if (!m_Data.isPressed)
                    {
                        m_Data.isPressed = true;
                        UpdateRect();
                        m_Inventory.currentItem = m_Data;
                    }
                }
                else
                {
                    m_Inventory.currentItem = null;
                }
                break;
            case GuiEvent.Type.TouchMoved:
                {
                    // Keeps the item's screenRect in step with the slot while the touch moves.
                    m_Data.screenRect = GuiTransform.ScreenPosition;
                }
                break;
            case GuiEvent.Type.TouchCanceled:
            case GuiEvent.Type.TouchEnd:
                {
                    // Only an enabled slot is unpressed here.
                    if (m_Enabled)
                    {
                        m_Data.isPressed = false;
                        UpdateRect();
                    }

                }
                break;
        }
    }

    private void OnData()
    {
        if (m_Data != null)
        {
            m_Data.screenRect = this.GuiTransform.ScreenPosition;

            // UnityEngine.Object converts to false when null or destroyed, so items get no
            // material when the image had none.
            if (m_OriginalMtl)
            {
                // The clone is stored on the InventoryButton, so the same data shown again reuses
                // it instead of making another one.
                if (m_Data.material == null)
                {
                    m_Data.material = new Material(m_OriginalMtl);
                    m_Data.material.name += "_" + (m_MaterialNameSuffix++);
                    m_Data.material.SetTexture("_MainTex", m_Data.texture);
                }
                m_Image.Material = m_Data.material;
            }

            // The slot counts as dragged only while the player drags and this item is the
            // inventory's current one.
            bool drag = Player.Instance.IsDragging && (m_Inventory.currentItem == m_Data);
            UpdateItem(drag);
        }
    }

    private void SetGuiAlpha(float value)
    {
        // GetComponentInChildren also searches m_Count's own object, so the text found may be
        // m_Count itself.
        GuiText text = m_Count.GetComponentInChildren<GuiText>();
        GuiImage image = m_Count.GetComponentInChildren<GuiImage>();

        Color color = text.Color;
        color.a = value;
        text.Color = color;

        color = image.Color;
        color.a = value;
        image.Color = color;
    }

    private void OnTutorialAdvance(Tutorial.E_Progress progress, bool stepCompleted, bool advanceImmediately)
    {
        // Only completed steps redraw the scroller, which makes the slots run UpdateItem again
        // under the new tutorial progress.
        if (m_Inventory.scroller && stepCompleted)
        {
            m_Inventory.scroller.Invalidate();
        }
    }
}
