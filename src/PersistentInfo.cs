using UnityEngine;
using System.Collections;
using ellelia;

//	Singleton containing infos that persist between scene loads (because I don't want to attach more stuff to the Game instance)
//	When game is restarted, all this infos will be cleared

public class PersistentInfo : ScriptableObject {
	private ModelInfo m_ModelInfo = null; // used for LoadModelAsync
	private ModelInfo m_TutorialModelInfo = null;
	private E_ProductType m_categoryToOpen;

	//
	//	Singleton
	//
	
	private static PersistentInfo m_Instance = null;
	
	/// <summary>
	/// Created lazily on first access; after a restart the instance is new and every stored value
	/// is back to its default.
	/// </summary>
	public static PersistentInfo Instance {
		get {
			if (m_Instance == null) {
				m_Instance = ScriptableObject.CreateInstance<PersistentInfo>();
			}
			
			return m_Instance;
		}
		private set { m_Instance = value; }
	}

	public ModelInfo	modelInfo
	{
		get { return m_ModelInfo; }
		set { m_ModelInfo = value; }
	}

	public bool			hasModelToLoad
	{
		get { return (m_ModelInfo != null); }
	}

	public ModelInfo	tutorialModelInfo
	{
		get {
			// Loads the tutorial model once only to capture its bundle info, then drops the model
			// and frees unused assets; later calls reuse the cached info.
			if (m_TutorialModelInfo == null) {
				Model model = TelrotroUtils.LoadTutorialModel();
				if (model != null) {
					m_TutorialModelInfo = new ModelInfo(model.AssetBundleInfo);
					model = null;
					Resources.UnloadUnusedAssets();
					System.GC.Collect();
				}
			}

			return m_TutorialModelInfo;
		}

		private set { m_TutorialModelInfo = value; }
	}

	/// <summary>
	/// Holds the value set by _LoadScene, 1 * progressBarScale, e.g. 0.5 with the default scale.
	/// </summary>
	public float	loadingProgress { get; set; }
	public float	timeSinceFirstRun { get; set; }

	public bool		openShopAfterLoad
	{
		get;
		set;
	}

	public	E_ProductType	shopCategory
	{
		get { return m_categoryToOpen; }
	}

	public bool		shouldAskForReview {
		get;
		set; 
	}

	void OnEnable()
	{
		ExceptionLogger.Register();

		loadingProgress = 0;

		shouldAskForReview = false;

		// control how often the asset bundle mgr checks if bundles are loaded
		Application.backgroundLoadingPriority = ThreadPriority.High;
	}

	void OnDisable()
	{
		ExceptionLogger.Unregister();
	}

	/// <summary>
	/// Loads the scene wrapper.
	/// </summary>
	/// <param name="scene">name of the scene to load</param>
	/// <param name="modelToLoad">AssetBundleInfo of the model (leave null for no model)</param>
	/// <param name="progressBarScale">Multiplies the progress bar value</param>
	public static void LoadScene(string scene, ModelInfo modelToLoad, float progressBarScale = 0.5f, bool fadeIn = true)
	{
		// LoadScene always loads asynchronously; the synchronous branch in _LoadScene is reached
		// only by callers passing useAsync false.
		Coroutines.Start(Instance._LoadScene(scene, modelToLoad, /*useAsync*/ true, progressBarScale, fadeIn), true);
	}

	private IEnumerator _LoadScene(string scene, ModelInfo modelToLoad, bool useAsync, float progressBarScale = 1.0f, bool fadeIn = true)
	{
		// 0. Stop music
		if (Game.Instance != null) {
			Game.Instance.Jukebox.Stop(0.25f);
		}
		else if (Hub.Instance != null) {
			Hub.Instance.Jukebox.Stop(0.25f);
		}
		
		// 1. Fade in
		if (fadeIn) {
			yield return GuiFader.FadeIn(0.15f);
		}
		
		// 2. Set target scene and show loading screen
		GuiViewLoadingScreen.SetLoadingTarget(scene);
		// The loading screen is shown while the screen is faded, so its appearance is hidden by
		// the fade.
		GuiViewLoadingScreen loadingScreen = GuiFrontendTelrotro.ShowScreen<GuiViewLoadingScreen>();
		loadingScreen.GenerateNewHint();
		loadingScreen.progressBar.SetValue(0.0f);

		// 3. Fade out
		yield return GuiFader.FadeOut(0.15f);

		// 4. Unload current model (not going to need it anymore) and store the model we're going to load
		if (Game.Instance != null) {
			// The active model is released before the next load so its assets can be unloaded by
			// UnloadUnusedAssets below.
			Game.Instance.SetActiveModel(null);
		}

		modelInfo = modelToLoad;

		// 5. Ok, now all resources needed for the loading screen are loaded
		loadingProgress = 1.0f * progressBarScale;

		WaitForEndOfFrame waitEndOfFrame = new WaitForEndOfFrame();

		// Frame waits around the unload and GC give released objects time to be freed before the
		// next scene is loaded.
		yield return Resources.UnloadUnusedAssets();
		yield return waitEndOfFrame; 
		yield return waitEndOfFrame;
		System.GC.Collect();
		yield return waitEndOfFrame; 
		yield return waitEndOfFrame;

		if (!useAsync) {
			// load synchronously
			Application.LoadLevel(scene);
		}
		else {
			// load asynchronously
			AsyncOperation asyncLoadOp = Application.LoadLevelAsync(scene);
			while (!asyncLoadOp.isDone) {
				// Async progress is scaled, e.g. progress 0.9 with scale 0.5 shows 0.45 on the
				// bar.
				loadingScreen.progressBar.SetValue(asyncLoadOp.progress * progressBarScale);
				yield return waitEndOfFrame;
			}
		}

		// 6. Unload unecessary assets again (the loading screen for instance)

		yield return waitEndOfFrame; 
		yield return waitEndOfFrame;
		yield return Resources.UnloadUnusedAssets();
		yield return waitEndOfFrame; 
		yield return waitEndOfFrame;
		System.GC.Collect();
	}

	/// <summary>
	/// Stores the category and flags the shop to open after the next load; both remain set until
	/// changed elsewhere.
	/// </summary>
	public void SetOpenShopAuto(E_ProductType type)
	{
		m_categoryToOpen = type;
		openShopAfterLoad = true;
	}
}
