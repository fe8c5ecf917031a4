/*
 * Base class for button behaviours that open and close frontend views through the GuiButton on the
 * same object. Awake caches that GuiButton, which RequireComponent makes sure is present, and
 * ShowScreen and CloseScreen reach the frontend through its View. CloseScreen first asks
 * CanBeClosedInTutorial, which keeps four named screens open until tutorial progress reaches a set
 * step, and also while the tutorial is advancing.
 */
using UnityEngine;
using Frontend;

[RequireComponent(typeof(GuiButton))]
public abstract class ButtonActionBase : MonoBehaviour
{
    // Fields.
    protected GuiButton m_Button;

    // MonoBehaviour methods.
    protected void Awake()
    {
        // Cached here so that every later call goes through m_Button.View.Frontend without another
        // lookup.
        m_Button = GetComponent<GuiButton>();
    }

    protected void OnDestroy()
    {

    }

	// Other methods.
	protected virtual void ShowScreen(string name)
	{
    	m_Button.View.Frontend.PushView(name);
	}

	protected virtual void CloseScreen(string name)
	{
        if (!CanBeClosedInTutorial(name)) {
            return;
        }

        if (!string.IsNullOrEmpty(name)) {

			// Close all pop-ups up to view
			if (m_Button.View.Frontend.Contains(name)) {
				// Pops the views stacked above the named one, but only when the frontend holds a
				// view with that name.
				m_Button.View.Frontend.PopViewsUntil(name, false);
			}

			// If it hasn't been removed yet, remove 'endangered' pop-up
			if (m_Button.View.Frontend.TopView != null && m_Button.View.Frontend.TopView.name == name) {
            	// Runs after the pop-until step, so a view with this name that is still on top is
            	// popped by name. A name that is neither in the stack nor on top leaves the views
            	// unchanged.
            	m_Button.View.Frontend.PopView(name);
			}
        }
        else {
			// An empty or null name closes whatever view is currently on top.
			m_Button.View.Frontend.PopView(m_Button.View.Frontend.TopView);
		}
	}

    /// <summary>
    /// Any name other than the four listed cases can always be closed.
    /// </summary>
    private bool CanBeClosedInTutorial(string name)
    {
        bool canClose = true;

        switch (name)
        {
            case "Screen_PaintShop":
                // For example, with progress at PaintFirstPart, which comes before AfterPainted,
                // the paint shop stays open.
                if (Tutorial.Instance.progress < Tutorial.E_Progress.AfterPainted || Tutorial.Instance.advancing) {
                    canClose = false;
                }
                break;
            case "Screen_PhotoStudio":
                if (Tutorial.Instance.progress < Tutorial.E_Progress.InPhotoStudio || Tutorial.Instance.advancing) {
                    canClose = false;
                }
                break;
            case "Screen_StickerShop":
                if (Tutorial.Instance.progress < Tutorial.E_Progress.AfterStickered || Tutorial.Instance.advancing) {
                    canClose = false;
                }
                break;
            case "Screen_Workbench":
                if (Tutorial.Instance.progress < Tutorial.E_Progress.PaintShop || Tutorial.Instance.advancing) {
                    canClose = false;
                }
                break;
        }

        return canClose;
    }
}
