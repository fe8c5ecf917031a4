/*
 * Keeps one scene-wide Game that picks the model the player builds, loads it behind a loading
 * screen, switches between the workbench, paint, sticker, photo and game modes, and saves the
 * model's JSON state at scene changes, focus loss and quit. Awake registers the singleton and
 * collects the products under the root. Start calls SetStartupModel, which either starts a
 * downloadable package load that finishes in AssetLoaded or picks a local model. _InitializeModel
 * then swaps, assembles and loads that model across several frames. Other scripts react through
 * the public delegate fields, and the static LoadInProgress is true while a load is running.
 */
using UnityEngine; 
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Awake reads Options with GetComponent, so this attribute guarantees the component exists.
/// </summary>
[RequireComponent(typeof(Options))]
public class Game:TelrotroBase
{
	/// <summary>
	/// Box is the starting mode. It has no show or hide handling in SetMode. Its implicit value is
	/// 5.
	/// </summary>
	public enum E_Mode
	{
		Workbench=0,
		PaintShop=1,
		StickerShop=2,
		PhotoStudio=3,
		GameMode=4,
		
		Box
	}

	void Awake()
	{
		base.Awake();
		
		// A second Game destroys its whole GameObject and returns before it touches Instance or
		// the shared settings, so the first Game stays registered.
		if(Instance)
		{
			GameObject.Destroy(gameObject);
			return;
		}
		
		JsonHelpers.Register();

		Screen.sleepTimeout=SleepTimeout.NeverSleep;

		Instance=this;
		
		Options=GetComponent<Options>();
		Jukebox=GetComponent<Jukebox>();
		ModelPartSelector=GetComponent<ModelPartSelector>();
		
		// Starting in Box means the first SetMode call to any other mode runs only the show
		// branch, because there is nothing to hide.
		m_Mode=E_Mode.Box;
		Models=TelrotroUtils.GetAvailableModels(transform.root);
		
		// Model resolves the serialized m_Model. This call deactivates every other product and
		// activates only that one, if it is set.
		SetActiveModel(Model);
	}

	IEnumerator Start()
	{
		if(PersistentInfo.Instance.hasModelToLoad||Model!=null)
		{
			WaitForEndOfFrame endOfFrame=new WaitForEndOfFrame();
			
			// If loadingProgress is still at or below zero, the loading screen is shown at once
			// under a fade. Otherwise Update shows it on a later frame with the bar at 0.5.
			if(PersistentInfo.Instance.loadingProgress<=0)
			{
				GuiFader.FadeInNow(); yield return endOfFrame;
				ShowLoadingScreen(); yield return endOfFrame;
				yield return GuiFader.FadeOut(.15f);
			}
			else
			{
				m_HaveToShowLoadingScreen=true; yield return endOfFrame;
			}
		}
		
		// The callback ignores the logged flag. LogUser checks the login state itself and syncs
		// achievements only for a logged user.
		GameAchievements.Instance.AttemptToLogUser((bool logged)=>
		{
			StartCoroutine(LogUser(false)); return;
		});
		
		SetStartupModel();
	}
	
	IEnumerator LogUser(bool value)
	{
		if(GameAchievements.Instance.IsUserLogged())
		{
			GameAchievements.Instance.SyncLocalAchievements();
		}
		
		yield break;
	}
	
	void OnDestroy()
	{
		GameSave.Write();
		// The check stops a destroyed duplicate from clearing the live singleton. GameSave.Write
		// still runs for either object.
		if(Instance==this)
		{
			Instance=null;
		}
	}

	/// <summary>
	/// This is the completion callback registered in SetStartupModel for downloadable packages. A
	/// missing parent or asset clears the model, ends the load, hides the loading screen and fades
	/// out without initializing anything.
	/// </summary>
	void AssetLoaded(GameObject parent, UnityEngine.Object asset, string url, bool failed)
	{
		if(!parent||!asset)
		{
			m_Model=null;
			LoadInProgress=false;
			HideLoadingScreen();
			GuiFader.FadeOut(.25f);
			return;
		}
		
		// Models is rebuilt from the root so that SetActiveModel, reached through InitializeModel,
		// walks what is now under the root.
		Models=TelrotroUtils.GetAvailableModels(transform.root);
		
		Model model=(asset as GameObject).GetComponent<Model>();
		
		LoadInProgress=false;
		
		InitializeModel(model,true);
	}

	void SetStartupModel()
	{
		ProductBase productBase=null;
		
		if(PersistentInfo.Instance.hasModelToLoad)
		{
			ModelInfo modelInfo=PersistentInfo.Instance.modelInfo;
			
			//We can only load it once
			
			PersistentInfo.Instance.modelInfo=null;
			
			// A downloadable model returns early. InitializeModel is reached later through
			// AssetLoaded, and LoadInProgress stays true until then.
			if(modelInfo.IsDownloadable)
			{
				LoadInProgress=true;
				
				ProductDlc productDlc=TelrotroUtils.CreateProductDlc(transform.root,modelInfo);
				productDlc.dlcPackage.AssetLoaded+=new DlcPackage.AssetLoadedDelegate(AssetLoaded);
				productDlc.Load(false);
				return;
			}
			else
			{
				// The search runs only when a model is already active and its name matches neither
				// the main asset nor the package name. If the names match, productBase stays null
				// and the current Model is reused.
				if(Model&&Model.name!=modelInfo.MainAssetName&&Model.name!=modelInfo.PackageName)
				{
					for(int i=0;i<Models.Count;++i)
					{
						if(Models[i].name==modelInfo.MainAssetName||Models[i].name==modelInfo.PackageName)
						{
							// A cooked-in product is used directly. A downloadable one also starts
							// loading, and GetModel resolves it at the end of this method.
							switch(TelrotroUtils.GetModelNature(Models[i]))
							{
								case E_ModelNature.CookedIn:
									productBase=Models[i];
									break;
								
								case E_ModelNature.Downloadable:
									productBase=Models[i];
									(productBase as ProductDlc).Load(false);
									break;
							}
							
							break;
						}
					}
				}
				else if(Model==null)
				{
					// With no active model, the code instantiates the tutorial model or a built-in
					// model under the root. If neither matches, productBase stays null and
					// InitializeModel receives null, which ends the load early.
					Model model=null;
					
					if(TelrotroUtils.IsTutorialModel(modelInfo))
					{
						model=TelrotroUtils.LoadTutorialModel();
					}
					else if(BuiltInProducts.Instance.ContainsModel(modelInfo.MainAssetName))
					{
						model=TelrotroUtils.LoadBuiltInModel(modelInfo.MainAssetName);
					}
					
					productBase=model?Instantiate(model) as Model:null;
					
					if(productBase!=null)
					{
						productBase.transform.parent=transform.root;
						productBase.gameObject.SetActive(true);
					}
				}
			}
		}
		
		Model useModel=productBase?TelrotroUtils.GetModel(productBase):Model;
		
		InitializeModel(useModel,true);
	}

	Coroutine InitializeModel(Model model,bool load)
	{
		return StartCoroutine(_InitializeModel(model,load));
	}
	
	/// <summary>
	/// The order matters: ModelPreChange sees the old and new models, the old model stops
	/// assembling before SetActiveModel deactivates it, and then the new one assembles, loads and
	/// shows. The progress bar moves from 0.625 to 0.75 to 0.875 to 1, with end-of-frame waits
	/// between the steps.
	/// </summary>
	IEnumerator _InitializeModel(Model model,bool load)
	{
		WaitForEndOfFrame endOfFrame=new WaitForEndOfFrame(); yield return endOfFrame;
		
		if(ModelPreChange!=null)
		{
			ModelPreChange(Model,model);
		}
		
		if(m_LoadingScreen)
		{
			m_LoadingScreen.progressBar.SetValue(.625f);
		}
		
		yield return endOfFrame; LoadInProgress=true;
		
		if(Model!=null)
		{
			Model.StopAssembly();
		}
		
		yield return endOfFrame;
		
		SetActiveModel(model);
		
		if(Model==null)
		{
			LoadInProgress=false; yield break;
		}
		
		if(m_LoadingScreen)
		{
			m_LoadingScreen.progressBar.SetValue(.75f);
		}
		
		yield return endOfFrame;
		
		// When no load is requested, as on reset, lightmaps are reset with true. After a
		// successful JSON load they are reset with false.
		if(!load)
		{
			Model.ResetLightMaps(true);
		}
		
		Model.StartAssembly();
		Model.ShowHierarchy(false);
		
		if(m_LoadingScreen)
		{
			m_LoadingScreen.progressBar.SetValue(.875f);
		}
		
		yield return endOfFrame;
		
		bool loaded=false;
		
		if(load)
		{
			loaded=Model.Load_Json();
		}
		
		if(loaded)
		{
			Model.ResetLightMaps(false);
		}
		
		yield return endOfFrame;
		
		// Without saved state or a box, the work group is hidden here until the Show call near the
		// end of this method.
		if(!loaded&&!Model.hasBox)
		{
			Model.WorkGroup.Show(E_ShowStyle.Hide,true);
		}
		
		GC.Collect();
		
		LoadInProgress=false;
		
		GameSave.CurrentModel=Model.AssetBundleInfo.PackageName;
		
		if(m_LoadingScreen)
		{
			m_LoadingScreen.progressBar.SetValue(1);
		}
		
		yield return endOfFrame;
		yield return endOfFrame;
		
		// A model with a box opens the box view instead. ModelPostChange is then raised later by
		// _StartBagAssembly.
		if(!Model.hasBox)
		{
			if(ModelPostChange!=null)
			{
				ModelPostChange(Model);
			}

			Model.WorkGroup.Show(E_ShowStyle.Normal,true);
		}
		else
		{
			OpenBoxView();
		}
		
		HideLoadingScreen();
	}

	public Coroutine ReloadModel()
	{
		return StartCoroutine(_ReloadModel());
	}
	
	/// <summary>
	/// This reloads the current model from its JSON. The same model is passed as both old and new,
	/// and both Model and its Box must exist, because later lines use them without a check.
	/// </summary>
	IEnumerator _ReloadModel()
	{
		WaitForEndOfFrame endOfFrame=new WaitForEndOfFrame(); yield return endOfFrame;
		
		if(ModelPreChange!=null)
		{
			ModelPreChange(Model,Model);
		}
		
		LoadInProgress=true;
		
		if(Model!=null)
		{
			Model.StopAssembly();
		}
		
		yield return endOfFrame;
		yield return endOfFrame;
		
		Model.ResetLightMaps(true);
		
		Model.StartAssembly();
		Model.Box.Deactivate();
		Model.ShowHierarchy(false);
		
		yield return endOfFrame;
		
		bool loaded=false;
		
		loaded=Model.Load_Json();
		Model.Box.UpdateShownParts();
		
		if(loaded)
		{
			Model.ResetLightMaps(false);
		}
		
		yield return endOfFrame;
		
		GC.Collect();
		
		LoadInProgress=false;
		
		yield return endOfFrame; yield return endOfFrame;
		
		if(ModelPostChange!=null)
		{
			ModelPostChange(Model);
		}
		
		// This picks a bag when none is current or the work group is empty. For example,
		// completedBagChapterIndex 3 selects bag 3, and -1 falls back to bag 0.
		if(Model.WorkGroup.empty||Model.Box.currentBag==null)
		{
			if(Model.Box.completedBagChapterIndex>=0)
			{
				Model.Box.SetCurrentBag(Model.Box.completedBagChapterIndex);
			}
			else
			{
				Model.Box.SetCurrentBag(0);
			}
		}
		
		yield return endOfFrame;
		
		Model.WorkGroup.Show(E_ShowStyle.Normal,true);
	}

	/// <summary>
	/// This shows the screen only when a load is pending or a model exists. The result tells Update
	/// whether it should keep waiting.
	/// </summary>
	bool ShowLoadingScreen()
	{
		if(PersistentInfo.Instance.hasModelToLoad||Model!=null)
		{
			m_LoadingScreen=GuiFrontendTelrotro.ShowScreen<GuiViewLoadingScreen>();
			
			return true;
		}
		
		return false;
	}

	void PopAllViews()
	{
		GuiFrontendTelrotro.CloseAll(true);
	}

	void HideLoadingScreen()
	{
		if(m_LoadingScreen)
		{
			m_LoadingScreen=null;
			
			GuiFrontendTelrotro.HideScreen<GuiViewLoadingScreen>();
		}
	}
	
	/// <summary>
	/// While the tutorial is unfinished, the request is ignored during an advance, and the
	/// StartAssembly step is advanced. The build-start time and analytics are recorded only when
	/// the model's progress is 0.
	/// </summary>
	public void StartBagAssembly(Bag bag)
	{
		if(!Tutorial.Instance.finished)
		{
			if(Tutorial.Instance.advancing)
			{
				return;
			}
			
			if(Tutorial.Instance.progress==Tutorial.E_Progress.StartAssembly)
			{
				Tutorial.Instance.Advance(true,false,true);
			}
		}
		
		// StartCoroutine runs _StartBagAssembly up to its first yield before the analytics calls
		// below.
		StartCoroutine(_StartBagAssembly(bag));
		
		if(Model.GetProgress()==0)
		{
			Analytics.ReportBuildStarted(Model.ProductInfo.ProductId,bag.name);
			
			Model.BuildStartedTime=PersistentInfo.Instance.timeSinceFirstRun;
		}
		
		if(bag.virgin)
		{
			Analytics.ReportBagStarted(Model.ProductInfo.ProductId,bag.name,Model.TimeSinceBuildStarted);
		}
		
	}

	/// <summary>
	/// The box animates out and is deactivated before the post-change event. The manual chapter
	/// then follows the current bag, and that bag's initial part is taken out.
	/// </summary>
	IEnumerator _StartBagAssembly(Bag bag)
	{
		yield return Model.Box.AnimateBox(true);
		
		Model.Box.Deactivate();
		
		yield return new WaitForEndOfFrame();
		
		if(ModelPostChange!=null)
		{
			ModelPostChange(Model);
		}
		
		Instance.AssemblyManual.manualChapter=Model.Box.currentBag.chapterIndex;
		
		Model.TakeOutInitialPart(Model.Box.currentBag);
		Model.WorkGroup.Show(E_ShowStyle.Normal,true);
	}

	public Coroutine ResetModel()
	{
		return StartCoroutine(_ResetModel());
	}
	
	IEnumerator _ResetModel()
	{
		// This reinitializes without loading saved JSON, and the save that follows overwrites the
		// stored state with the fresh model.
		yield return InitializeModel(Model,false); yield return null;
		
		Model.Save_Json(-1);
	}
	
	public Coroutine ChangeModel(Model model, bool load, bool save=true)
	{
		return StartCoroutine(_ChangeModel(model,load,save));
	}
	
	IEnumerator _ChangeModel(Model model, bool load, bool save)
	{
		// The outgoing model is saved only when one exists and save is true.
		if(Model&&save)
		{
			Model.Save_Json(-1);
		}
		
		yield return new WaitForEndOfFrame();
		
		yield return InitializeModel(model,load);
	}
	
	public Coroutine OpenBoxView()
	{
		if(GameCamera.Instance!=null)
		{
			if(GameCamera.Instance.autoRotate!=null)
			{
				GameCamera.Instance.autoRotate.ResetInputParams();
			}
		}
		
		// The mode switches to Box right away, even though the coroutine below exits early for a
		// model without a box.
		SetMode(E_Mode.Box);
		
		return StartCoroutine(_OpenBoxView());
	}
	
	IEnumerator _OpenBoxView()
	{
		if(!Model.hasBox) yield break;
		
		if(Model.WorkGroup!=null)
		{
			Model.WorkGroup.Show(E_ShowStyle.Hide,true);
		}
		
		Model.Box.Activate();
		
		if(ModelShowBox!=null)
		{
			ModelShowBox(Model);
		}
		
		yield return Model.Box.AnimateBox(false);
	}
	
	public void SetActiveModel(Model model)
	{
		// Every product, and the box of every cooked-in or loaded downloadable product, is
		// deactivated before the chosen model is activated.
		m_Model=model;
		
		for(int i=0;i<Models.Count;++i)
		{
			Models[i].gameObject.SetActive(false);
			
			Box box=null;
			
			if(TelrotroUtils.GetModelNature(Models[i])==E_ModelNature.Downloadable)
			{
				if((Models[i] as ProductDlc).model)
				{
					(Models[i] as ProductDlc).model.gameObject.SetActive(false);
					
					box=(Models[i] as ProductDlc).model.Box;
				}
			}
			else
			{
				box=(Models[i] as Model).Box;
			}
			
			if(box!=null)
			{
				box.SetActive(false);
			}
		}
		
		if(Model!=null)
		{
			Model.gameObject.SetActive(true);
			
			if(Model.hasBox)
			{
				// The box is switched on and then off, so it ends up inactive.
				Model.Box.SetActive(true);
				Model.Box.SetActive(false);
			}
		}
	}
	
	public void LoadScene(string sceneName)
	{
		StartCoroutine(_CleanupAndLoadScene(sceneName));
	}
	
	/// <summary>
	/// Steps run in order: notify PreLoadScene, fade in, close all views, save the model, unload it
	/// with save false because it was just saved, stop coroutines and invokes on the camera, player
	/// and GUI, then load the scene.
	/// </summary>
	IEnumerator _CleanupAndLoadScene(string sceneName)
	{
		if(PreLoadScene!=null)
		{
			PreLoadScene(sceneName); yield return new WaitForEndOfFrame();
		}
		
		yield return GuiFader.FadeIn(.15f); PopAllViews(); yield return new WaitForEndOfFrame();
		
		if(Instance && Instance.Model)
		{
			Instance.Model.Save_Json(-1);
			yield return Instance.ChangeModel(null,false,false);
		}
		
		if(GameCamera.Instance)
		{
			GameCamera.Instance.StopAllCoroutines();
			GameCamera.Instance.CancelInvoke();
		}

		if(Player.Instance)
		{
			Player.Instance.StopAllCoroutines();
			Player.Instance.CancelInvoke();
		}
		
		if(GameGui.Instance)
		{
			GameGui.Instance.StopAllCoroutines();
			GameGui.Instance.CancelInvoke();
		}
	
		PersistentInfo.LoadScene(sceneName,null,.5f,true);
	}
	
	public void OpenWorkbench()
	{
		SetMode(E_Mode.Workbench);
	}
	
	public void OpenPaintShop()
	{
		SetMode(E_Mode.PaintShop);
	}
	
	public void OpenStickerShop()
	{
		SetMode(E_Mode.StickerShop);
	}
	
	public void OpenPhotoStudio()
	{
		SetMode(E_Mode.PhotoStudio);
	}
	
	public void OpenGameMode()
	{
		// The model is saved before game mode opens.
		Model.Save_Json(-1);
		
		SetMode(E_Mode.GameMode);
	}

	/// <summary>
	/// Switching to the same mode does nothing. Otherwise the old mode's manager and delegate are
	/// hidden first, then the new one is shown. For example, Workbench to PaintShop calls
	/// ShowWorkbench(false), then PaintShop.Show(true) and ShowPaintShop(true).
	/// </summary>
	void SetMode(E_Mode mode)
	{
		if(mode==m_Mode) return;
		
		switch(m_Mode)
		{
			case E_Mode.Workbench:
				if(ShowWorkbench!=null)
				{
					ShowWorkbench(false);
				}
				
				break;
			
			case E_Mode.PaintShop:
				if(PaintShop.Instance!=null)
				{
					PaintShop.Instance.Show(false);
				}
				
				if(ShowPaintShop!=null)
				{
					ShowPaintShop(false);
				}

				break;
			
			case E_Mode.StickerShop:
				StickerShop.Show(false);
				
				if(ShowStickerShop!=null)
				{
					ShowStickerShop(false);
				}
				
				break;
			
			case E_Mode.PhotoStudio:
				if(PhotoStudio.Instance!=null)
				{
					PhotoStudio.Instance.Show(false);
				}
				
				if(ShowPhotoStudio!=null)
				{
					ShowPhotoStudio(false);
				}
				
				break;
			
			case E_Mode.GameMode:
				if(ShowGameMode!=null)
				{
					ShowGameMode(false);
				}
				
				break;
			
			case E_Mode.Box:
				break;
		}
		
		m_Mode=mode;
		
		switch(m_Mode)
		{
			case E_Mode.Workbench:
				if(ShowWorkbench!=null)
				{
					ShowWorkbench(true);
				}
				
				break;
			
			case E_Mode.PaintShop:
				if(PaintShop.Instance!=null)
				{
					PaintShop.Instance.Show(true);
				}
				
				if(ShowPaintShop!=null)
				{
					ShowPaintShop(true);
				}
				
				break;
			
			case E_Mode.StickerShop:
				StickerShop.Show(true);
				
				if(ShowStickerShop!=null)
				{
					ShowStickerShop(true);
				}
				
				break;
			
			case E_Mode.PhotoStudio:
				if(PhotoStudio.Instance!=null)
				{					
					PhotoStudio.Instance.Show(true);
				}
				
				if(ShowPhotoStudio!=null)
				{
					ShowPhotoStudio(true);
				}
				
				break;
			
			case E_Mode.GameMode:
				if(ShowGameMode!=null)
				{
					ShowGameMode(true);
				}
				
				break;
			
			case E_Mode.Box:
				break;
		}
	}
	
	void Update()
	{
		// The pending flag clears once the screen exists, or at once when there is nothing to
		// load.
		if(m_HaveToShowLoadingScreen)
		{
			if(ShowLoadingScreen())
			{
				if(m_LoadingScreen!=null)
				{
					m_LoadingScreen.progressBar.SetValue(.5f);
					
					m_HaveToShowLoadingScreen=false;
				}
			}
			else
			{
				m_HaveToShowLoadingScreen=false;
			}
		}
		
		// GlobalSwitches.x is 1 when anti-aliasing is on and 0 when it is off. The other
		// components stay 0.
		Vector4 enables=Vector4.zero;

		enables.x=QualitySettings.antiAliasing>0?1:0;
		
		Shader.SetGlobalVector("GlobalSwitches",enables);
		
		PersistentInfo.Instance.timeSinceFirstRun+=Time.deltaTime;
	}
	
	/// <summary>
	/// This stores the total run time and saves the model on quit.
	/// </summary>
	void OnApplicationQuit()
	{
		Analytics.ReportGameEnded();
		
		GameSave.TimeSinceFirstRun=PersistentInfo.Instance.timeSinceFirstRun;
	
		if(Model!=null)
		{
			Model.Save_Json(-1);
		}
	}
	
	void OnApplicationFocus(bool focus)
	{
		if(focus)
		{
			return;
		}

		// Losing focus saves the model except in the editor.
		if(Model!=null&&!Application.isEditor)
		{
			Model.Save_Json(-1);
		}
	}
	
	public static Game Instance
	{
		get;
		private set;
	}
	
	/// <summary>
	/// This can hold a ProductBase that is not a Model itself. The Model property resolves it
	/// through GetModel.
	/// </summary>
	[SerializeField]
	ProductBase m_Model;

	public Model Model
	{
		get { return TelrotroUtils.GetModel(m_Model); }
	}
	
	public ParticleSystem m_AttractorParticle;
	
	public ParticleSystem attractorParticle
	{
		get { return m_AttractorParticle; }
	}
	
	public bool m_WriteMaterials;
	
	[HideInInspector]
	public Manual AssemblyManual;
	
	public Options Options
	{
		get;
		private set;
	}

	public Jukebox Jukebox
	{
		get;
		private set;
	}

	/// <summary>
	/// Products found under the root. It is rebuilt in Awake and after each downloaded asset
	/// arrives.
	/// </summary>
	List<ProductBase> Models;

	E_Mode m_Mode=E_Mode.Box;

	public E_Mode mode
	{
		get{return m_Mode;}
	}

	public ModelPartSelector ModelPartSelector
	{
		get;
		private set;
	}

	GuiViewLoadingScreen m_LoadingScreen=null;
	
	bool m_HaveToShowLoadingScreen=false;

	/// <summary>
	/// This is static, so other code can check for a running load without a Game reference.
	/// </summary>
	public static bool LoadInProgress
	{
		get;
		private set;
	}
	
	public delegate void ModelPreChangeDelegate(Model oldModel, Model newModel);
	
	/// <summary>
	/// This is raised before a model swap with the old and new models. On reload, both arguments
	/// are the current model.
	/// </summary>
	public ModelPreChangeDelegate ModelPreChange = null;

	public delegate void ModelPostChangeDelegate(Model newModel);
		
	/// <summary>
	/// This is raised after a model is ready. For boxed models it is raised only once a bag's
	/// assembly starts.
	/// </summary>
	public ModelPostChangeDelegate ModelPostChange = null;
	
	public delegate void ModelShowBoxDelegate(Model newModel);
	
	public ModelShowBoxDelegate ModelShowBox = null;
	
	public delegate void ShowWorkbenchDelegate(bool show);
	
	public ShowWorkbenchDelegate ShowWorkbench=null;
	
	public delegate void ShowPaintShopDelegate(bool show);
	
	public ShowPaintShopDelegate ShowPaintShop=null;
	
	public delegate void ShowPhotoStudioDelegate(bool show);
	
	public ShowPhotoStudioDelegate ShowPhotoStudio=null;
	
	public delegate void ShowStickerShopDelegate(bool show);
	
	public ShowStickerShopDelegate ShowStickerShop=null;
	
	public delegate void ShowGameModeDelegate(bool show);
	
	public ShowGameModeDelegate ShowGameMode=null;
	
	public delegate void PaintChangedDelegate(Paint currentPaint);
	
	public PaintChangedDelegate PaintChanged=null;

	public delegate void PaintDragBeginsDelegate(Paint currentPaint);
	
	public PaintDragBeginsDelegate PaintDragBegins=null;
	
	public delegate void PaintDragEndsDelegate(Paint currentPaint);
	
	public PaintDragEndsDelegate PaintDragEnds=null;
	
	public delegate void PreLoadSceneDelegate(string sceneName);
	
	/// <summary>
	/// This is raised at the start of a scene change, before any fade or save.
	/// </summary>
	public PreLoadSceneDelegate PreLoadScene=null;
}
