/*
 * Plays a fly-and-scale animation of the workbench screen's Background image each time the
 * assembly manual reports a newly finished page. Start finds the image and wraps it in a
 * GuiImageHiddingAnim, and Update advances it each frame while a model exists and no celebration
 * is open. OnPageWasFinished projects the manual's corners into canvas space, picks a destination
 * on the finished page and starts the animation from the screen center. It also sets the manual's
 * waitTimeToChangeTex to the animation length; stopping, disabling or the animation ending sets it
 * back to zero.
 */
using System;

using UnityEngine;

public sealed class GuiManualCheckAnim : MonoBehaviour
{
    /// <summary>
    /// These fields are handed to the animation once in Start; later changes have no effect on it.
    /// </summary>
    public float FadeInTime = 0.15f;
    public float MainTime = 0.25f;
    public float FadeOutTime = 0.0f;
    public float ScaleFactor = 8.0f;

    private GuiImage m_ManualCheckImage = null;
    private bool m_Initialized = false;
    private GuiBehaviour m_Behaviour = null;
    private GuiImageHiddingAnim m_HiddingAnim;
    /// <summary>
    /// Highest finished page already animated; only a larger index starts the animation.
    /// ResetLastPage sets it back to 0.
    /// </summary>
    private int m_LastPage = 0;

    private GuiCanvas Canvas
    {
        get
        {
            return Behaviour.GuiTransform.Canvas;
        }
    }
    private GuiBehaviour Behaviour
    {
        get
        {
            if (object.Equals(m_Behaviour, null))
            {
                // Looked up on first access and cached.
                m_Behaviour = gameObject.GetComponent<GuiBehaviour>();
            }
            return m_Behaviour;
        }
    }

    public void StopAnimation()
    {
        if (!object.Equals(Game.Instance, null)
            && !object.Equals(Game.Instance.AssemblyManual, null))
        {
            Game.Instance.AssemblyManual.waitTimeToChangeTex = 0.0f;
        }
        // Needs Start to have created the animation.
        m_HiddingAnim.Stop();
    }

    public bool IsRunning()
    {
        return m_HiddingAnim == null ? false : m_HiddingAnim.IsRunning;
    }

    // Loop calls
    private void Start()
    {
        m_ManualCheckImage = null;

        m_Initialized = false;

        m_Behaviour = null;

        GuiMenuWorkbench workbenchFrontend = GuiFrontendTelrotro.GetScreen<GuiMenuWorkbench>();
        if (!ObjectExtension.FastIsNull(workbenchFrontend))
        {
            m_ManualCheckImage = workbenchFrontend.GetChild<GuiImage>("Background", false);
        }

        if (ObjectExtension.FastIsNull(m_ManualCheckImage))
        {
            ShowWarningMessageAndQuit();
        }
        else
        {
            if (m_ManualCheckImage.Material == null)
            {
            }
            m_HiddingAnim = new GuiImageHiddingAnim(m_ManualCheckImage, ScaleFactor,
                                                FadeInTime, MainTime, FadeOutTime,
                                                m_ManualCheckImage.GuiTransform.Parent);
            // Removing the handler before adding it keeps it from being attached twice.
            m_HiddingAnim.AnimStop -= OnAnimStop;
            m_HiddingAnim.AnimStop += OnAnimStop;
            m_LastPage = 0;

            m_Initialized = true;
        }
    }

    public void ResetLastPage()
    {
        m_LastPage = 0;
    }

    private void Update()
    {
        if (m_Initialized)
        {
            if (Game.Instance.Model && !Game.Instance.Model.celebrationOpen)
            {
                m_HiddingAnim.Update(Time.deltaTime);
            }
            else
            {
                // While no model exists or a celebration is open, the animation is stopped every
                // frame.
                m_HiddingAnim.Stop();
            }
        }
    }

    // Events calls
    private void OnEnable()
    {
        if (!object.Equals(Game.Instance.AssemblyManual, null))
        {
            // Subscribed on each enable; OnDisable unsubscribes and clears the wait time.
            Game.Instance.AssemblyManual.PageWasFinished += OnPageWasFinished;
        }
    }

    private void OnDisable()
    {
        if (!object.Equals(Game.Instance, null) &&
            !object.Equals(Game.Instance.AssemblyManual, null))
        {
            Game.Instance.AssemblyManual.PageWasFinished -= OnPageWasFinished;
            Game.Instance.AssemblyManual.waitTimeToChangeTex = 0.0f;
        }
    }

    private void OnDestroy()
    {
        if (m_HiddingAnim != null)
        {
            m_HiddingAnim.AnimStop -= OnAnimStop;
        }
        m_ManualCheckImage = null;
        m_Initialized = false;
    }

    private void OnPageWasFinished(bool leftPage, int finishedIndex)
    {
        if (m_Initialized &&
            !object.Equals(Game.Instance.AssemblyManual, null) &&
            finishedIndex > m_LastPage && // page always increments
            Game.Instance.Model &&
            !Game.Instance.Model.celebrationOpen)
        {
            float aScale = Game.Instance.AssemblyManual.actualScale;
            // A near-zero manual scale skips the animation and leaves m_LastPage unchanged, so a
            // later finish can still animate.
            if (aScale < 1.0e-5f)
            {
                return;
            }
            if (Game.Instance.AssemblyManual.LeftPageIndex < 1)
            {
                // hot-fix: after restart to next page from tutorial
                // change RightXray -> right model pieces
                return;
            }
            m_LastPage = finishedIndex;

            // Example with slip angle 0, right-up (100,100) and left-down (0,0): projVect is
            // (-1,0), the along-axis part is (-100,0), projDir is (0,-100), so a left page gives
            // (40,100) and then (40,84) after the 16% cross step.
            Vector2 leftDownCorner = Canvas.WorldToCanvasPoint(Game.Instance.AssemblyManual.leftDownCornerW);
            Vector2 rightUpCorner = Canvas.WorldToCanvasPoint(Game.Instance.AssemblyManual.rightUpCornerW);

            Vector2 diagonal = leftDownCorner - rightUpCorner;
            Vector2 projVect = Quaternion.AngleAxis(Game.Instance.AssemblyManual.actualSlipAngle,
                                                    Vector3.forward) * (-Vector2.right);
            Vector2 projRightUpCorner = projVect * Vector2.Dot(diagonal, projVect);
            Vector2 projLeftDownCorner = rightUpCorner + projRightUpCorner;
            Vector2 projDir = leftDownCorner - projLeftDownCorner;

            Vector2 destPoint = Vector2.zero;
            if (leftPage)
            {
                // A left page goes 60% of the along-axis length from the right-up corner; a right
                // page goes only 10%.
                destPoint = rightUpCorner + projVect * projRightUpCorner.magnitude * 0.6f;
            }
            else
            {
                destPoint = rightUpCorner + projVect * projRightUpCorner.magnitude * 0.1f;
            }
            destPoint += projDir.normalized * projDir.magnitude * 0.16f;

            // Makes the manual wait for the whole animation before it changes its texture.
            Game.Instance.AssemblyManual.waitTimeToChangeTex = m_HiddingAnim.TotalDuration;

            Vector2 finalPoint = Canvas.ScreenSize;
            finalPoint *= 0.5f;
            // Flies from the screen center, with the start scale multiplied by the manual's
            // current scale.
            m_HiddingAnim.StartFrom(finalPoint, destPoint, m_HiddingAnim.InitialScale * aScale);
        }
        else if (m_HiddingAnim != null)
        {
            // A finish that does not qualify stops any running animation.
            m_HiddingAnim.Stop();
        }
    }

    private void ShowWarningMessageAndQuit()
    {
    }

    private void OnAnimStop(float endTime)
    {
        if (Game.Instance == null)
        {
            return;
        }
        if (Game.Instance.AssemblyManual == null)
        {
            return;
        }

        Game.Instance.AssemblyManual.waitTimeToChangeTex = 0.0f;
    }
}
