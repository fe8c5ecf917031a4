/*
 * Runs the hub menu. It shows either a login button or an achievements button depending on the
 * achievements service, shows a shop bubble that hides itself after a delay, and keeps news badges
 * for the shop, collection and social club up to date. Login callbacks from GameAchievements and
 * CloudLogin each start a coroutine that swaps the two buttons. A flag set after an explicit cloud
 * login makes OnUpdate retry the achievements login each frame until LogUser clears it on success.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuiMenuHub : GuiMenu
{
    /// <summary>
    /// Badge numbers above this cap display as 99+.
    /// </summary>
    private const int MAX_NEWS_BADGE_COUNT = 99;
    
    private bool m_UserExplicitAuthentized;

    private GuiButton m_ButtonAchievements;
    private GuiButton m_ButtonLogin;
    private GuiImage m_ImageShopHint;
    /// <summary>
    /// Holds Time.timeSinceLevelLoad from when the bubble started; it is set to float.MaxValue once
    /// the bubble has been sent away.
    /// </summary>
    private float m_ShopHintInitTime;
    private GuiTransformInterpolator m_ShopBubbleInterpolator;

    [SerializeField]
    private float BubbleAutoHideTime = 5.0f;

    private GuiText m_NewsShop;
    private GuiText m_NewsCollection;
    private GuiText m_NewsSocialClub;

    private Model model { get { return Game.Instance.Model; } }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        m_ButtonAchievements = GetChild<GuiButton>("button_Achievements");
        m_ButtonLogin = GetChild<GuiButton>("button_Login");

        m_ButtonAchievements.Released = delegate(GuiButton button)
        {
            ShowAchievements();
        };

        m_ButtonLogin.Released = delegate(GuiButton button)
        {
            Login();
        };

        m_ButtonLogin.IsVisible = false;
        m_ButtonAchievements.IsVisible = false;



        m_NewsShop = GetChild<GuiText>("BottomGroup/button_Store/News/Label");
        m_NewsCollection = GetChild<GuiText>("BottomGroup/button_Collection/News/Label");
        m_NewsSocialClub = GetChild<GuiText>("BottomGroup/button_Social/News/Label");
        m_ImageShopHint = GetChild<GuiImage>("BottomGroup/button_Store/Hint");

        m_ShopBubbleInterpolator = m_ImageShopHint.GetComponent<GuiTransformInterpolator>();
        m_ShopBubbleInterpolator.Initialize();
        
        // Paired with the unsubscribe in OnDeinitialize so the shop event stops calling this menu
        // after teardown.
        Shop.ProductDownloadEnd += HandleDownloadEnd;

    }

    protected override void OnDeinitialize()
    {
        Shop.ProductDownloadEnd -= HandleDownloadEnd;

        base.OnDeinitialize();
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        Hub.Instance.OpenHub();

        UpdateNewsBadges();

        // The bubble starts at zero alpha and the interpolator animates it in; OnUpdate measures
        // its display time from m_ShopHintInitTime.
        if (GameSave.ShopBubbleShown == 0)
        {
            m_ImageShopHint.FadeAlpha = 0.0f;
            m_ShopHintInitTime = Time.timeSinceLevelLoad;
            m_ShopBubbleInterpolator.Play(false, false);
        }
        else
        {
            m_ImageShopHint.IsVisible = false;
        }
    }

    protected override void OnVisible()
    {
        base.OnVisible();

        if (GameAchievements.Instance.IsUserLogged())
        {
            m_ButtonLogin.IsVisible = false;
            m_ButtonAchievements.IsVisible = true;
        }
        else
        {
            m_ButtonAchievements.IsVisible = false;
            m_ButtonLogin.IsVisible = true;

            // The login button stays shown until the callback's LogUser run reports a logged-in
            // user.
            GameAchievements.Instance.AttemptToLogUser((bool logged) => { StartCoroutine(LogUser(logged)); });
        }
    }
    
    IEnumerator LogUser(bool value)
    {
        // With no achievement service, the buttons keep the state OnVisible gave them.
        if (Achievements.GetServiceType() == E_ServiceType.NONE)
        {
            yield break;
        }

        if (GameAchievements.Instance.IsUserLogged() == true)
        {
            m_ButtonLogin.IsVisible = false;
            m_ButtonAchievements.IsVisible = true;

            // Clearing the flag stops OnUpdate from retrying the login.
            m_UserExplicitAuthentized = false;

            GameAchievements.Instance.SyncLocalAchievements();
        }
        else
        {
            m_ButtonLogin.IsVisible = true;
            m_ButtonAchievements.IsVisible = false;
        }
    }

    protected override void OnHidden()
    {
        m_ShopBubbleInterpolator.Stop();

        base.OnHidden();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (this.m_UserExplicitAuthentized)
        {
            GameAchievements.Instance.AttemptToLogUser((bool logged) => { StartCoroutine(LogUser(logged)); });
        }
        
        // Example: a bubble activated at 10 s with BubbleAutoHideTime 5 is sent away on the first
        // frame after 15 s at which it is fully faded in. float.MaxValue then makes the difference
        // negative until the next activation resets it.
        if (m_ImageShopHint.FadeAlpha > 0.99f && (Time.timeSinceLevelLoad - m_ShopHintInitTime) > BubbleAutoHideTime)
        {
            m_ShopBubbleInterpolator.Play(true, false);
            m_ShopHintInitTime = float.MaxValue; //just to prevent calling this again
        }
    }

    void ShowAchievements()
    {
        if (GameAchievements.Instance.IsUserLogged() == true)
        {
            Achievements.ShowAchievements();
        }
    }

    void Login()
    {
        if (null != CloudLogin.Instance)
        {
            // The preference is stored before Connect, so it is set whatever the connection's
            // outcome.
            PlayerPrefs.SetInt("SocialLoginEnabled", 1);

            CloudLogin.Instance.Connect((bool logged) => { StartCoroutine(ConnectToService(logged)); });
        }
    }

    IEnumerator ConnectToService(bool value)
    {
        if (value == true)
        {
            m_ButtonLogin.IsVisible = false;
            m_ButtonAchievements.IsVisible = true;

            // The flag makes OnUpdate keep retrying the achievements login until LogUser succeeds.
            m_UserExplicitAuthentized = true;
        }
        yield break;
    }

    private void HandleDownloadEnd(ProductDlc obj)
    {
        if (IsVisible)
            UpdateNewsBadges();
    }

    private void UpdateNewsBadges()
    {
        int shopCount = 0;
        int collectionCount = 0;

        if (SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productDlcs != null)
        {
            List<ProductDlc> list = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productDlcs;
            for (int i = 0; i < list.Count; i++)
            {
                // The shop badge counts only new products that are both shown in the shop and
                // visible.
                if (list[i].IsNew(true) && list[i].showInShop && list[i].ProductInfo.Visible)
                    shopCount++;
                // && binds before ||, so a product counts for the collection when it is new, or
                // when it has a cached version (>= 0), a higher current version and no load in
                // progress.
                if (list[i].IsNew(false) ||
                    list[i].dlcPackage.cachedVersion >= 0 && list[i].dlcPackage.version > list[i].dlcPackage.cachedVersion && !list[i].dlcPackage.isLoadInProgress)
                    collectionCount++;
                
            }

            // Example: 120 items show 99+, and 0 hides the badge by hiding its parent. If the
            // product list is null, both badges keep their previous state.
            m_NewsCollection.Text = collectionCount > MAX_NEWS_BADGE_COUNT ? string.Format("{0}+", MAX_NEWS_BADGE_COUNT) : string.Format("{0}", collectionCount);
            m_NewsCollection.Parent.IsVisible = collectionCount > 0;

            m_NewsShop.Text = shopCount > MAX_NEWS_BADGE_COUNT ? string.Format("{0}+", MAX_NEWS_BADGE_COUNT) : string.Format("{0}", shopCount);
            m_NewsShop.Parent.IsVisible = shopCount > 0;
        }

        // Unseen social club news is the configured count minus the saved count; zero or a
        // negative result hides the badge.
        int newsCount = GameSettings.Generic.NewsInSocialClub - GameSave.NewsInSocialClub;

        m_NewsSocialClub.Text = newsCount > MAX_NEWS_BADGE_COUNT ? string.Format("{0}+", MAX_NEWS_BADGE_COUNT) : string.Format("{0}", newsCount);
        m_NewsSocialClub.Parent.IsVisible = newsCount > 0;
    }
}
