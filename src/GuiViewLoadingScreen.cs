/*
 * Shows the loading image that matches the current loading target, plus a random hint text. The
 * target and hint ID are static, so SetLoadingTarget can be called before the view exists, and the
 * last hint survives across instances. OnVisible applies both, and GenerateNewHint picks a new
 * hint except for the tutorial.
 */
using UnityEngine;

public class GuiViewLoadingScreen : GuiView
{
	private const int	HINT_LOCATION_IN_DATABASE_HUB = 3200;
	private const int	HINT_LOCATION_IN_DATABASE_GAME = 3300;
	private const int	START_INDEX = 000;
	private const int	END_INDEX = 99;

	private static E_LoadingTarget m_loadingTarget = E_LoadingTarget.Hub;

	GuiProgressBar	m_ProgressBar = null;
	GuiText			m_TextHint = null;
	GuiImage		m_ImageLoadingMenu = null;
	GuiImage		m_ImageLoadingModel = null;
	GuiImage		m_ImageLoadingTutorial = null;
	private static int m_TextId = 0;

	public GuiProgressBar	progressBar { get { return m_ProgressBar; } }

	protected override void	OnInitialize()
	{
		base.OnInitialize();

		m_ProgressBar = this.GetChild<GuiProgressBar>(false);
		m_TextHint = this.GetChild<GuiText>("Hint", false);

		m_ImageLoadingMenu = this.GetChild<GuiImage>("LoadingMenu", false );
		m_ImageLoadingModel = this.GetChild<GuiImage>("LoadingModel", false );
		m_ImageLoadingTutorial = this.GetChild<GuiImage>("LoadingTutorial", false );
	}
	protected override void OnVisible() 
	{
		base.OnVisible();

		SetImage(m_loadingTarget);

		m_TextHint.TextID = m_TextId;
	}

	public void	GenerateNewHint()
	{
		if (m_loadingTarget != E_LoadingTarget.Tutorial)
		{
			m_TextId = GetHintId(m_loadingTarget);
			m_TextHint.TextID = m_TextId;
		}
	}

	public static	void	SetLoadingTarget(string sceneToLoad)
	{
		// The name is compared case-insensitively; any name other than hub or tutorial counts as
		// Game.
		sceneToLoad = sceneToLoad.ToLower();
		if (sceneToLoad.Equals("hub"))
			SetLoadingTarget(E_LoadingTarget.Hub);
		else if (sceneToLoad.Equals("tutorial"))
			SetLoadingTarget(E_LoadingTarget.Tutorial);
		else
			SetLoadingTarget(E_LoadingTarget.Game);
	}

	public static	void	SetLoadingTarget(E_LoadingTarget target)
	{
		m_loadingTarget = target;
	}

	private	void	SetImage(E_LoadingTarget target)
	{
		switch (target)
		{
		case E_LoadingTarget.Hub:
			m_ImageLoadingMenu.IsVisible = true;
			m_ImageLoadingModel.IsVisible = false;
			m_ImageLoadingTutorial.IsVisible = false;
			break;
		case E_LoadingTarget.Game:
			m_ImageLoadingMenu.IsVisible = false;
			m_ImageLoadingModel.IsVisible = true;
			m_ImageLoadingTutorial.IsVisible = false;
			break;
		case E_LoadingTarget.Tutorial:
			m_ImageLoadingMenu.IsVisible = false;
			m_ImageLoadingModel.IsVisible = false;
			m_ImageLoadingTutorial.IsVisible = true;
			break;
		}
		
	}

	private	int		GetHintId(E_LoadingTarget target)
	{
		int		baseIndex = HINT_LOCATION_IN_DATABASE_GAME;
		if (target == E_LoadingTarget.Hub)
			baseIndex = HINT_LOCATION_IN_DATABASE_HUB;

		// Example: if IDs 3300 to 3307 exist, the search returns 7 and the ID is drawn from 3300
		// to 3307, since Random.Range excludes its integer maximum. A missing ID falls back to the
		// start ID.
		int		startIndex = baseIndex + START_INDEX;
		int		endIndex = baseIndex + FindLastAvailableText(baseIndex, START_INDEX, END_INDEX);
		int		id = Random.Range(startIndex, endIndex + 1);
		if (!TextDatabase.Contains(id))
			id = startIndex;
		return id;
	}

	/// <summary>
	/// Binary search that assumes present offsets are contiguous from start. It stops when start
	/// and end are adjacent and returns start without checking it, so the end offset (99) is never
	/// returned. With 0 to 99 it takes about seven steps, well under the failsafe of 20.
	/// </summary>
	private	static int	FindLastAvailableText(int baseIndex, int start, int end)
	{
		// Protect against infinite loop
		int		failsafe = 20;

		// Dichotomical search
		int		middle = (start + end) / 2;
		while (start != middle)
		{
			if (TextDatabase.Contains(baseIndex + middle))
				start = middle;
			else
				end = middle;
			middle = (start + end) / 2;
			--failsafe;
			if (failsafe < 0)
				break ;
		}
		return start;
	}

	public enum E_LoadingTarget
	{
		Hub,
		Game,
		Tutorial,
	}
	
}
