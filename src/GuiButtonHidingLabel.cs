/*
 * Shows a button label and then fades it out. Setting the label's text or text ID, or the button
 * becoming visible with m_FadeOnVisible on, calls StartHideLabel. StartHideLabel restarts one
 * shared HOTween sequence that holds the label at full alpha for m_FadeoutDelay seconds, fades it
 * to zero over m_FadeoutDuration seconds, and then hides it. With m_FadeOnlyOnChange on, setting
 * the same value again returns early and leaves the running fade alone.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class GuiButtonHidingLabel : GuiButton
{
    #region data members

    [SerializeField, Range(0, 5)]
    private float m_FadeoutDelay = 1;

    [SerializeField, Range(0.1f, 5)]
    private float m_FadeoutDuration = 1;

    [SerializeField]
    private bool m_FadeOnlyOnChange = true;

    [SerializeField]
    private bool m_FadeOnVisible = true;

    #endregion
    #region data members

    /// <summary>
    /// The one fade sequence kept by this button; each new fade kills it first, so repeated
    /// requests restart the fade rather than run side by side.
    /// </summary>
    private Sequence m_TweenSequence;

    #endregion
    #region properties

    public string Text
    {
        get { return GetText(LABEL); }
        // Resolves to this class's SetText rather than the base one, so assigning Text also starts
        // the fade.
        set { SetText(LABEL, value); }
    }

    public int TextID
    {
        get { return GetTextID(LABEL); }
        set { SetTextID(LABEL, value); }
    }

    public bool FadeOnlyOnChange
    {
        get { return m_FadeOnlyOnChange; }
        set { m_FadeOnlyOnChange = value; }
    }

    #endregion
    #region GuiBehaviour overrides

    protected override void OnVisible()
    {
        if (m_FadeOnVisible)
        {
            StartHideLabel(LABEL);
        }
    }

    #endregion
    #region methods

    public void SetText(string labelName, string text)
    {
        // possibly return if the text is not changed
        if (m_FadeOnlyOnChange && text == Text)
        { return; }

        base.SetText(labelName, text);

        StartHideLabel(labelName);
    }

    public void SetTextID(string labelName, int textID)
    {
        // possibly return if the textID is not changed
        if (m_FadeOnlyOnChange && textID == TextID)
        { return; }

        base.SetTextID(labelName, textID);

        StartHideLabel(labelName);
    }

    private void StartHideLabel(string labelName)
    {
        // kill existing sequence
        if (m_TweenSequence != null)
        {
            m_TweenSequence.Kill();
        }

        // get reference of label
        GuiText label = GetLabel(labelName);
        if (label != null)
        {
            // show label
            label.IsVisible = true;
            // Reset to full alpha first, so a label caught mid-fade jumps back to opaque before
            // the new sequence starts.
            label.FadeAlpha = 1;

            // start new sequence
            m_TweenSequence = new Sequence();
            m_TweenSequence.autoKillOnComplete = true;

            // first part of sequence = delay
            if (m_FadeoutDelay > 0)
            {
                // Tweening FadeAlpha to the value it already has changes nothing and only spends
                // time, which makes this step the delay; with delay 1 and duration 1 the label
                // stays opaque for 1 s, fades over the next 1 s and is hidden at 2 s.
                var tween0 = HOTween.To(label, m_FadeoutDelay, "FadeAlpha", 1f);
                m_TweenSequence.Append(tween0);
            }

            // second part of sequence = fade
            if (m_FadeoutDuration > 0)
            {
                var tween1 = HOTween.To(label, m_FadeoutDuration, "FadeAlpha", 0f);
                m_TweenSequence.Append(tween1);
            }

            // hide label at the end
            m_TweenSequence.ApplyCallback(CallbackType.OnComplete,
                () =>
                {
                    label.IsVisible = false;
                });

            // aaaaand start sequence
            m_TweenSequence.Play();
        }
    }

    #endregion
}
