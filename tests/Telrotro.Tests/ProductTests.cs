using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CloudServer;
using UnityEngine;
using Xunit;

namespace Telrotro.Tests {
	// The game's frontend as far as the shop's popups need it.
	public class ProductTestFrontend : GuiFrontendTelrotro {
		protected override void OnShowPhotoEditor(bool show, int modelNameId, string packageName) { }
		protected override void PushTutorial() { }
	}

	// The product index, the shop and the DLC and box-art downloads, against the cloud server
	// stand-in (index, purchase verification, files) and the billing stand-in (nothing is paid).
	public class ProductTests : EngineTest {
		const string FreightWagon = "com.example.telrotro.model_freightwagon";
		readonly CloudServerStandIn m_Server = new CloudServerStandIn();

		public ProductTests() {
			int port = m_Server.Start();
			m_Server.IsPurchaseRecorded = MFGooglePlayBillingV3.IsPurchaseRecorded;
			Environment.SetEnvironmentVariable("TELROTRO_HOSTS", "cloud.example=127.0.0.1:" + port + ",dlc-cdn.example=127.0.0.1:" + port);
			CloudTelrotro.Init();
			Analytics.Init();
			// As after a visit to the workbench (Game.Awake): the index is cached with the enums' names.
			JsonHelpers.Register();
			// The store is set up once a process: start it anew, as a new run of the game does.
			typeof(IAP).GetProperty("IsReady").SetValue(null, false);
			typeof(Shop).GetField("m_InitInProgress", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			// Shop keeps the owned products of the save it started with: start it on this test's save.
			typeof(Shop).GetMethod("FillOwnedProducts", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { GameSave.IAPTransactions });
		}

		public override void Dispose() {
			m_Server.Stop();
			Environment.SetEnvironmentVariable("TELROTRO_HOSTS", null);
			base.Dispose();
		}

		const string Popups = "Screen_Hub | GuiViewBlack | 0 0 1280 800\n" +
			"Popup_Error | GuiViewPopupError | 340 250 600 300\nPopup_Error/Caption | GuiText | 360 260 560 50\nPopup_Error/Text | GuiText | 360 320 560 100\n" +
			"Popup_DiskFullOk | GuiViewPopupOk | 340 250 600 300\nPopup_DiskFullOk/Caption | GuiText | 360 260 560 50\nPopup_DiskFullOk/Text | GuiText | 360 320 560 100\n" +
			"Popup_ConnectingStore | GuiViewPopupConnectingTelrotroStore | 340 250 600 300\n. | ProductTestFrontend | | m_DefaultViews=Screen_Hub";

		static GuiFrontend ShowPopupsFrontend() {
			new GameObject("Hub").AddComponent<Options>();
			GuiFrontend gui = new GameObject("Gui").AddComponent<ProductTestFrontend>();
			GuiLayout.Build(gui, Popups);
			EngineLoop.Step();
			return gui;
		}

		static ProductIndexLoader Pil { get { return ProductIndexLoader.Instance; } }

		static ProductInfo Info(string productId) { return Pil.productInfo.First(pi => pi.ProductId == productId); }

		static void Await(Func<Coroutine> start) {
			bool done = false;
			Pil.StartCoroutine(Then(start, () => done = true));
			Assert.True(EngineLoop.RunUntil(() => done, 20f));
		}

		static IEnumerator Then(Func<Coroutine> start, Action done) {
			yield return start();
			done();
		}

		static void LoadIndexAndOpenShop() {
			Await(() => Pil.Download());
			Shop.Init();
			Assert.True(EngineLoop.RunUntil(() => IAP.IsReady && !Shop.initializing, 20f));
		}

		// A purchase the billing stand-in holds, found by restoring purchases and verified by the server.
		static void RestoreRecordedPurchase() {
			LoadIndexAndOpenShop();
			Shop.RestorePurchases();
			Assert.True(EngineLoop.RunUntil(() => GameSave.IAPTransactions.Any(txn => txn.ProductId == FreightWagon), 20f));
		}

		[Fact]
		public void IndexComesFromTheCloudAndThenFromTheCache() {
			List<bool> fromNet = new List<bool>();
			Pil.ProductIndexLoaded += (index, net) => fromNet.Add(net);
			Await(() => Pil.Download());
			Assert.Equal(new[] { true }, fromNet);
			Assert.Equal(5, GameSave.ProductIndexVersion.m_Version);
			Assert.Equal(Pil.productInfo.Count, Pil.productDlcs.Count);

			// The next run: a new loader takes the cached index; the cloud's is no newer.
			UnityEngine.Object.DestroyImmediate(Pil.gameObject);
			Pil.ProductIndexLoaded += (index, net) => fromNet.Add(net);
			Await(() => Pil.Download());
			Assert.Equal(new[] { true, false }, fromNet);
			Assert.Equal("model_freightWagon", Info(FreightWagon).PackageName);
		}

		[Fact]
		public void BuyThatTheStoreRefusesEndsInTheErrorPopup() {
			GuiFrontend gui = ShowPopupsFrontend();
			LoadIndexAndOpenShop();
			List<IAP.E_Buy> results = new List<IAP.E_Buy>();
			Action<IAP.E_Buy, ProductInfo> onResult = (result, info) => results.Add(result);
			Shop.ProductBuyResult += onResult;
			try {
				Shop.GetProduct(FreightWagon);
				Assert.True(EngineLoop.RunUntil(() => results.Count > 0, 20f));
			}
			finally { Shop.ProductBuyResult -= onResult; }
			Assert.Equal(new[] { IAP.E_Buy.FAIL }, results);
			Assert.IsType<GuiViewPopupError>(gui.TopView);
			Assert.False(gui.Contains<GuiViewPopupConnectingTelrotroStore>());
			Assert.Empty(GameSave.IAPTransactions);
			Assert.False(Pil.IsPurchased(Info(FreightWagon)));
		}

		[Fact]
		public void RecordedPurchaseIsVerifiedAndItsDlcDownloaded() {
			MFGooglePlayBillingTransactionV3 txn = MFGooglePlayBillingV3.RecordPurchaseForTest(FreightWagon);
			ProductDlc downloaded = null;
			Action<ProductDlc> onEnd = dlc => downloaded = dlc;
			Shop.ProductDownloadEnd += onEnd;
			try {
				RestoreRecordedPurchase();
				Assert.True(Pil.IsPurchased(Info(FreightWagon)));
				Assert.False(Pil.IsInCache(Info(FreightWagon)));

				Shop.GetProduct(FreightWagon);
				Assert.True(EngineLoop.RunUntil(() => downloaded != null, 20f));
			}
			finally {
				Shop.ProductDownloadEnd -= onEnd;
				MFGooglePlayBillingV3.ConsumePurchase(txn);
			}
			Assert.Equal("model_freightWagon", downloaded.packageName);
			Assert.True(Pil.IsInCache(Info(FreightWagon)));

			// Opened from the hub as the collection opens a kit: the workbench loads it from the cache into its box.
			Tutorial.Instance.RestoreTutorial(Tutorial.E_Progress.End);
			TelrotroStart.Scenes.Register();
			EngineLoop.LoadScene("hub");
			Assert.True(Hub.Instance.OpenWorkbenchWithModel(downloaded));
			Assert.True(EngineLoop.RunUntil(() => Game.Instance != null && Game.Instance.Model != null && Game.Instance.Model.Box.isShown && !Game.LoadInProgress, 20f));
			Assert.Equal("model_freightWagon", GameSave.CurrentModel);
		}

		[Fact]
		public void RestoreWithNothingBoughtOwnsNothing() {
			LoadIndexAndOpenShop();
			Shop.RestorePurchases();
			EngineLoop.StepFrames(30);
			Assert.Empty(GameSave.IAPTransactions);
			Assert.DoesNotContain(Pil.productInfo, info => info.IsDownloadable && Pil.IsPurchased(info));
		}

		[Fact]
		public void BoxArtIsDownloaded() {
			Await(() => Pil.Download());
			int index = Pil.modelInfo.FindIndex(mi => mi.ProductId == FreightWagon);
			List<int> loaded = new List<int>();
			BoxArtLoader.Instance.BoxArtLoaded += (i, type) => loaded.Add(i);
			BoxArtLoader.Instance.DownloadBoxArt(new BoxArt(index, E_ProductType.Model));
			Assert.True(EngineLoop.RunUntil(() => loaded.Contains(index), 20f));
			Assert.Equal(2, Pil.modelInfo[index].BoxArt.width);
		}

		[Fact]
		public void DownloadIsRefusedWithoutFreeSpace() {
			GuiFrontend gui = ShowPopupsFrontend();
			MFGooglePlayBillingTransactionV3 txn = MFGooglePlayBillingV3.RecordPurchaseForTest(FreightWagon);
			long maxSpace = Caching.maximumAvailableDiskSpace;
			bool started = false;
			Action<ProductDlc> onStart = dlc => started = true;
			Shop.ProductDownloadStart += onStart;
			try {
				RestoreRecordedPurchase();
				Caching.maximumAvailableDiskSpace = Caching.spaceOccupied + 1000;
				Shop.GetProduct(FreightWagon);
				EngineLoop.StepFrames(30);
			}
			finally {
				Shop.ProductDownloadStart -= onStart;
				Caching.maximumAvailableDiskSpace = maxSpace;
				MFGooglePlayBillingV3.ConsumePurchase(txn);
			}
			Assert.False(started);
			Assert.Equal("Popup_DiskFullOk", gui.TopView.name);
			Assert.False(Pil.IsInCache(Info(FreightWagon)));
		}
	}
}
