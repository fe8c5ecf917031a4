/*
 * Drives the main screen stack from game events. Each Game event handler pops views and pushes the
 * matching screen. The game-mode screen is the base onto which the workbench, paint shop, sticker
 * studio and photo studio screens are pushed. Handlers are hooked in OnInitialize and unhooked in
 * OnDeinitialize, which skips the unhooking if Game.Instance is already gone. Tutorial state
 * decides whether a model change also opens the workbench, and whether the tutorial screen goes
 * under the box screen.
 */
using UnityEngine;

// ------------------------------------------------------------
// Application single views
// ------------------------------------------------------------

public sealed class GuiFrontendMain : GuiFrontendTelrotro
{
    /// <summary>
    /// These names are the keys passed to PushView, PopViewsUntil and Contains, and are compared
    /// against view names.
    /// </summary>
    public const string viewName_ScreenBox = "Screen_Box";
    public const string viewName_ScreenWorkbench = "Screen_Workbench";
    public const string viewName_ScreenPaintShop = "Screen_PaintShop";
    public const string viewName_ScreenStickerStudio = "Screen_StickerShop";
    public const string viewName_ScreenPhotoStudio = "Screen_PhotoStudio";
    public const string viewName_ScreenGameMode = "Screen_GameMode";

    protected override void OnInitialize()
    {
        base.OnInitialize();
        Game.Instance.ModelPostChange += OnModelPostChange;
        Game.Instance.ModelShowBox += OnModelShowBox;
        Game.Instance.ShowWorkbench += OnShowWorkbench;
        Game.Instance.ShowPaintShop += OnShowPaintShop;
        Game.Instance.ShowStickerShop += OnShowStickerShop;
        Game.Instance.ShowPhotoStudio += OnShowPhotoStudio;
        Game.Instance.ShowGameMode += OnShowGameMode;
    }

    protected override void OnDeinitialize()
    {
        if (Game.Instance != null)
        {
            Game.Instance.ModelPostChange -= OnModelPostChange;
            Game.Instance.ModelShowBox -= OnModelShowBox;
            Game.Instance.ShowWorkbench -= OnShowWorkbench;
            Game.Instance.ShowPaintShop -= OnShowPaintShop;
            Game.Instance.ShowStickerShop -= OnShowStickerShop;
            Game.Instance.ShowPhotoStudio -= OnShowPhotoStudio;
            Game.Instance.ShowGameMode -= OnShowGameMode;
        }
        base.OnDeinitialize();
    }
    
    protected override void OnViewPopped(GuiView view)
    {
        // Closing the celebration screen sends the player back to game mode; this runs before the
        // base handler resets the static hint.
        if (view.name == GuiMenuWorkbench.viewName_ScreenCelebrationModel)
        {
            if (Game.Instance != null)
            {
                Game.Instance.OpenGameMode();
            }
        }
        
        base.OnViewPopped(view);
    }    

    //**************************************************************

    private void OnModelPostChange(Model newModel)
    {
        // Jobs view is released when new model is comming, so ignore!
        if (TopView is GuiViewJobs) return;

        // The stack is rebuilt from empty, with game mode as its only screen before the workbench
        // decision.
        PopAllViews();
        PushView(viewName_ScreenGameMode);

        // With no model the workbench stays closed; a model opens it only while it is not
        // completed.
        bool openWorkbench = (Game.Instance.Model != null)  ? 
                                 !Game.Instance.Model.completed
               
                                 : false;

        // During the tutorial the workbench opens only before the FinishModel_Menu step; at or
        // past that step game mode stays on top.
        openWorkbench &= !Tutorial.Instance.inProgress || Tutorial.Instance.progress < Tutorial.E_Progress.FinishModel_Menu;

        if (openWorkbench)
        {
            
            Game.Instance.OpenWorkbench();
        }
    }

    private void OnModelShowBox(Model newModel)
    {
        PopAllViews();
        // The tutorial screen is pushed first so it sits beneath the box screen; PushTutorial adds
        // it only while a tutorial runs.
        PushTutorial();
        PushView(viewName_ScreenBox);
    }

    private void OnShowGameMode(bool show)
    {
        if (show)
        {
            // Only a show request acts; a hide request leaves the stack as it is.
            PopViewsUntil(viewName_ScreenGameMode);
        }
    }

    private void OnShowWorkbench(bool show)
    {
        ShowFromGameMode(viewName_ScreenWorkbench, show);
    }

    private void OnShowPaintShop(bool show)
    {
        ShowFromGameMode(viewName_ScreenPaintShop, show);
    }

    private void OnShowStickerShop(bool show)
    {
        ShowFromGameMode(viewName_ScreenStickerStudio, show);
    }

    private void OnShowPhotoStudio(bool show)
    {
        ShowFromGameMode(viewName_ScreenPhotoStudio, show);
    }

    /// <summary>
    /// Shared by the four shop handlers: the stack is unwound to the game-mode screen before the
    /// requested screen is pushed, so switching between them replaces the previous one instead of
    /// stacking on it.
    /// </summary>
    private void ShowFromGameMode(string viewName, bool show)
    {
        if (show)
        {
            PopViewsUntil(viewName_ScreenGameMode);
            PushView(viewName);
        }
    }

    /// <summary>
    /// The stack is cleared either way; closing the editor rebuilds game mode and asks Game to open
    /// the photo studio, and modelNameId and packageName are not used here.
    /// </summary>
    protected override void OnShowPhotoEditor(bool show, int modelNameId, string packageName)
    {
        PopAllViews();
        if (show)
        {
            PushView(viewName_ScreenPhotoEditor);
        }
        else
        {
            PushView(viewName_ScreenGameMode);
            Game.Instance.OpenPhotoStudio();
        }
    }

    protected override void PushTutorial()
    {
        // The Contains check keeps a second tutorial screen from being pushed when one is already
        // stacked.
        if (Tutorial.Instance.inProgress && !Contains(viewName_ScreenTutorial))
        {
            PushView(viewName_ScreenTutorial);
        }
    }
}
