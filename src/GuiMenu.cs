/*
 * Base for full-screen menus. It makes them input-opaque and wires an optional close button. On
 * back-key release it asks whether to quit the app. On activation it shows or hides a DEBUG group
 * from a static flag. While the menu is visible during the tutorial it subscribes to tutorial
 * advance events, so subclasses can override OnAdvanceTutorial.
 */
using UnityEngine;

// ------------------------------------------------------------
// GuiMenu
// ------------------------------------------------------------

public abstract class GuiMenu : GuiView
{
	public GuiMenu()
	{
		InputOpacity = E_InputOpacity.Opaque;
	}

	/// <summary>
	/// Static, so one setting applies to every menu; it is read only in OnActivated, so a change
	/// takes effect on a menu's next activation.
	/// </summary>
	public static bool debugHidden { get; set; }
	
	public const string CLOSE_BTN = "CloseButton";
	
	private const string GROUP_DEBUG = "DEBUG";
	
	protected Tutorial tutorial {
		get { return SingletonMonoBehaviourPersistent<Tutorial>.Instance; }
	}

	protected GuiButton m_buttonBack;

    /// <summary>
	/// Checks whether button can be closed, based upon the given tutorial step.
    /// Also true, if the given step is the same as the current, but the tutorial is advanced
	/// </summary>
	/// <returns><c>false</c>, if not should be closed regarding to the tutorial, <c>true</c> otherwise.</returns>
	/// <param name="step">Step.</param>
	protected bool CanBeClosedBasedUponTutorial(Tutorial.E_Progress step)
	{
		// True only while the tutorial is unfinished and either short of the given step or
		// advancing; once the tutorial is finished the result is false.
		if(!tutorial.finished)
		{
			if(tutorial.progress < step || tutorial.advancing)
				return true;
			return false;
		}

		return false;
	}
	
	protected override void OnInitialize()
	{
		base.OnInitialize();
        // The close button is optional; a menu without a child of this name gets no close handler.
        m_buttonBack = GetChild<GuiButton>(CLOSE_BTN);
        if (m_buttonBack)
        {
            m_buttonBack.Released = delegate(GuiButton button) {
                Close();
            };
        }
	}

    protected override void OnDeinitialize()
    {
        if (tutorial != null)
        {
            tutorial.AdvanceTutorial -= OnAdvanceTutorial;
        }

        base.OnDeinitialize();
    }

    protected override void OnVisible()
	{
		if(tutorial.inProgress)
		{
			// Removing before adding keeps a single subscription when the menu becomes visible
			// repeatedly; OnDeinitialize removes it.
			tutorial.AdvanceTutorial -= OnAdvanceTutorial;
			tutorial.AdvanceTutorial += OnAdvanceTutorial;
		}
	}

	protected override void OnHidden()
	{
		base.OnHidden();
	}

	protected override bool OnEscape()
	{
		// Only key-up acts, so one press opens one popup. True reports the escape as handled;
		// other event types, or a popup that could not be pushed, return false.
		if (GuiEvent.Current.EventType == GuiEvent.Type.KeyUp)
		{
			GuiViewPopupYesNo popup = Frontend.PushView<GuiViewPopupYesNo>();
			if (popup.FastIsNull()) return false;
			
			popup.Caption.TextID = 108;
			popup.Text.TextID = 1025;
			
			popup.HasClosed += delegate(bool result)
			{
				if(result)
				{
					Application.Quit();
				}
			};

			return true;
		}
		else
		{
			return false;
		}
	}

	protected override void OnActivated()
	{
		base.OnActivated();
		
		GuiGroup debugInfo = GetChild<GuiGroup>(GROUP_DEBUG);
		if (debugInfo != null) debugInfo.IsVisible = !debugHidden;
	}

	protected virtual void OnAdvanceTutorial(Tutorial.E_Progress progress, bool stepCompleted, bool advanceImmediately)
	{

    }
}
