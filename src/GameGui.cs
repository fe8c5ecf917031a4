/*
 * Holds GUI setup data and the density scaling used for on-screen sizes. Serializable nested
 * classes carry button textures, labels and text colours set in the inspector. Awake registers the
 * component as the static Instance and finds the ChooseModel on the same object, and OnDestroy
 * clears Instance. The static dpi helpers turn sizes designed for 160 dpi into pixels, and the
 * shared button sizes are built on them.
 */
using UnityEngine;

public class GameGui : MonoBehaviour
{
	/// <summary>
	/// Reference density for all design sizes; at this density ToDpi returns its input unchanged.
	/// </summary>
	public const float dpi_base = 160f;
	public const float font_size_base = 13f;

	// Buttons textures and text
	[System.Serializable]
	public class GameScreenButtons
	{
		public Texture PutBackEnabledIcon;
		public Texture PutBackDisabledIcon;
		public string PutBackText;

		public Texture ManualEnabledIcon;
		public string ManualText;

		public Texture AssembleIcon;
		public string AssembleText;

		public Texture CrossSectionIcon;
		public string CrossSectionText;

		public Texture ChooseModelIcon;
		public string ChooseModelText;

		public Texture MusicEnabledIcon;
		public Texture MusicDisabledIcon;
		public string MusicEnabledText;
		public string MusicDisabledText;

		public Texture2D InventoryBackground;

		public Texture PlayAnimIcon;
		public Texture StopAnimIcon;
		public Texture TapPointIcon;
	}
	public GameScreenButtons GameButtonSetup;

	// Buttons colors
	[System.Serializable]
	public class ColorSetup
	{
		public Color ButtonTextEnabled;
		public Color ButtonTextDisabled;
		public Color ButtonTextActive = new Color(1.0f, 0.5f, 0.0f, 1.0f);	// (255,127,0)
	}
	public ColorSetup Colors;

	//*****************************************************************************
	// Internal data
	//*****************************************************************************

	static public GameGui Instance { get; private set; }

	// Styles
	GUIStyle btnStyle = null;
	GUIContent btnContent = null;

	// other components
	public ChooseModel ChooseModel { get; private set; }

	// Just a shortcut (saves typing space)
	private Model model { get { return Game.Instance.Model; } }


	//*****************************************************************************
	// Public interface
	//*****************************************************************************
	static public float dpi
	{
		get {
			float d = Screen.dpi;

			// Screen.dpi reports 0 when the density is unknown, so falling back to the base keeps
			// dpi_ratio at 1 instead of scaling every size to zero.
			return (d > 0.0f) ? d : dpi_base;
		}
	}

	static public float dpi_ratio { get { return dpi / dpi_base; } }

	/// <summary>
	/// At 320 dpi the ratio is 2, so the button becomes 256 × 140 pixels with 10-pixel vertical and
	/// 20-pixel horizontal spacing.
	/// </summary>
	static public float btnWidth { get { return ToDpi(128); } }
	static public float btnHeight { get { return ToDpi(70); } }
	static public float btnSpacingV { get { return ToDpi(5); } } // vertical is top and bottom
	static public float btnSpacingH { get { return ToDpi(10); } } // horizontal is left and right


	//*****************************************************************************
	// Monobehaviour methods
	//*****************************************************************************
	void Awake()
	{
		Instance = this;

		// This stays null when no ChooseModel sits on the same GameObject.
		ChooseModel = GetComponent<ChooseModel>();
	}

	void OnDestroy()
	{
		Instance = null;
	}

	//*****************************************************************************
	// Utils
	//*****************************************************************************
	public static float ToDpi(float value)
	{
		return value * dpi_ratio;
	}
}
