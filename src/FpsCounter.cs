using UnityEngine;

/// <summary> [FPS] 측정 클래스입니다. </summary>
public class FpsCounter : MonoBehaviour
{
	/// <summary>
	/// These values are used as QualitySettings.vSyncCount. AppDefault leaves that setting
	/// unchanged.
	/// </summary>
	public enum E_VSyncOption
	{
		AppDefault = -1,
		Disable = 0,
		EveryFrame = 1,
		EverySecondFrame = 2,
	};

	private const float defaultWidth = 1024;
	private const float defaultHeight = 768;

	/// <summary>
	/// 갱신주기 (단위 초)
	/// </summary>
	public float updateInterval = 0.5f;
	
	/// <summary>
	/// 최대 프레임 수
	/// </summary>
	public int targetFrameRate = -1;
	
	/// <summary>
	/// V-sync 값
	/// </summary>
	public E_VSyncOption vSync = E_VSyncOption.AppDefault;

	public bool showFpsCounter = true;

	/// <summary>
	/// 표시 위치
	/// </summary>
	public Vector2 position;

	private Rect m_Rect;
	private int m_Frames;
	private float m_RateSum;
	private float m_NextUpdateTime;	
	private GuiText m_GuiText = null;

	public float fps { get; private set; }

	private void Awake()
	{
		fps = 0f;

		m_GuiText = GetComponent<GuiText>();

		// A value of -1 keeps the platform's default frame rate.
		Application.targetFrameRate = targetFrameRate;

		if (vSync != E_VSyncOption.AppDefault)
		{
			QualitySettings.vSyncCount = (int)vSync;
		}
	}

	private void Start()
	{
		if (m_GuiText == null)
		{
			// A zero position means the default spot next to the GameGui buttons.
			if (position.x == 0 && position.y == 0)
			{
				m_Rect = new Rect(GameGui.btnWidth + 4 * GameGui.btnSpacingH + GameGui.ToDpi(32), GameGui.ToDpi(10), GameGui.ToDpi(40), GameGui.ToDpi(20));
			}
			else
			{
				int resX, resY;
				// The longer side is treated as the width, so a position in 1024x768 units scales
				// the same in either orientation. For example, x=512 on a screen 2048 wide gives
				// 1024.
				if (Screen.width > Screen.height)
				{ 
					resX = Screen.width; resY = Screen.height; 
				}
				else
				{ 
					resX = Screen.height; resY = Screen.width; 
				}
				
				m_Rect = new Rect(position.x * (resX / defaultWidth), position.y * (resY / defaultHeight), GameGui.ToDpi(40), GameGui.ToDpi(20));
			}
		}

		// The parent object is shown or hidden at start according to showFpsCounter; a hidden
		// counter stays hidden until something activates it again.
		Transform parent = this.transform.parent;
		GameObject goRoot = (null != parent) ? parent.gameObject : null;
		if (null != goRoot)
		{
			goRoot.SetActive(showFpsCounter);
		}
	}

	private void Update()
	{
		// Skips paused or zero-length frames, which would otherwise divide by zero.
		if (Time.deltaTime <= float.Epsilon || Time.timeScale <= float.Epsilon)
		{
			return;
		}

		m_Frames++;
		// Adds up each frame's rate scaled by timeScale; fps is their mean over the interval. For
		// example, frames of 0.02 s each give 50.
		m_RateSum += Time.timeScale / Time.deltaTime;

		// m_NextUpdateTime starts at 0, so the first counted frame sets fps straight away.
		if (m_NextUpdateTime <= Time.timeSinceLevelLoad)
		{
			fps = m_RateSum / (float)m_Frames;

			m_RateSum = 0f;
			m_Frames = 0;
			m_NextUpdateTime = Time.timeSinceLevelLoad + updateInterval;

			if (m_GuiText != null)
			{
				m_GuiText.Text = fps.ToString("F1");
			}
		}
	}
}
