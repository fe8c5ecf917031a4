/*
 * Drives a shop screen: the top toggles pick a product type, which is reported through
 * OnCategoryChanged. The gallery-size toggles pick a page item count, which travels through
 * OnAmountOfBoxesChanged into AmountChanged and on to the products scroller. The category scroller
 * reads its labels from m_NonEmptyCategories through the list-provider interface, and a change of
 * selection refilters the products by that label, falling back to "All" past the list's end. A
 * downloads button plays a slide interpolator whose done callback, hooked only while the menu is
 * open, pushes the download list view. A hiding animation on the same button is ticked every
 * update. OnInitialize must run first, since it resolves the child references the other methods
 * use.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Obsolete]
public class GuiMenuShop : GuiMenu, IGuiListDataProvider
{
	public delegate void OnAmountOfBoxesChangedDelegate( int num );
	public delegate void OnCategoryChangedDelegate( E_ProductType ctg );
	public OnAmountOfBoxesChangedDelegate OnAmountOfBoxesChanged;
	public OnCategoryChangedDelegate OnCategoryChanged;
	
	private GuiShopProducts m_GuiShopProducts;
	
	private GuiScroller m_ModelCategoryScroller;
	/// <summary>
	/// Labels for the category scroller; any index at or past its count maps to "All". OnVisible
	/// replaces it with a new, empty list each time.
	/// </summary>
	private List<string> m_NonEmptyCategories;
	
	private GuiToggle m_toggleOneBox;
	private GuiToggle m_toggleFourBox;
	private GuiToggle m_toggleNineBox;
	
	private GuiToggle m_toggleBundles;	
	private GuiToggle m_togglePaints;
	private GuiToggle m_toggleModels;
	private GuiToggle m_toggleStickers;
	
	
	// GuiButton switching between Downloaded Produts and Shop
	private GuiButton m_buttonDownloads;
	/// <summary>
	/// Captured in OnOpen and restored when the hiding animation stops and when the menu closes, so
	/// the slide and scaling never leave the button displaced.
	/// </summary>
	private Rect m_buttonDownloadsInitPos;
	private GuiImageHiddingAnim m_buttonDownloadsAnimation;
	
	/// <summary>
	/// Compared with Unity's object bool conversion, so a button without this component reads as
	/// false and the slide calls are skipped.
	/// </summary>
	GuiTransformInterpolator m_animationSlide = null;


	/// <summary>
	/// Renderers of any other type are left untouched. With two labels, indexes 0 and 1 show those
	/// labels and index 2 shows "All".
	/// </summary>
	void IGuiListDataProvider.UpdateRenderer( int index, GuiBehaviour renderer )
	{
		GuiShopCategoryRenderer el = renderer as GuiShopCategoryRenderer;
		if ( el == null )
			return;
		
		el.Data = ( index < m_NonEmptyCategories.Count )
				? m_NonEmptyCategories[index]
				: "All";
	}
	
	
	int IGuiListDataProvider.ItemsCount
	{
		get { return m_NonEmptyCategories.Count; }
	}

	
	
	
	//-------------------------------------------------------------------------
	public void OpenWithSelectedCategory( E_ProductType cat )
	{
		// Any type not listed falls back to the models tab, the same as Model.
		switch( cat )
		{
			case E_ProductType.Model:	ToggleModels();		break;
			case E_ProductType.Bargain:	ToggleBundles();	break;
			case E_ProductType.Paint:	TogglePaints();		break;
			case E_ProductType.Sticker:	ToggleStickers();	break;
			default:
				ToggleModels();
				break;
		}
	}

	
	public void PlayDownloadsButtonAnim()
	{
		// Unlike the button's Released handler, this plays the slide with its first flag set to
		// true.
		if (m_animationSlide) {
			m_animationSlide.Play(true, false); 
		}
	}
	
		
	
	//-------------------------------------------------------------------------
	private Model model { get { return Game.Instance.Model; } }
	
	
	protected override void OnInitialize()
	{
		base.OnInitialize();
		// Must be subscribed before ToggleNineBox at the end, because the toggle methods invoke
		// this delegate without a null check.
		OnAmountOfBoxesChanged += AmountChanged;
		
				
		// The products scroller is initialised here and deinitialised in OnDeinitialize; if the
		// component is missing, initialisation stops with an exception.
		m_GuiShopProducts = transform.Find( "Models/scroller_Products" ).GetComponent<GuiShopProducts>();
		if ( m_GuiShopProducts != null )
		{
			m_GuiShopProducts.OnInitialize();
		}
		else throw new UnityException( "GuiMenuShop::OnInitialize() -> Cannot find component called GuiShopProducts !!!" );

		
		
		m_ModelCategoryScroller = this.GetChild<GuiScroller>( "scroller_ModelCategory" );
		// This menu supplies the labels and counts, and each selection change refilters the
		// products in OnItemChanged.
		m_ModelCategoryScroller.DataProvider = this;
		m_ModelCategoryScroller.ItemChanged += OnItemChanged;
		m_ModelCategoryScroller.Selection = 0;
		
		
		
		
		m_toggleOneBox   = this.GetChild<GuiToggle>( "/GallerySize/Border/OneBoxPage_Toggle", 	true );
		m_toggleFourBox  = this.GetChild<GuiToggle>( "/GallerySize/Border/FourBoxPage_Toggle" );
		m_toggleNineBox  = this.GetChild<GuiToggle>( "/GallerySize/Border/NineBoxPage_Toggle" );
		
		// Each Released handler calls the matching Toggle method, which keeps exactly one toggle
		// per group on.
		m_toggleOneBox.Released = ( GuiButton button ) => { ToggleOneBox(); };
		m_toggleFourBox.Released = ( GuiButton button ) => { ToggleFourBox(); };
		m_toggleNineBox.Released = ( GuiButton button ) => { ToggleNineBox(); };
		
		
		m_toggleBundles  		= this.GetChild<GuiToggle>( "/TopNavigation/Border/Bundles_Toggle" );
		m_togglePaints 		 	= this.GetChild<GuiToggle>( "/TopNavigation/Border/Paints_Toggle" );
		m_toggleModels  		= this.GetChild<GuiToggle>( "/TopNavigation/Border/Models_Toggle" );
		m_toggleStickers  	= this.GetChild<GuiToggle>( "/TopNavigation/Border/Stickers_Toggle" );

		m_toggleBundles.Released  	= ( GuiButton button ) => { ToggleBundles(); };
		m_togglePaints.Released 		= ( GuiButton button ) => { TogglePaints(); };
		m_toggleModels.Released  	= ( GuiButton button ) => { ToggleModels(); };
		m_toggleStickers.Released  	= ( GuiButton button ) => { ToggleStickers(); };

		m_buttonDownloads = this.GetChild<GuiButton>( "/button_Downloads" );
		
		// Hiding animation on the button's idle image, advanced by OnUpdate. Its start handler
		// shows the image at zero alpha, and its stop handler restores full alpha, unit scale and
		// the position saved in OnOpen.
		m_buttonDownloadsAnimation = new GuiImageHiddingAnim( 
			(GuiDisplayObject)m_buttonDownloads.GetChild<GuiImage>( "/State_Idle" ),
		     2.0f, 0.5f, 0.5f, 0.0f, 
		     m_buttonDownloads.GuiTransform 
		);
		
		m_buttonDownloadsAnimation.AnimStart += delegate(float t) {
			GuiDisplayObject obj = m_buttonDownloads.GetChild<GuiImage>( "/State_Idle" );
			obj.IsVisible = true;
			obj.FadeAlpha = 0.0f; 
		};
		
		m_buttonDownloadsAnimation.AnimStop += delegate(float t) {
			GuiDisplayObject obj = m_buttonDownloads.GetChild<GuiImage>( "/State_Idle" );
			obj.IsVisible = true;
			obj.FadeAlpha = 1.0f;
						
			m_buttonDownloads.GuiTransform.LocalScale = UnityEngine.Vector2.one;
			m_buttonDownloads.GuiTransform.LocalPosition = m_buttonDownloadsInitPos;		
		};
		
		
		m_buttonDownloads.Released = delegate(GuiButton button) {
			// Presses are ignored while the hiding animation runs, so the slide cannot start
			// partway through it. The slide's done event then opens the download list.
			if (m_buttonDownloadsAnimation.IsRunning) {
				return;
			}
			m_animationSlide.Play(false, false);
		};
	
		m_animationSlide = m_buttonDownloads.GetComponent<GuiTransformInterpolator>();
		// Stays hidden until OnVisible shows it.
		m_buttonDownloads.IsVisible = false;
		
		// Makes nine per page the default, which also pushes ninePageItemCount to the products
		// scroller through AmountChanged.
		ToggleNineBox();

	}
	
	
	
	protected override void OnDeinitialize()
	{
		OnAmountOfBoxesChanged -= AmountChanged;
		
		if ( m_GuiShopProducts != null )
		{
			m_GuiShopProducts.OnDeinitialize();
		}
		
		// Detaches this menu from the scroller so it stops asking for labels and raising selection
		// changes here.
		m_ModelCategoryScroller.DataProvider = null;
		m_ModelCategoryScroller.ItemChanged -= OnItemChanged;
		
		m_buttonDownloadsAnimation = null;
		m_animationSlide = null;
		
		base.OnDeinitialize();
	}
	
	
	
	protected override void OnOpen()
	{
		base.OnOpen();
		// Taken on every open, so it serves as the baseline for the restores in the animation stop
		// handler and in OnClosed.
		m_buttonDownloadsInitPos = m_buttonDownloads.GuiTransform.LocalPosition;
		var img = m_buttonDownloads.GetChild<GuiImage>( "/State_Idle" );
		img.FadeAlpha = 1.0f;
		if (m_animationSlide) {
			m_animationSlide.Initialize();
			// Added on open and removed in OnClosed, so the download list is pushed only while the
			// menu is open and repeated open/close cycles do not stack handlers.
			m_animationSlide.InterpolatorDone += OnAnimationStop;
		}
	}
	protected override void OnClosed()
	{
		m_buttonDownloads.GuiTransform.LocalPosition = m_buttonDownloadsInitPos;
		if (m_animationSlide) {
			m_animationSlide.InterpolatorDone -= OnAnimationStop;
		}
		base.OnClosed();
	}
	
	
	
	
	protected override void OnVisible()
	{
		base.OnVisible();
		
		// Starts empty, so the scroller reports zero items and any selection filters by "All".
		m_NonEmptyCategories = new List<string>();
		m_ModelCategoryScroller.ScrollPosition = 0;
		
		// The hub switches to the shop while the menu is visible and back again in OnHidden.
		Hub.Instance.OpenShop();
		// The first filter uses the loader's current category rather than the scroller's
		// selection.
		m_GuiShopProducts.FilterItems( ProductIndexLoader.Instance.currentCategory, E_ProductType.Model, false );
		
		m_buttonDownloads.IsVisible = true;
	}
	
	
	protected override void OnHidden()
	{
		Hub.Instance.OpenHub();
		base.OnHidden();
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		m_buttonDownloadsAnimation.Update( Time.deltaTime );
	}
	
	
	
	
	
	
	
	private void OnItemChanged( GuiWidget widget, int prevValue, int currValue )
	{
		// With an empty list, a selection of 0 is past the end and filters by "All".
		string category = ( currValue < m_NonEmptyCategories.Count ) 
			? m_NonEmptyCategories[currValue] 
			: "All";
		
		m_GuiShopProducts.FilterItems( category, E_ProductType.Model, false );
	}
	
	
	
	// ..........................................
	protected override bool OnEscape()
	{
		return false;
	}
	
	
	
	
	
	
	// ..........................................
	protected void DisableToggles()
	{
		// Clears and disables all four category toggles without raising OnCategoryChanged.
		m_toggleBundles.Value = m_togglePaints.Value = m_toggleModels.Value = m_toggleStickers.Value = false;
		m_toggleBundles.IsEnabled = m_togglePaints.IsEnabled = m_toggleModels.IsEnabled = m_toggleStickers.IsEnabled = false;
	}
	
	protected void ToggleModels()
	{
		// The chosen toggle is set on and disabled, so clicking it again cannot re-fire. The
		// others are set off and re-enabled, and then the listeners are told the new type.
		m_toggleBundles.Value = m_togglePaints.Value = m_toggleStickers.Value = false;
		m_toggleModels.Value = true;
		
		m_toggleBundles.IsEnabled = m_togglePaints.IsEnabled = m_toggleStickers.IsEnabled = true;
		m_toggleModels.IsEnabled = false;
		
		if ( OnCategoryChanged != null )
			OnCategoryChanged.Invoke( E_ProductType.Model );
	}
	
	protected void TogglePaints()
	{
		m_toggleBundles.Value = m_toggleModels.Value = m_toggleStickers.Value = false;
		m_togglePaints.Value = true;
		
		m_toggleBundles.IsEnabled = m_toggleModels.IsEnabled = m_toggleStickers.IsEnabled = true;
		m_togglePaints.IsEnabled = false;
		
		if ( OnCategoryChanged != null )
			OnCategoryChanged.Invoke( E_ProductType.Paint );
	}
	
	protected void ToggleBundles()
	{
		// Bundles are reported as E_ProductType.Bargain.
		m_toggleModels.Value = m_togglePaints.Value = m_toggleStickers.Value = false;
		m_toggleBundles.Value = true;
		
		m_togglePaints.IsEnabled = m_toggleModels.IsEnabled = m_toggleStickers.IsEnabled = true;
		m_toggleBundles.IsEnabled = false;
		
		if ( OnCategoryChanged != null )
			OnCategoryChanged.Invoke( E_ProductType.Bargain );
	}
	
	protected void ToggleStickers()
	{
		m_toggleBundles.Value = m_togglePaints.Value = m_toggleModels.Value = false;
		m_toggleStickers.Value = true;
		
		m_toggleBundles.IsEnabled = m_togglePaints.IsEnabled = m_toggleModels.IsEnabled = true;
		m_toggleStickers.IsEnabled = false;
		
		if ( OnCategoryChanged != null )
			OnCategoryChanged.Invoke( E_ProductType.Sticker );
	}
	
	
	
	
	protected void ToggleOneBox()
	{
		m_toggleOneBox.Value = true;
		m_toggleFourBox.Value = m_toggleNineBox.Value = false;
		
		m_toggleOneBox.IsEnabled = false;
		m_toggleFourBox.IsEnabled = m_toggleNineBox.IsEnabled = true;
		
		// One box per page uses featuredPageItemCount, four uses normalPageItemCount, and nine
		// uses ninePageItemCount.
		OnAmountOfBoxesChanged(GuiShopProducts.featuredPageItemCount);
		
	}
	
	protected void ToggleFourBox()
	{
		m_toggleOneBox.Value = m_toggleNineBox.Value = false;
		m_toggleFourBox.Value = true;
		
		m_toggleOneBox.IsEnabled = m_toggleNineBox.IsEnabled = true;
		m_toggleFourBox.IsEnabled = false;
		OnAmountOfBoxesChanged(GuiShopProducts.normalPageItemCount);
	}
	
	protected void ToggleNineBox()
	{
		m_toggleOneBox.Value = m_toggleFourBox.Value = false;
		m_toggleNineBox.Value = true;
		
		m_toggleOneBox.IsEnabled = m_toggleFourBox.IsEnabled = true;
		m_toggleNineBox.IsEnabled = false;
		OnAmountOfBoxesChanged(GuiShopProducts.ninePageItemCount);
	}
	
	
	
	private void AmountChanged(int num)
	{
		// Ignores size changes if the products scroller is absent.
		if ( m_GuiShopProducts != null ){
			m_GuiShopProducts.ChangeAmountOfBoxes(num);
		}
	}


	/// <summary>
	/// Raised by the slide interpolator when it finishes.
	/// </summary>
	private void OnAnimationStop(GuiTransformInterpolator interpolator)
	{
		// callback for reaching downloads_list
		Frontend.PushView( GuiFrontendHub.viewName_ScreenDownloadList );
	}

	
}
