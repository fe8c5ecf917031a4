using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CloudServer;
using TelrotroStart;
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
		MFGooglePlayBillingTransactionV3 m_Purchase;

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
			MFGooglePlayBillingV3.ConsumePurchase(m_Purchase);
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

		// The test's own purchase of the served kit, recorded by the billing stand-in (as if bought on another device), found
		// by restoring purchases and verified by the server.
		void RestoreRecordedPurchase() {
			m_Purchase = MFGooglePlayBillingV3.RecordPurchaseForTest(FreightWagon);
			LoadIndexAndOpenShop();
			Shop.RestorePurchases();
			Assert.True(EngineLoop.RunUntil(() => GameSave.IAPTransactions.Any(txn => txn.ProductId == FreightWagon), 20f));
		}

		// The restored purchase's kit, downloaded into the cache.
		ProductDlc DownloadRecordedKit() {
			RestoreRecordedPurchase();
			Assert.True(Pil.IsPurchased(Info(FreightWagon)));
			Assert.False(Pil.IsInCache(Info(FreightWagon)));
			ProductDlc downloaded = null;
			Action<ProductDlc> onEnd = dlc => downloaded = dlc;
			Shop.ProductDownloadEnd += onEnd;
			try {
				Shop.GetProduct(FreightWagon);
				Assert.True(EngineLoop.RunUntil(() => downloaded != null, 20f));
			}
			finally { Shop.ProductDownloadEnd -= onEnd; }
			return downloaded;
		}

		// The product index comes from the cloud on a first run and is cached; a later run takes the cached one while the
		// cloud's is no newer.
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

		// A buy the store refuses (nothing is paid) ends in the error popup, owning nothing.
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

		// A purchase restored from the store is verified by the server, and its kit downloaded into the cache.
		[Fact]
		public void RecordedPurchaseIsVerifiedAndItsDlcDownloaded() {
			ProductDlc downloaded = DownloadRecordedKit();
			Assert.Equal("model_freightWagon", downloaded.packageName);
			Assert.True(Pil.IsInCache(Info(FreightWagon)));
		}

		// The downloaded kit opened from the hub as the collection opens a kit: the workbench the start builds loads it from
		// the cache into its box, and it runs through the GUI: its multi-part's two wheelsets are one inventory entry, and
		// dropped at the second one's place that one goes on; the body brings the tap part's couplings; on the finished model
		// the game mode's buttons highlight the animated door, which a tap then opens, and cut the roof away.
		[Fact]
		public void TheServedKitsMultiPartTapPartAnimationAndCrossSectionRunThroughTheGui() {
			ProductDlc downloaded = DownloadRecordedKit();
			// The tutorial over (the index's loader already woke the tutorial with the save's progress).
			Tutorial.Instance.RestoreTutorial(Tutorial.E_Progress.End);
			StartTests.HubMenu();
			Assert.True(Hub.Instance.OpenWorkbenchWithModel(downloaded));
			Assert.True(EngineLoop.RunUntil(() => Game.Instance != null && Game.Instance.Model != null
				&& Game.Instance.Model.Box.isShown && !Game.Instance.Model.Box.isAnimating && !Game.LoadInProgress, 20f));
			Model kit = Game.Instance.Model;
			Assert.Equal("model_freightWagon", GameSave.CurrentModel);
			Commands.Tap("Screen_Box/button_CoverHitTest");
			Commands.Frames(60);
			Commands.Tap("Screen_Box/button_StartAssembly");
			Commands.Frames(100);
			Func<string, Part> part = name => kit.AllParts.Find(p => p.name == name);
			Camera camera = GameCamera.Instance.WorldCamera;

			const string wheels = "Screen_Workbench/scroller_Inventory/ItemRenderer0";
			Assert.Equal("2", ((GuiText)Commands.Find(wheels + "/Item/Count/Value")).Text);
			WorkbenchTests.DragTo(wheels, camera.WorldToScreenPoint(part("Wheels_2").Group.bounds.center) - WorkbenchTests.FingerShift);
			Assert.Equal(new List<Part> { part("Chassis"), part("Wheels_2") }, kit.WorkGroup.parts);

			// The rest at once, as the workbench's Assemble button (a hidden one) does.
			kit.AssembleAll(false);
			Assert.True(EngineLoop.RunUntil(() => Commands.Frontend.TopView.name == "Screen_CelebrationFinishedModel", 5f));
			Assert.Empty(kit.TapParts[0].availableTapPoints);
			Assert.Equal(2, part("Body").SubParts.Count);
			Commands.Tap("Screen_CelebrationFinishedModel/CloseButton");

			Material door = part("Door").renderer.sharedMaterial;
			Color unlit = door.color;
			Commands.Tap("Screen_GameMode/button_AnimActions");
			Commands.Frames(3);
			Assert.NotEqual(unlit, door.color);
			Vector3 onDoor = camera.WorldToScreenPoint(part("Door").renderer.bounds.center);
			Commands.Tap(FormattableString.Invariant($"{onDoor.x},{Screen.height - onDoor.y}"));
			Assert.True(kit.GetComponent<Animator>().GetBool("DoorOpen"));

			Commands.Tap("Screen_GameMode/toggle_CrossSection");
			Assert.False(part("Roof").gameObject.activeSelf);
			Assert.True(kit.transform.Find("CrossSections/Side/Cargo").gameObject.activeSelf);
		}

		// A kit's box art is downloaded from the DLC host.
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

		// A download that the free disk space can't hold is not started; the disk-full popup shows.
		[Fact]
		public void DownloadIsRefusedWithoutFreeSpace() {
			GuiFrontend gui = ShowPopupsFrontend();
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
			}
			Assert.False(started);
			Assert.Equal("Popup_DiskFullOk", gui.TopView.name);
			Assert.False(Pil.IsInCache(Info(FreightWagon)));
		}
	}
}
