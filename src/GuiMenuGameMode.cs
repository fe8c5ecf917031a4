/*
 * Drives the game-mode menu, whose buttons open the workbench, paint shop, sticker shop, photo
 * studio and jobs view through Game and Frontend. Each frame, OnUpdate adjusts which buttons are
 * visible and enabled. During the tutorial, a ladder of progress checks reveals one station at a
 * time, and the station handlers ignore presses while the tutorial is advancing. The sticker shop
 * stays closed until the model is completed and shows a timed hint instead. The jobs button
 * reflects saved bag counts each time the menu is shown, and reaching the tutorial End restores
 * every control.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public sealed class GuiMenuGameMode : GuiMenuCommon
{
    public const string BUTTON_WORKBENCH = "button_Workbench";
    public const string BUTTON_PAINT_SHOP = "button_PaintShop";
    public const string BUTTON_STICKER_SHOP = "button_StickerShop";
    /// <summary>
    /// This is looked up under the sticker shop button, not under this menu; it is the hint shown
    /// when the shop can't open yet.
    /// </summary>
    public const string STICKERS_NOT_AVAILABLE = "/button_StickersNotAvailable";
    public const string BUTTON_PHOTO_STUDIO = "button_PhotoStudio";
    public const string BUTTON_HUB = "button_Hub";
    public const string BUTTON_JOBS = "button_Jobs";
    private const string TOP_BACKGROUND = "TopBackground";

    private GuiButton m_ButtonWorkbench;
    private GuiButton m_ButtonPaintShop;
    private GuiButton m_ButtonStickerShop;
    private GuiButton m_ButtonStickersNotAvailable;
    private GuiButton m_ButtonPhotoStudio;
    private GuiButton m_ButtonHub;

    private GuiButton m_ButtonJobs;
    private GuiImage m_ImageTopBackground;

    private Model model { get { return Game.Instance.Model; } }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        m_ButtonWorkbench = GetChild<GuiButton>(BUTTON_WORKBENCH);
        m_ButtonPaintShop = GetChild<GuiButton>(BUTTON_PAINT_SHOP);
        m_ButtonStickerShop = GetChild<GuiButton>(BUTTON_STICKER_SHOP);
        m_ButtonStickersNotAvailable = m_ButtonStickerShop.GetChild<GuiButton>(STICKERS_NOT_AVAILABLE);

        m_ButtonPhotoStudio = GetChild<GuiButton>(BUTTON_PHOTO_STUDIO);
        m_ButtonHub = GetChild<GuiButton>(BUTTON_HUB);

        m_ButtonJobs = GetChild<GuiButton>(BUTTON_JOBS);

        m_ImageTopBackground = GetChild<GuiImage>(TOP_BACKGROUND);

        m_ButtonWorkbench.Released = delegate(GuiButton button)
        {
            OnButtonWorkbench();
        };

        m_ButtonPaintShop.Released = delegate (GuiButton button)
        {
            OnButtonPaintShop();
        };

        m_ButtonStickerShop.Released = delegate (GuiButton button)
        {
            OnButtonStickerShop();
        };

        // Tapping the hint only hides it; ShowQuickHint_Coroutine watches IsVisible and stops its
        // timer or fade as soon as this happens.
        m_ButtonStickersNotAvailable.Released = delegate (GuiButton button)
        {
            button.IsVisible = false;
        };

        m_ButtonPhotoStudio.Released = delegate (GuiButton button)
        {
            OnButtonPhotoStudio();
        };

        m_ButtonJobs.Released = delegate (GuiButton button)
        {
            OnButtonJobs();
        };
    }

    protected override void OnDeinitialize()
    {
        base.OnDeinitialize();
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        Game.Instance.OpenGameMode();
    }

    protected override void OnVisible()
    {
        base.OnVisible();
        // A hint left over from a previous visit is hidden here, which also ends a running
        // ShowQuickHint_Coroutine on its next frame.
        m_ButtonStickersNotAvailable.IsVisible = false;

        UpdateButtonJobs();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // Outside the tutorial, the workbench is usable only while a model exists and isn't
        // completed; the tutorial branches below may override this in the same frame.
        m_ButtonWorkbench.IsEnabled = model ? !model.completed : false;

        // The checks run in order, so the == test for a step is taken before the following < range
        // is tested; each later range adds one more station, visible and enabled, to those before
        // it.
        if (tutorial.inProgress)
        {
            // While the tutorial is advancing, the branch for a newly reached step leaves that
            // station's button as it was instead of showing it.
            bool advance = tutorial.advancing;
            if (tutorial.progress < Tutorial.E_Progress.Assembled_1)
            {
                m_ButtonWorkbench.IsVisible = true;
                m_ButtonWorkbench.IsEnabled = false;
                m_ButtonPaintShop.IsVisible = false;
                m_ButtonStickerShop.IsVisible = false;
                m_ButtonPhotoStudio.IsVisible = false;
                m_ButtonHub.IsVisible = false;
                m_ImageTopBackground.IsVisible = false;
            }
            else if (tutorial.progress == Tutorial.E_Progress.PaintShop)
            {
                // At this step only the paint shop's visibility changes; its enabled state is left
                // as it was, while the next range also enables it.
                m_ButtonWorkbench.IsEnabled = false;
                m_ButtonWorkbench.IsVisible = true;
                if (!advance)
                {
                    m_ButtonPaintShop.IsVisible = true;
                }
                m_ButtonStickerShop.IsVisible = false;
                m_ButtonPhotoStudio.IsVisible = false;
                m_ButtonHub.IsVisible = false;
                m_ImageTopBackground.IsVisible = false;
            }
            else if (tutorial.progress < Tutorial.E_Progress.Painted_1)
            {
                m_ButtonWorkbench.IsEnabled = false;
                m_ButtonWorkbench.IsVisible = true;
                m_ButtonPaintShop.IsVisible = true;
                m_ButtonPaintShop.IsEnabled = true;
                m_ButtonStickerShop.IsVisible = false;
                m_ButtonPhotoStudio.IsVisible = false;
                m_ButtonHub.IsVisible = false;
                m_ImageTopBackground.IsVisible = false;
            }
            else if (tutorial.progress == Tutorial.E_Progress.StickerShop)
            {
                m_ButtonWorkbench.IsEnabled = false;
                m_ButtonWorkbench.IsVisible = true;
                m_ButtonPaintShop.IsVisible = true;
                m_ButtonPaintShop.IsEnabled = true;
                if (!advance)
                {
                    m_ButtonStickerShop.IsVisible = true;
                }
                m_ButtonPhotoStudio.IsVisible = false;
                m_ButtonHub.IsVisible = false;
                m_ImageTopBackground.IsVisible = false;
            }
            else if (tutorial.progress < Tutorial.E_Progress.StickerPicked)
            {
                m_ButtonWorkbench.IsEnabled = false;
                m_ButtonWorkbench.IsVisible = true;
                m_ButtonPaintShop.IsVisible = true;
                m_ButtonPaintShop.IsEnabled = true;
                m_ButtonStickerShop.IsVisible = true;
                m_ButtonStickerShop.IsEnabled = true;
                m_ButtonPhotoStudio.IsVisible = false;
                m_ButtonHub.IsVisible = false;
                m_ImageTopBackground.IsVisible = false;
            }
            else if (tutorial.progress == Tutorial.E_Progress.PhotoStudio)
            {
                m_ButtonWorkbench.IsEnabled = false;
                m_ButtonWorkbench.IsVisible = true;
                m_ButtonPaintShop.IsVisible = true;
                m_ButtonPaintShop.IsEnabled = true;
                m_ButtonStickerShop.IsVisible = true;
                m_ButtonStickerShop.IsEnabled = true;
                if (!advance)
                {
                    m_ButtonPhotoStudio.IsVisible = true;
                }
                m_ButtonHub.IsVisible = false;
                m_ImageTopBackground.IsVisible = false;
            }
            else if (tutorial.progress < Tutorial.E_Progress.PhotoTaken)
            {
                m_ButtonWorkbench.IsEnabled = false;
                m_ButtonWorkbench.IsVisible = true;
                m_ButtonPaintShop.IsVisible = true;
                m_ButtonPaintShop.IsEnabled = true;
                m_ButtonStickerShop.IsVisible = true;
                m_ButtonStickerShop.IsEnabled = true;
                m_ButtonPhotoStudio.IsVisible = true;
                m_ButtonPhotoStudio.IsEnabled = true;
                m_ButtonHub.IsVisible = false;
                m_ImageTopBackground.IsVisible = false;
            }
            else if (tutorial.progress == Tutorial.E_Progress.MainMenu && !advance)
            {
                // At MainMenu with no advance pending, the hub and top background reappear; the
                // station buttons keep whatever the earlier branches last set.
                m_ButtonHub.IsVisible = true;
                m_ImageTopBackground.IsVisible = true;
            }
            // The jobs button stays hidden on every tutorial frame; only the End step in
            // OnAdvanceTutorial shows it again.
            m_ButtonJobs.IsVisible = false;
        }
    }

    private void OnButtonWorkbench()
    {
		// Presses are dropped while an unfinished tutorial is advancing, so a station can't open
		// mid-transition; once the tutorial is finished this check never blocks.
		if (!tutorial.finished && tutorial.advancing)
			return;

        Game.Instance.OpenWorkbench();
    }

    private void OnButtonPaintShop()
    {
		if (!tutorial.finished && tutorial.advancing)
			return;

        Game.Instance.OpenPaintShop();
    }

    private void OnButtonStickerShop()
    {
		if (!tutorial.finished && tutorial.advancing)
			return;

        // An incomplete model can't go to the sticker shop; the hint is shown instead and the
        // press ends here.
        if (!Game.Instance.Model.completed)
		{
            StartCoroutine(ShowQuickHint_Coroutine(m_ButtonStickersNotAvailable));
            return;
		}
        Game.Instance.OpenStickerShop();
    }

    private void OnButtonPhotoStudio()
    {
		if (!tutorial.finished && tutorial.advancing)
			return;

        Game.Instance.OpenPhotoStudio();
    }

    private void OnButtonJobs()
    {
		Frontend.PushView<GuiViewJobs> ();
	}

    private void UpdateButtonJobs()
	{
        // The save key is the asset bundle's package name, or the model's name when that is null
        // or empty.
        Model model = Game.Instance.Model;

        string modelKey = !string.IsNullOrEmpty(model.AssetBundleInfo.PackageName) ? model.AssetBundleInfo.PackageName : model.name;

        int bagsCount, readyBagsCount;
        GameSave.GetModelSavesInfo(modelKey, out bagsCount, out readyBagsCount);

        // Shown when more than one bag is ready, or when exactly one is ready and the model is
        // completed. For example, 1 ready on an incomplete model hides it, and 2 ready shows it
        // labelled 2. The label is set even when the button is hidden.
        m_ButtonJobs.IsVisible = (readyBagsCount == 1 && model.completed) || readyBagsCount > 1;
        
		m_ButtonJobs.Text = readyBagsCount.ToString();
	}

    protected override void OnAdvanceTutorial(Tutorial.E_Progress progress, bool stepCompleted, bool advanceImmediately)
    {
        // Only the End step is handled: every station, the hub, the top background and the jobs
        // button are shown, and the four stations enabled, undoing the tutorial's limits at once.
        if (progress == Tutorial.E_Progress.End)
        {
            m_ButtonWorkbench.IsEnabled = true;
            m_ButtonPaintShop.IsEnabled = true;
            m_ButtonStickerShop.IsEnabled = true;
            m_ButtonPhotoStudio.IsEnabled = true;
            m_ButtonWorkbench.IsVisible = true;
            m_ButtonPaintShop.IsVisible = true;
            m_ButtonStickerShop.IsVisible = true;
            m_ButtonPhotoStudio.IsVisible = true;
            m_ButtonHub.IsVisible = true;
            m_ImageTopBackground.IsVisible = true;
            m_ButtonJobs.IsVisible = true;
        }
    }

    IEnumerator ShowQuickHint_Coroutine(GuiButton hint)
    {
        // A hint already on screen is left alone, so repeated presses don't start overlapping
        // timers.
        if (hint.IsVisible)
            yield break;

        hint.FadeAlpha = 1.0f;
		hint.IsVisible = true;

		// Holds the hint at full opacity for 4 seconds of frame time before fading; both loops end
		// early once something else hides the hint.
		float delay = 4.0f;
        while (delay > 0 && hint.IsVisible)
        {
            yield return null;
			delay -= Time.deltaTime;
        }

        // FadeAlpha follows the tween's value each frame until its elapsed time reaches its
        // duration.
        TweenVar tween = new TweenVar(1.0f, 0.0f, 1.0f, EaseType.EaseOutSine);
		while (tween.elapsed < tween.duration && hint.IsVisible)
		{
			tween.Update(Time.deltaTime);
			hint.FadeAlpha = tween.value;
			yield return null;
		}

        // Hiding at the end readies the hint for the next press, since the first check only blocks
        // while it is visible.
        hint.IsVisible = false;
	}
}
