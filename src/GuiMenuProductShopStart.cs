/// <summary>
/// Start screen with four buttons, each of which opens the shop view for one product type. A press
/// pushes the shop view by name. If the view is a GuiMenuProductShop, it sets that view's category
/// and closes this menu.
/// </summary>
public sealed class GuiMenuProductShopStart : GuiMenu
{
    GuiButton m_buttonModels;
    GuiButton m_buttonBundles;
    GuiButton m_buttonPaints;
    GuiButton m_buttonStickers;

    public GuiMenuProductShopStart()
        : base() { }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        m_buttonModels = this.GetChild<GuiButton>("buttons/button_models", false);
        m_buttonBundles = this.GetChild<GuiButton>("buttons/button_bundles", false);
        m_buttonPaints = this.GetChild<GuiButton>("buttons/button_paints", false);
        m_buttonStickers = this.GetChild<GuiButton>("buttons/button_stickers", false);

        m_buttonModels.Released = (GuiButton button) => { OpenShopCategory(E_ProductType.Model); };
        m_buttonBundles.Released = (GuiButton button) => { OpenShopCategory(E_ProductType.Bargain); };
        m_buttonPaints.Released = (GuiButton button) => { OpenShopCategory(E_ProductType.Paint); };
        m_buttonStickers.Released = (GuiButton button) => { OpenShopCategory(E_ProductType.Sticker); };
    }

    protected override void OnDeinitialize()
    {
        base.OnDeinitialize();
    }

    protected override void OnVisible()
    {
        base.OnVisible();
    }

    protected override void OnHidden()
    {
        base.OnHidden();
    }

    protected override bool OnEscape()
    {
        return false;
    }

    void OpenShopCategory(E_ProductType cat)
    {
        GuiView view = Frontend.PushView(GuiFrontendHub.viewName_ScreenShop);
        GuiMenuProductShop sh = view as GuiMenuProductShop;

        // A view of any other type leaves this start screen open and unchanged.
        if (sh)
        {
            sh.SetProductCategory(cat);
            Close();
        }
    }
};
