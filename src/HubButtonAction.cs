/*
 * Hub-scene button handler that, when the required GuiButton is released, runs the
 * inspector-chosen action. It can open the shop, collection or photo gallery screen, an external
 * web page, or the workbench for the current model. It subscribes in Awake after base setup and
 * unsubscribes in OnDestroy before base teardown. Settings has no case and falls through to
 * default, doing nothing.
 */
using UnityEngine;

[RequireComponent(typeof(GuiButton))]
public class HubButtonAction : ButtonActionBase
{
    static readonly string socialClubUrl = "http://www.social-club.example/application";

    private Model model { get { return Game.Instance.Model; } }

    private enum Action
    {
        None,
        Shop,
        Collection,
        SocialClub,
        PhotoAlbum,
        Workbench,
        Settings
    }

    [SerializeField]
    private Action m_Action;
    [SerializeField]
    private string m_Argument;
    [SerializeField]
    private bool m_Log;

    void Awake()
    {
        base.Awake();
        m_Button.Released += OnButtonReleased;
    }

    void OnDestroy()
    {
        m_Button.Released -= OnButtonReleased;
        base.OnDestroy();
    }

    protected void OnButtonReleased(GuiButton button)
    {
        switch (m_Action)
        {
        case Action.None: break;
        case Action.Shop:
        {
            // Marks the shop bubble as seen, fades in at once and records the shop opening before
            // pushing the shop screen.
            GameSave.ShopBubbleShown = 1;
            GuiFader.FadeInNow();
            Shop.ShopOpened();
            ShowScreen(GuiFrontendHub.viewName_ScreenShop);
        }
            break;

        case Action.Collection:
        {
            ShowScreen(GuiFrontendHub.viewName_ScreenCollection);
        }
            break;

        case Action.SocialClub:
        {
            ShowWeb(socialClubUrl);
            // The saved news counter is only raised to the configured value here, never lowered;
            // the visit is then reported to analytics.
            if (GameSettings.Generic.NewsInSocialClub > GameSave.NewsInSocialClub)
                GameSave.NewsInSocialClub = GameSettings.Generic.NewsInSocialClub;
            Analytics.ReportSocial(socialClubUrl, "none", "none", "none");
        }
            break;

        case Action.PhotoAlbum:
        {
            ShowScreen(GuiFrontendHub.viewName_PhotoGallery);
        }
            break;

        case Action.Workbench:
        {
            OpenWorkbench();
        }
            break;

        default: break;
        }
    }

    private void ShowWeb(string url)
    {
        Etcetera.ShowWeb(url);
    } 

    private void OpenWorkbench()
    {
        // FindIndex returns -1 when no product's package name matches the saved current model, and
        // that -1 is passed straight to OpenWorkbenchWithModel.
        int index = ProductIndexLoader.Instance.productDlcs.FindIndex(mdlc => mdlc.ProductInfo.PackageName == GameSave.CurrentModel);
        Hub.Instance.OpenWorkbenchWithModel(index);
    } 
}
