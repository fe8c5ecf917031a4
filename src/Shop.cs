/*
 * Handles in-app purchases and the download of the content packages they unlock. Init registers
 * the product index's products with IAP together with a verifier. The verifier checks new
 * transactions with the backend, saves them and refreshes ownedProducts. GetProduct waits for
 * init, then either buys an unowned product or, for an owned one, refreshes download links when
 * needed. DownloadAllDLCForProduct then checks free space and starts one download coroutine per
 * package, and events report init, buy results and each download's start and end.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public static class Shop
{
	/// <summary>
	/// The single verifier handed to IAP.Init.
	/// </summary>
	private static TransactionVerifier m_TransactionVerifier = new TransactionVerifier();
	/// <summary>
	/// Set by Init just before IAP.Init and cleared in its callback; coroutines wait on it, and
	/// Init will not start while it is set.
	/// </summary>
	private static bool m_InitInProgress = false;
	private static bool m_ShopIntroPlayed = false;
	private static bool m_Initialized = false;

	private class TransactionVerifier : IAP.Verifier
	{
		public void Process(IAP.Transaction txn, Action<IAP.E_ProcessingState> callback)
		{
			// A transaction already in the save is reported as success without contacting the
			// backend.
			if(null == GameSave.IAPTransactions.FirstOrDefault(storedTxn => storedTxn.Id.Equals(txn.Id)))
			{
				Coroutines.Start(VerifyAndPrepareDLC(txn, GetDeviceId(), delegate(IAP.E_ProcessingState result) {
					if(IAP.E_ProcessingState.SUCCESS == result)
					{
						// The saved array is copied into a list, extended and written back, so the
						// save and ownedProducts both include the new transaction.
						var key = GameSave.IAPTransactions.ToList();
						key.Add(txn);

						GameSave.IAPTransactions = key.ToArray();
						GameSave.Write();
						FillOwnedProducts(key);
					}

					// The callback runs for every result, after saving when the result is success.
					if(null != callback)
						callback(result);
				}));
			}
			else if(null != callback)
			{
				callback(IAP.E_ProcessingState.SUCCESS);
			}
		}
	}

	/**
	 * Static constructor to catch product index load
	 */
	static Shop()
	{
		m_Initialized = false;

		// Removing before adding keeps the handler from being attached twice.
		SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.ProductIndexLoaded -= OnProductIndexLoaded;
		SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.ProductIndexLoaded += OnProductIndexLoaded;

		// ownedProducts starts from the saved transactions, before any store contact.
		FillOwnedProducts(GameSave.IAPTransactions);
	}

	/**
		Public events
	 */
	public static event Action<ProductDlc>						ProductDownloadStart;
	public static event Action<ProductDlc>						ProductDownloadEnd;
	public static event Action<IAP.E_Buy, ProductInfo>	ProductBuyResult;
	public static event Action									ProductBuyRequest;
	public static event Action									ShopInitialized;
	public static event Action									ShopInitFailed;

	/**
	 * Public properties
	 */
	public static string[] ownedProducts
	{
		get;
		private set;
	}

	public static bool initialized
	{
		get
		{
			return m_Initialized;
		}
	}

	public static bool initializing
	{
		get
		{
			return m_InitInProgress;
		}
	}

	private static ProductIndex productIndex
	{
		get
		{
			return SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productIndex;
		}
	}

	private static List<ProductDlc> productDlcs
	{
		get
		{
			return SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productDlcs;
		}
	}
	
	//------------------------------------------------------------------------
	/**
	 * Get product
	 * @param productId [in] Product unique identificator
	 */
	public static void GetProduct(string productId)
	{
		Coroutines.Start(GetProductCoroutine(productId));
	}
	
	static IEnumerator GetProductCoroutine(string productId)
	{
		var endOfFrame = new WaitForEndOfFrame();

		// Waits only while init is running and IAP is not ready; if no init is running, the
		// request goes ahead at once.
		while(false == IAP.IsReady && true == m_InitInProgress)
		{
			yield return endOfFrame;
		}
		
		// We should check if we have no txn from store
		var storeProduct = IAP.AvailableProducts.FirstOrDefault(availableProduct => availableProduct.Id.Equals(productId));
		var productInfo = GetProductInfo(productId);

		// Nothing happens when either the store or the product index lacks the product.
		if(null != storeProduct && null != productInfo)
		{
			// Ownership is decided by a saved transaction for this product id.
			var transaction = GameSave.IAPTransactions.FirstOrDefault(txn => txn.ProductId.Equals(storeProduct.Id));
			
			if(null == transaction)
			{
				if(null != ProductBuyRequest)
				{
					ProductBuyRequest();
				}

				// Downloads start only on SUCCESS; the other results have no effect beyond the
				// ProductBuyResult event.
				IAP.Buy(storeProduct, delegate(IAP.E_Buy buyResult) {

					if(null != ProductBuyResult)
					{
						ProductBuyResult(buyResult, productInfo);
					}

					switch(buyResult)
					{
						case IAP.E_Buy.SUCCESS:
						{
							DownloadAllDLCForProduct(storeProduct.Id);
						}
						break;
						
						case IAP.E_Buy.FAIL:
						case IAP.E_Buy.CANCEL:
						case IAP.E_Buy.DEFERRED:
						{
						}
						break;
					}
				});
			}
			else
			{
				var productDlcs = CollectDlcs(storeProduct.Id);

				var fetchLinks = false;
				// Links are refetched if any package has no expiration date or no valid url; the
				// loop stops at the first such package.
				for(int i = 0; i < productDlcs.Count; ++i)
				{
				    fetchLinks = (!productDlcs[i].dlcPackage.isExpirationDateSet || !productDlcs[i].dlcPackage.isUrlValid);
                    if(fetchLinks)
						break;
				}	

				if(fetchLinks)
				{
					// Re-verifying the saved transaction refreshes package urls before
					// downloading; on any other result nothing is downloaded.
					Coroutines.Start(VerifyAndPrepareDLC(transaction, GetDeviceId(), delegate(IAP.E_ProcessingState result) {
						
						if(IAP.E_ProcessingState.SUCCESS == result)
						{
							DownloadAllDLCForProduct(storeProduct.Id);
						}
					}));
				}
				else
				{
					DownloadAllDLCForProduct(storeProduct.Id);
				}
			}
		}
	}

	public static void RestorePurchases()
	{
		Coroutines.Start(RestorePurchasesCoroutine());
	}

	static IEnumerator RestorePurchasesCoroutine()
	{
		var endOfFrame = new WaitForEndOfFrame();

		while(false == IAP.IsReady && true == m_InitInProgress)
		{
			yield return endOfFrame;
		}

		// The result of Restore is ignored.
		IAP.Restore(delegate(bool result) {});
	}

	/**
		Init store
	 */
	public static void Init()
	{
		// Runs only once the index is loaded, no init is running and IAP is not ready; calls from
		// ShopOpened and the index-loaded handler in any other case are ignored.
		if(SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.isLoaded && !m_InitInProgress && false == IAP.IsReady)
		{
			m_Initialized = false;

			// Every product is registered as consumable, and entries with an empty id are dropped.
			var storeProducts = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance
				.productInfo
				.ConvertAll(info => new IAP.Product{Id = info.ProductId, Type = IAP.Product.E_Type.CONSUMABLE})
				.Where(product => false == string.IsNullOrEmpty(product.Id))
				.ToArray();

			m_InitInProgress = true;
			
			IAP.Init(storeProducts, m_TransactionVerifier, delegate(IAP.E_Init result) {

				// Cleared before the events fire, so handlers see init as finished.
				m_InitInProgress = false;

				if(IAP.E_Init.SUCCESS == result)
				{
					m_Initialized = true;
					if(null != ShopInitialized)
					{
						ShopInitialized();
					}
				}
				else if(null != ShopInitFailed)
				{
					ShopInitFailed();
				}
			});
		}
	}

	public static void ShopOpened()
	{
		Init();

		// The intro movie plays only the first time the shop opens in this run.
		if(false == m_ShopIntroPlayed)
		{
			MoviePlayer.Play("shopintro", true, Color.black, true);
			m_ShopIntroPlayed = true;
		}
		GuiFader.FadeOut(0.25f);
	}

	public static float GetPrice(ProductInfo inf)
	{
		var storeProduct = GetProduct(inf);
		
		// A product the store does not list gets price 0 here and an empty formatted price below.
		if(null == storeProduct)
		{
			return 0f;
		}

		return storeProduct.Price;
	}

	public static string GetFormattedPrice(ProductInfo inf)
	{
		var storeProduct = GetProduct(inf);

		if(null == storeProduct)
		{
			return string.Empty;
		}

		return storeProduct.FormattedPrice;
	}

	private static IAP.Product GetProduct(ProductInfo inf)
	{
		foreach(var product in IAP.AvailableProducts)
		{
			if(product.Id == inf.ProductId)
				return product;
		}

		return null;
	}

	/// <summary>
	/// A loaded or reloaded product index retries Init.
	/// </summary>
	private static void OnProductIndexLoaded(ProductIndex productIndex, bool fromNet)
	{
		Init();
	}

	private static void FillOwnedProducts(IEnumerable<IAP.Transaction> transactions)
	{
		ownedProducts = transactions.Select(trans => trans.ProductId).ToArray();
	}

	/**
	 * Verifies transaction with bakend server and return downloaded resources
	 * @param txn [in] transaction
	 * @param deviceId [in] device unique identifier
	 * @param callback [out] returns status and array of DLC resources
	 */
	static IEnumerator Verify(IAP.Transaction txn, string deviceId, Action<IAP.E_ProcessingState, CloudAction.Products.FetchProductLinks.RemoteResource[]> callback)
	{
		// Without a callback, no request is sent.
		if(null == callback)
		{
			yield break;
		}

		var transaction = new Analytics.TransactionEvent
		{
			ProductID = txn.ProductId,
			TransactionName = "InApp",
			TransactionID = txn.Id
		};

		var fetchLinks = new CloudAction.Products.FetchProductLinks(txn, deviceId, transaction);
		
		// Waits for the backend request to finish.
		yield return fetchLinks.SendImmediateExt();

		// Request is done
		if(fetchLinks.IsSuccess)
		{
			// Report in analytics only on success
			Analytics.ReportTransaction(transaction);
			callback(IAP.E_ProcessingState.SUCCESS, fetchLinks.Resources.ToArray());
		}
		else
		{
			// Not valid transaction - cheater
			if(Cloud.E_HttpResultCode.Forbidden == fetchLinks.ResultCode
				|| Cloud.E_HttpResultCode.ExpectationFailed == fetchLinks.ResultCode)
			{
				// Forbidden and ExpectationFailed give FAILED, while other errors give FAIL; both
				// cases pass an empty resource list.
				callback(IAP.E_ProcessingState.FAILED, new CloudAction.Products.FetchProductLinks.RemoteResource[0]);
			}
			else // Retry
			{
				callback(IAP.E_ProcessingState.FAIL, new CloudAction.Products.FetchProductLinks.RemoteResource[0]);
			}
		}
	}

	static IEnumerator VerifyAndPrepareDLC(IAP.Transaction txn, string deviceId, Action<IAP.E_ProcessingState> callback = null)
	{
		// Stays FAIL unless the Verify callback sets it.
		var processingState = IAP.E_ProcessingState.FAIL;

		yield return Coroutines.Start(Verify(txn, deviceId, delegate(IAP.E_ProcessingState result, CloudAction.Products.FetchProductLinks.RemoteResource[] resources) {

			processingState = result;
			if(IAP.E_ProcessingState.SUCCESS == processingState && null != resources)
			{
				foreach(var resource in resources)
				{
					// Each returned resource updates the package with the same name, unless that
					// package is downloading, so a running download keeps its url.
					var dlc = productDlcs.FirstOrDefault(mdlc => mdlc.packageName.Equals(resource.PackageName));
					
					// Check if we need to update download link
					if(null != dlc && false == dlc.dlcPackage.isLoadInProgress)
					{
						dlc.dlcPackage.url = resource.Url;
						dlc.dlcPackage.expirationDate = resource.ValidUntil;
					}
				}
			}
		}));

		// Runs only after the Verify coroutine has finished.
		if(null != callback)
		{
			callback(processingState);
		}
	}

	/**
	 * Collect DLCs required for production.
	 * @param productId [in] Product unique identifier
	 */
	static List<ProductDlc> CollectDlcs(string productId)
	{
		var productInfo = SingletonMonoBehaviourPersistent<ProductIndexLoader>
			.Instance
			.productInfo
			.FirstOrDefault(pi => pi.ProductId.Equals(productId));

		var result = new List<ProductDlc>();

		if(null != productInfo)
		{
			// A bargain collects the package of each item it bundles, and any other product gives
			// its own package. Names with no matching package are skipped, so the list may be
			// empty.
			var bargain = productInfo as BargainInfo;

			// Find bargain product
			if(null != bargain && null != bargain.BargainItemInfo)
			{
				for(int i = 0; i < bargain.BargainItemInfo.Count; ++i)
				{
					result.AddIfNotNull(productDlcs.FirstOrDefault(dlc => dlc.packageName.Equals(bargain.BargainItemInfo[i].PackageName)));
				}
			}
			else
			{
				result.AddIfNotNull(productDlcs.FirstOrDefault(dlc => dlc.packageName.Equals(productInfo.PackageName)));
			}
		}

		return result;
	}

	/**
	 * Downloads all required resources.
	 * @param productId [in] Product unique identifier
	 */
	static void DownloadAllDLCForProduct(string productId)
	{
		var dlc = CollectDlcs(productId);

		// The uncompressed size still to download minus the cache's free space; a negative value
		// means spare room.
		var neededFreeSpace = NeededFreeSpace(dlc);

		// Should be exact zero after purchase
		if(neededFreeSpace < -1048576L)
		{
			GuiFrontendTelrotro.ShowFreeSpaceError(-1L, false);

			for(int i = 0; i < dlc.Count; ++i)
			{
				// Each package downloads in its own coroutine.
				Coroutines.Start(DownloadProduct(dlc[i]), true);
			}
		}
		else
		{
			GuiFrontendTelrotro.ShowFreeSpaceError(neededFreeSpace < 0 ? 0 : neededFreeSpace, true);
		}
	}

	static IEnumerator DownloadProduct(ProductDlc dlc)
	{
		// Packages already downloading are skipped, so repeated calls do not start a second
		// download of the same package.
		if(null != dlc && false == dlc.dlcPackage.isLoadInProgress)
		{
			if(null != ProductDownloadStart)
			{
				ProductDownloadStart(dlc);
			}
			
			yield return dlc.Download(false, true);
			// Next frame to give time for loaded assets
			yield return null;

			// A package counts as failed only when it is neither cached nor ready;
			// ProductDownloadEnd fires in both cases.
			if(false == dlc.dlcPackage.isCached && false == dlc.dlcPackage.isReady)
			{
				ProductDownloadFailed(dlc);
			}
			else
			{
				ProductDownloadSuccess(dlc);
				Analytics.ReportProductDownloaded(dlc.ProductInfo.ProductId, Mathf.CeilToInt(dlc.dlcPackage.loadTotalTime));
			}

			if(null != ProductDownloadEnd)
			{
				ProductDownloadEnd(dlc);
			}
		}
	}

	static ProductInfo GetProductInfo(string productId)
	{
		return SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productInfo.FirstOrDefault(pi => pi.ProductId.Equals(productId));
	}

	static string GetDeviceId()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	static void ProductDownloadFailed(ProductDlc dlc)
	{
		GuiFrontendTelrotro.ShowError(dlc.dlcPackage.downloadError);
	}

	static void ProductDownloadSuccess(ProductDlc dlc)
	{
		// Clears the package's new marker and saves the new statuses of all packages.
		dlc.ClearNew(true);
		dlc.SetNew(false);
		GameSave.SaveNewStatuses(SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productDlcs);
	}

	static long NeededFreeSpace(List<ProductDlc> resources)
	{
		long neededFreeSpace = 0L;

		for(int i = 0; i < resources.Count; ++i)
		{
			var dlc = resources[i];
			// Packages that are downloading or cached add nothing to the needed space.
			if(false == dlc.dlcPackage.isLoadInProgress
				&& false == dlc.dlcPackage.isCached
				&& false == dlc.dlcPackage.isCached
				)
			{
				neededFreeSpace += dlc.ProductInfo.PackageSize.Uncompressed;
			}
		}

		var currentCacheFreeSpace = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.GetCacheFreeSpace();
		return neededFreeSpace - currentCacheFreeSpace;
	}
}
