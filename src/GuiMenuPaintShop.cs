/*
 * Controls the paint shop menu. It wires the paint inventory and category panels and shows them
 * when Game raises ShowPaintShop. Each frame it sets the assemble, zoom reset and paint-all
 * buttons from the model state. Clear and paint-all go through a yes/no popup and act on the
 * inventory only when confirmed. The clear button tracks whether any paint is used, and the
 * inventory close button stays locked in the tutorial until progress reaches Painted_1.
 */
using UnityEngine;

public class GuiMenuPaintShop : GuiMenu
{
    private GuiButton m_ButtonAssemble;
    private GuiButton m_ButtonResetZoom;
    private GuiButtonHidingLabel m_ButtonClear;
    private GuiButton m_ButtonPaintAll;

    private GuiPaintsInventory m_PaintsInventory;
    private GuiPaintCategories m_PaintCategories;
    private GuiButton m_ButtonCloseInventory;

    private Model model { get { return Game.Instance.Model; } }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        m_ButtonAssemble = GetChild<GuiButton>("button_Assemble");
        m_ButtonResetZoom = GetChild<GuiButton>("button_ResetZoom");
        m_ButtonClear = GetChild<GuiButtonHidingLabel>("button_Clear");
        m_ButtonPaintAll = GetChild<GuiButton>("button_PaintAll");

        m_ButtonCloseInventory = GetChild<GuiButton>("scroller_Paints/CloseButton");

        // Child panels are searched including inactive objects and the first one found is used;
        // they are initialised here by hand and deinitialised in OnDeinitialize.
        GuiPaintsInventory[] paintsInventory = GetComponentsInChildren<GuiPaintsInventory>(true);
        m_PaintsInventory = paintsInventory.Length > 0 ? paintsInventory[0] : null;
        if (m_PaintsInventory != null)
            m_PaintsInventory.OnInitialize();

        GuiPaintCategories[] paintCategories = GetComponentsInChildren<GuiPaintCategories>(true);
        m_PaintCategories = paintCategories.Length > 0 ? paintCategories[0] : null;
        if (m_PaintCategories != null)
            m_PaintCategories.OnInitialize();

        Game.Instance.ShowPaintShop += OnShowPaintShop;

        m_ButtonClear.Released += OnClearReleased;
        m_PaintsInventory.UsedPaintCountChanged += UpdateClearButton;

        m_ButtonPaintAll.Released += OnPaintAllReleased;
    }

    protected override void OnDeinitialize()
    {
        if (m_PaintsInventory != null)
            m_PaintsInventory.OnDeinitialize();

        if (m_PaintCategories != null)
            m_PaintCategories.OnDeinitialize();
        // Unsubscribing is skipped when Game.Instance is already null.
        if (Game.Instance != null)
        {
            Game.Instance.ShowPaintShop -= OnShowPaintShop;
        }

        base.OnDeinitialize();
    }

    protected override void OnVisible()
    {
        base.OnVisible();

        SingletonMonoBehaviourPersistent<StaticHint>.Instance.ShowHint(5002, false, StaticHint.E_HintPriority.Low);

        UpdateClearButton();
    }

    protected override void OnHidden()
    {
        base.OnHidden();
    }

    /// <summary>
    /// Escape closes the shop only as far as the tutorial state allows, judged against
    /// AfterPainted.
    /// </summary>
    protected override bool OnEscape()
    {
        return CanBeClosedBasedUponTutorial(Tutorial.E_Progress.AfterPainted);
    }

    void OnShowPaintShop(bool show)
    {
        m_PaintsInventory.Show(show);
        m_PaintCategories.Show(show);

        if (show)
        {
            // Showing the shop also prepares the part selector's render texture for area scanning.
            Game.Instance.ModelPartSelector.PrepareRenderTextureForAreaScan(0);
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        bool modelCompleted = model ? model.completed : false;
        // noBox is true for a completed model with no box, or for a boxed model whose current bag
        // is assembled, and either disables Assemble. Example: hasBox with currentBag.assembled
        // disables it, while hasBox with no current bag keeps it enabled.
        bool noBox = model ? (!model.hasBox && modelCompleted || model.hasBox && model.Box.currentBag != null && model.Box.currentBag.assembled) : false;
        bool workGroupEmpty = model ? (model.WorkGroup == null || model.WorkGroup.empty) : true;

        // Assemble and zoom reset are hidden while the model chooser is shown.
        bool chooseModelVisible = GameGui.Instance.ChooseModel.isShown;

        bool canResetDesire = Player.Instance.BlackBoard.Desire.CanBeReset;

        m_ButtonResetZoom.IsEnabled = !workGroupEmpty && canResetDesire;
        m_ButtonAssemble.IsEnabled = model && !noBox;
        m_ButtonAssemble.IsVisible = !chooseModelVisible;
        m_ButtonResetZoom.IsVisible = !chooseModelVisible;
        m_ButtonPaintAll.IsVisible = !workGroupEmpty;

        // Only an unfinished tutorial touches the close button here, so OnAdvanceTutorial enables
        // it at End for all later frames.
        if (!tutorial.finished)
        {
            if (tutorial.progress < Tutorial.E_Progress.Painted_1)
                m_ButtonCloseInventory.IsEnabled = false;
            else
                m_ButtonCloseInventory.IsEnabled = true;
        }
    }

    void UpdateClearButton()
    {
        bool paintIsUsed = m_PaintsInventory.isAnyPaintUsed;
        m_ButtonClear.IsEnabled = paintIsUsed;
        // The button is enabled only while some paint is used, and its label text ID switches on
        // the same flag; this runs on show and on each UsedPaintCountChanged event.
        m_ButtonClear.TextID = paintIsUsed ? 1017: 1303;
    }

    void OnClearReleased(GuiButton button)
    {
        ShouldReallyUnpaintModel();
    }

    void OnPaintAllReleased(GuiButton button)
    {
        ShouldReallyPaintAll();
    }

    private void ShouldReallyUnpaintModel()
    {
        GuiViewPopupYesNoPaint popup = Frontend.PushView<GuiViewPopupYesNoPaint>();
        // If no popup could be pushed, nothing happens and the model keeps its paint.
        if (ObjectExtension.FastIsNull(popup))
        {
            return;
        }

        popup.Caption.TextID = 1015;
        popup.Text.TextID = 1016;

        // The inventory is unpainted only when the popup closes with true.
        popup.HasClosed += delegate(bool result)
        {
            if (result)
                m_PaintsInventory.UnpaintModel();
        };
    }

    private void ShouldReallyPaintAll()
    {
        GuiViewPopupYesNoPaint popup = Frontend.PushView<GuiViewPopupYesNoPaint>();
        if (ObjectExtension.FastIsNull(popup))
        {
            return;
        }

        popup.Caption.TextID = 1024;
        popup.Text.TextID = 1023;

        // The current colour is applied to the whole model only on a true result.
        popup.HasClosed += delegate(bool result)
        {
            if (result)
                m_PaintsInventory.PaintModelCurrentColor();
        };
    }

    protected override void OnAdvanceTutorial(Tutorial.E_Progress progress, bool stepCompleted, bool advanceImmediately)
    {
        if (progress == Tutorial.E_Progress.End)
        {
                m_ButtonCloseInventory.IsEnabled = true;
        }
    }
}
