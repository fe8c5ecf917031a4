/*
 * Spins the camera on its own after a period with no input. Each frame, ComputeAutoRotate counts
 * down an idle timer; once it runs out, the method adds a horizontal step and a pitch correction
 * toward a default angle to the blackboard's desired deltas. Start hooks Game and Player events,
 * and OnDestroy unhooks them. Drags, paint drags, the photo studio and the sticker shop turn
 * spinning off while they last. Input, or the end of one of these, calls ResetInputParams, which
 * restarts the countdown and the speed ramp.
 */
using UnityEngine;

public class CameraAutoRotate : MonoBehaviour 
{
	public enum E_StartDirection
	{
		Left = 0,
		Right = 1
	}

	/// <summary>
	/// Sets the first sign of m_HorizontalDirFactor in ResetInputParams: Left gives +1, Right gives
	/// -1.
	/// </summary>
	[SerializeField]
	private E_StartDirection m_StartDirection;

    public bool isRotating
    {
        get { return (m_CanAutorotate && 0 <= m_InactiveTime); }
        set { SetIsRotating(value); }
    }

	/// <summary>
	/// Idle seconds before spinning starts; ResetInputParams copies it into m_InactiveTimer.
	/// </summary>
	[SerializeField]
	[Range(1, 60)]
	private float m_InactiveTime = 30;

	[SerializeField]
	[Range(-60, 60)]
	private float m_DefaultVerticalAngle = 20;

	[SerializeField]
	[Range(0.1f, 10)]
	private float m_HorizontalVelocityFactor = 1;

	[SerializeField]
	[Range(0.02f, 1)]
	private float m_VerticalVelocityFactor = 0.1f;

    /// <summary>
    /// Horizontal offset in degrees that each frame's lerp aims at, before clamping;
    /// m_HorizontalDirFactor sets its sign.
    /// </summary>
    static float HORIZONTAL_ANGLE_DIFF = 10.0f;

	private Vector2 m_HorizontalAngleLimits = new Vector2(-360, 360);
	private float m_HorizontalAngleDiff = 0.0f;
	/// <summary>
	/// Countdown to spinning; it starts at 7.5 until Start's ResetInputParams replaces it.
	/// </summary>
	private float m_InactiveTimer = 7.5f;
	/// <summary>
	/// Ramps from 0 to 1 at 0.5 per second while spinning, so it reaches full speed after two
	/// seconds.
	/// </summary>
	private float m_HorizontalSpeedFactor = 0.0f;
	/// <summary>
	/// Either +1 or -1; it flips when a horizontal limit is reached.
	/// </summary>
	private float m_HorizontalDirFactor = 1.0f;
	private bool m_CanAutorotate = true;
	
	void Start()
	{
        if ( null != Game.Instance )
        {
		    Game.Instance.PaintChanged += new Game.PaintChangedDelegate(OnPaintChanged);
		    Game.Instance.PaintDragEnds += new Game.PaintDragEndsDelegate(OnPaintDragEnds);
		    Game.Instance.PaintDragBegins += new Game.PaintDragBeginsDelegate(OnPaintDragBegins);
		    Game.Instance.ShowPhotoStudio +=new Game.ShowPhotoStudioDelegate(OnShowPhotoStudio);
		    Game.Instance.ShowStickerShop +=new Game.ShowStickerShopDelegate(OnShowStickerShop);
        }

        if ( null != Player.Instance )
        {
            Player.Instance.DragEnds += new Player.DragEndsDelegate(OnDragEnds);
            Player.Instance.DragBegins += new Player.DragBeginsDelegate(OnDragBegins);
            Player.Instance.cameraInputController.InputControllerWasSomeInput += new CameraInputController.InputControllerWasSomeInputDelegate(OnInputControllerWasSomeInput);
        }

		ResetInputParams();
	}

	void OnDestroy()
	{
        if ( null != Player.Instance )
        {
            if ( Player.Instance.DragEnds != null )
            {
                Player.Instance.DragEnds -= new Player.DragEndsDelegate(OnDragEnds);
            }
            if ( Player.Instance.DragBegins != null )
            {
                Player.Instance.DragBegins -= new Player.DragBeginsDelegate(OnDragBegins);
            }
            if ( Player.Instance.cameraInputController.InputControllerWasSomeInput != null )
            {
                Player.Instance.cameraInputController.InputControllerWasSomeInput -= new CameraInputController.InputControllerWasSomeInputDelegate(OnInputControllerWasSomeInput);
            }
        }

        if ( null != Game.Instance ) 
        {
            if ( Game.Instance.PaintChanged != null )
            {
		        Game.Instance.PaintChanged -= new Game.PaintChangedDelegate(OnPaintChanged);
            }
		    if ( Game.Instance.PaintDragEnds != null )
            {
                Game.Instance.PaintDragEnds -= new Game.PaintDragEndsDelegate(OnPaintDragEnds);
            }
            if ( Game.Instance.PaintDragBegins != null )
            {
                Game.Instance.PaintDragBegins -= new Game.PaintDragBeginsDelegate(OnPaintDragBegins);
            }
            if ( Game.Instance.ShowPhotoStudio != null )
            {
                Game.Instance.ShowPhotoStudio -= new Game.ShowPhotoStudioDelegate(OnShowPhotoStudio);
            }
                if ( Game.Instance.ShowStickerShop != null )
            {
                Game.Instance.ShowStickerShop -= new Game.ShowStickerShopDelegate(OnShowStickerShop);
            }
        }
	}

    public void SetHorizontalAngleLimits(Vector2 horizonalAngleLimits)
    {
        m_HorizontalAngleLimits = horizonalAngleLimits;
    }

    /// <summary>
    /// cameraFTAngle holds the current angles (x horizontal, y vertical). Both lerp fractions are
    /// divided by inputSensitivity, so a higher sensitivity adds less per frame. The timer only
    /// advances here.
    /// </summary>
    public void ComputeAutoRotate(bool areHorizontalLimits, BlackBoard blackBoard, Vector2 cameraFTAngle, float inputSensitivity)
    {
        if ( m_CanAutorotate )
        {
		    m_InactiveTimer -= Time.deltaTime;
		    // Pinned at 0, so every later frame keeps spinning until ResetInputParams refills it.
		    if ( 0 > m_InactiveTimer )
		    {
			    m_InactiveTimer = 0;	

			    m_HorizontalAngleDiff = HORIZONTAL_ANGLE_DIFF * m_HorizontalDirFactor;
			    m_HorizontalSpeedFactor = Mathf.Min(m_HorizontalSpeedFactor + (0.5f * Time.deltaTime), 1);

			    if ( areHorizontalLimits ) // stop camera when is close to limits and sign dir
			    {
				    // Limits the step to the room left before each limit; with limits (-90, 90)
				    // and x = 85, a step of 10 becomes 5.
				    m_HorizontalAngleDiff = Mathf.Clamp(m_HorizontalAngleDiff, m_HorizontalAngleLimits.x - cameraFTAngle.x, m_HorizontalAngleLimits.y - cameraFTAngle.x);

				    // Once the camera is right at a limit the step shrinks below 0.1, so the
				    // direction reverses and the speed ramp restarts from zero.
				    if ( Mathf.Abs(m_HorizontalAngleDiff) < 0.1f )
				    {
					    m_HorizontalDirFactor = (0 > m_HorizontalDirFactor) ? 1 : -1;
					    m_HorizontalSpeedFactor = 0.0f;
				    }
			    }

			    // Lerp(x, x + diff, t) equals x + t*diff, so HorizontalDelta grows by t*diff. For
			    // example, diff 10, velocity factor 1, speed 1, deltaTime 0.02 and sensitivity 1
			    // give t = 0.02, which adds 0.2 degrees.
			    blackBoard.Desire.HorizontalDelta -= cameraFTAngle.x - Mathf.Lerp(cameraFTAngle.x, cameraFTAngle.x + m_HorizontalAngleDiff, m_HorizontalVelocityFactor * m_HorizontalSpeedFactor * Time.deltaTime / inputSensitivity);
			    // Moves pitch a fraction of the way to the default. With y = 40, default 20 and t
			    // = 0.002, VerticalDelta drops by 0.04.
			    blackBoard.Desire.VerticalDelta -= cameraFTAngle.y - Mathf.Lerp(cameraFTAngle.y, m_DefaultVerticalAngle, m_VerticalVelocityFactor * Time.deltaTime / inputSensitivity);
            }
		}
	}

	/// <summary>
	/// Turning off when already off returns early. Turning on resets direction and speed, then
	/// zeroes the timer so spinning begins on the next ComputeAutoRotate.
	/// </summary>
	private void SetIsRotating(bool state)
	{
		if ( state && m_InactiveTime < 0 )
			return;
		if ( !state && !m_CanAutorotate )
			return;
		
		m_CanAutorotate = state;
		if ( m_CanAutorotate )
        {
            ResetInputParams();
			// Must come after ResetInputParams, which would otherwise restore the full idle time.
			m_InactiveTimer = 0;
        }
	}

    /// <summary>
    /// Restarts the countdown and the speed ramp, and restores the inspector start direction,
    /// undoing any flip made at a limit.
    /// </summary>
    public void ResetInputParams()
    {
        m_InactiveTimer = m_InactiveTime;
        m_HorizontalSpeedFactor = 0;

        switch (m_StartDirection)
        {
            case E_StartDirection.Left:
		        m_HorizontalDirFactor = 1;
                break;

            case E_StartDirection.Right:
		        m_HorizontalDirFactor = -1;
                break;

            default:
                break;
        }
    }

    void OnInputControllerWasSomeInput()
    {
        ResetInputParams();
    }

    void OnPaintChanged(Paint currentPaint)
    {
    }

    void OnPaintDragEnds(Paint currentPaint)
    {
        m_CanAutorotate = true;
        ResetInputParams();
	}

    /// <summary>
    /// Paint drags stop spinning; OnPaintDragEnds allows it again after a fresh countdown.
    /// </summary>
    void OnPaintDragBegins(Paint currentPaint)
    {
        m_CanAutorotate = false;
    }

    void OnShowPhotoStudio(bool show)
    {
		if(show)
			m_CanAutorotate = false;
		else
		{
			m_CanAutorotate = true;
            ResetInputParams();
		}
	}

	void OnShowStickerShop(bool show) 
	{
		if(show)
			m_CanAutorotate = false;
		else
		{
			m_CanAutorotate = true;
            ResetInputParams();
		}
	}

    /// <summary>
    /// The placement result is ignored; every drag end restarts the countdown.
    /// </summary>
    void OnDragEnds(Group originalGroup, Group draggedGroup, bool successfullyPlaced)
    {
        m_CanAutorotate = true;
        ResetInputParams();
    }

    void OnDragBegins(Group originalGroup, Group draggedGroup)
    {
        m_CanAutorotate = false;
    }
}
