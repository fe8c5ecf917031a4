using System;
using System.Collections.Generic;
using TelrotroStart;
using UnityEngine;
using Xunit;

namespace Telrotro.Tests {
	// The workbench the start builds, on the tutorial's kit (Resources/Tutorial: a body, the bag's first part, with a
	// spoiler and seats on the manual's second page and wheels on its third), driven by the start's commands.
	public class WorkbenchTests : EngineTest {
		internal const string TutorialKit = "DodgeViper_prefab";
		const string Inventory = "Screen_Workbench/scroller_Inventory";

		// The start's hub on its menu (the tutorial over, its kit the current one), and the tutorial's kit opened from it.
		internal static Model OpenTutorialKit() {
			GameSave.CurrentModel = TutorialKit;
			StartTests.HubMenu();
			return OpenTheCurrentKit();
		}

		// The hub's workbench button, as a player taps it on the menu: the workbench with the current kit in its box.
		static Model OpenTheCurrentKit() {
			StartTests.AwaitHubMenu();
			Commands.Tap("Screen_Hub/BottomGroup/button_Workbench");
			Assert.True(EngineLoop.RunUntil(() => Game.Instance != null && Game.Instance.Model != null
				&& Game.Instance.Model.Box.isShown && !Game.Instance.Model.Box.isAnimating && !Game.LoadInProgress));
			Commands.Frames(30);
			return Game.Instance.Model;
		}

		// A tap opens the box, the start button takes its bag out: the workbench, the bag's first part on it.
		internal static void TakeBag() {
			Commands.Tap("Screen_Box/button_CoverHitTest");
			Commands.Frames(30);
			Commands.Tap("Screen_Box/button_StartAssembly");
			Assert.True(EngineLoop.RunUntil(() => !Game.Instance.Model.WorkGroup.empty));
			Commands.Frames(60);
		}

		internal static Part Part(string name) { return Game.Instance.Model.AllParts.Find(p => p.name == name); }

		// A device's offset of a dragged part from the finger (DragGroup's), in screen pixels (y up).
		internal static Vector3 FingerShift {
			get {
				float w = Screen.width, h = Screen.height;
				return new Vector3(-Mathf.Max(w, h) * 0.05f, Mathf.Min(w, h) * 0.1f);
			}
		}

		// Drags the widget to a screen point (y up).
		internal static void DragTo(string path, Vector3 to) {
			Vector2 from = Commands.Find(path).GuiTransform.ScreenPosition.center;
			Commands.Drag(path, to.x - from.x, Screen.height - to.y - from.y);
		}

		// The manual's right page (the closed book's cover) turned to the left by a drag from its middle, found by the book.
		static void TurnThePage() {
			Book book = Game.Instance.AssemblyManual.book;
			Vector2 sum = Vector2.zero;
			int count = 0;
			for (float x = 0; x < Screen.width; x += 10)
				for (float y = 0; y < Screen.height; y += 10)
					if (book.IsPosOnBook(new Vector2(x, y)) == TapPlacesManager.E_TapPlaceType.PageRight) { sum += new Vector2(x, y); count++; }
			sum /= count;
			Commands.Drag(FormattableString.Invariant($"{sum.x},{Screen.height - sum.y}"), -300, 0);
			Commands.Frames(60);
		}

		// The part's row in the inventory the workbench shows.
		static string Row(Part part) {
			GuiInventoryRenderer row = Array.Find(Commands.Find(Inventory).GetComponentsInChildren<GuiInventoryRenderer>(),
				r => r.Data != null && r.Data.groups.Contains(part.Group));
			Assert.True(row != null, part.name + " is in no row of the inventory");
			return Inventory + "/" + row.name;
		}

		// Drags the part out of its inventory row onto its place on the model. The camera frames a drag (the bench and the
		// part's place), so a first drag, let go under the model, shows where the place then stands on the screen; the
		// second drops the part there, at the finger's offset.
		static void DragOntoItsPlace(string name) {
			Part part = Part(name);
			Vector3 place = Vector3.zero;
			Player.DragEndsDelegate framed = (original, dragged, placed) =>
				place = GameCamera.Instance.WorldCamera.WorldToScreenPoint(part.Group.bounds.center) - FingerShift;
			Player.Instance.DragEnds += framed;
			DragTo(Row(part), new Vector3(900, 40));
			Player.Instance.DragEnds -= framed;
			Commands.Frames(60);
			DragTo(Row(part), place);
			Commands.Frames(30);
		}

		// The manual opened, its second page's parts, the page turned, the wheels: the kit finished.
		internal static void AssembleTheKit() {
			TurnThePage();
			DragOntoItsPlace("Spoiler");
			DragOntoItsPlace("Seats");
			TurnThePage();
			DragOntoItsPlace("Wheels");
		}

		// The sticker shop of the game-mode menu, its first sticker dragged onto the body; the gizmo shows around it.
		internal static Model.StickerRecord DragAStickerOntoTheBody() {
			Commands.Tap("Screen_GameMode/button_StickerShop");
			Commands.Frames(30);
			DragTo("Screen_StickerShop/scroller_Stickers/ItemRenderer0", GameCamera.Instance.WorldCamera.WorldToScreenPoint(Part("Body").Group.bounds.center));
			return Game.Instance.Model.Stickers[0];
		}

		// The tutorial's kit finished, a sticker applied to its body, and the kit opened again from the hub: in its box (a
		// finished kit of one bag shows its box again only when it is opened anew).
		static Model FinishedKitWithAStickerInItsBox() {
			OpenTutorialKit();
			TakeBag();
			AssembleTheKit();
			Commands.Tap("Screen_CelebrationFinishedModel/CloseButton");
			DragAStickerOntoTheBody();
			Commands.Tap("Screen_StickerShop/Gizmo/button_Apply");
			Commands.Tap("Screen_StickerShop/CloseButton");
			Commands.Tap("Screen_GameMode/button_Hub");
			Model kit = OpenTheCurrentKit();
			Assert.Single(kit.Stickers);
			return kit;
		}

		// Opening the box and taking its bag puts the bag's first part on the workbench.
		[Fact]
		public void OpeningTheBoxAndTakingTheBagPutsTheFirstPartOnTheWorkbench() {
			Model kit = OpenTutorialKit();
			Assert.False(kit.Box.isCoverOpened);
			TakeBag();
			Assert.Equal("Bag_1", kit.Box.currentBag.name);
			Assert.Equal(new List<Part> { Part("Body") }, kit.WorkGroup.parts);
			Assert.Equal(25f, kit.GetProgress());
			Assert.False(kit.completed);
			Assert.Equal("Screen_Workbench", Commands.Frontend.TopView.name);
		}

		// Parts dragged out of the inventory onto their places, page by page, finish the manual's pages and the model.
		[Fact]
		public void PartsDraggedOntoTheirPlacesCompleteTheModel() {
			Model kit = OpenTutorialKit();
			TakeBag();
			AssembleTheKit();
			Assert.Equal(100f, kit.GetProgress());
			Assert.True(kit.completed);
			Assert.True(kit.Box.currentBag.assembled);
			Assert.Equal(3, kit.ManualContent.Chapters[0].finishedPageIndex);
			Assert.Equal("Screen_CelebrationFinishedModel", Commands.Frontend.TopView.name);
		}

		// Disassembled from its box, the kit loses its stickers; its bag puts the first part on the bench, which does the page
		// asking for it and is not put back alone (the inventory would not list it); its last part completes it again.
		[Fact]
		public void AfterADisassemblyTheBagsFirstPartDoesItsPageAndTheLastPartCompletesTheModel() {
			Model kit = FinishedKitWithAStickerInItsBox();
			Commands.Tap("Screen_Box/button_Disassemble");
			Commands.Tap("Popup_DisassemblyYesNo/YesButton");
			Assert.True(EngineLoop.RunUntil(() => kit.GetProgress() == 0f && kit.Box.isShown && !kit.Box.isAnimating && !Game.LoadInProgress));
			Assert.Empty(kit.Stickers);
			Commands.Frames(30);
			TakeBag();
			Assert.Equal(new List<Part> { Part("Body") }, kit.WorkGroup.parts);
			Assert.Equal(1, kit.ManualContent.Chapters[0].finishedPageIndex);
			Commands.Tap("Screen_Workbench/button_PutBack");
			Assert.False(kit.WorkGroup.empty);
			AssembleTheKit();
			Assert.True(kit.completed);
		}

		// The jobs' list: a new job (a copy of the finished kit cleared of its stickers) in the second slot, then the first
		// job, saved as the list left it, is loaded back.
		[Fact]
		public void AJobSavedInASlotIsLoadedBack() {
			Model kit = FinishedKitWithAStickerInItsBox();
			Commands.Tap("Screen_Box/button_StartAssembly");
			Commands.Frames(30);
			Commands.Tap("Screen_GameMode/button_Jobs");
			Commands.Tap("Screen_Jobs/list_Jobs/ItemRenderer1");
			Commands.Tap("Popup_DisassemblyOrClear/Group/NoButton");
			Assert.True(EngineLoop.RunUntil(() => kit.Stickers.Count == 0 && InputManager.Enabled));
			Assert.True(kit.completed);

			Commands.Tap("Screen_Jobs/list_Jobs/ItemRenderer0");
			Assert.True(EngineLoop.RunUntil(() => kit.Stickers.Count == 1 && InputManager.Enabled));
			Assert.True(kit.completed);
			GameSave.GetModelSavesInfo(TutorialKit, out int current, out int count);
			Assert.Equal(0, current);
			Assert.Equal(2, count);
		}

		// The closed manual's cover turned by a drag opens the book on the page of the parts after the first.
		[Fact]
		public void TheBookOpensWhenItsCoverIsTurnedByInput() {
			OpenTutorialKit();
			TakeBag();
			Manual manual = Game.Instance.AssemblyManual;
			int turned = -2;
			manual.PageWasTurned += index => turned = index;
			TurnThePage();
			Assert.Equal(1, turned);
			Assert.Equal(1, manual.LeftPageIndex);
			Assert.Equal(new[] { "Seats", "Spoiler" }, manual.pageRequiredParts.ConvertAll(p => p.name).ToArray());
		}

		// A drag over the scene turns the camera; the mouse wheel zooms, and the reset button takes the zoom back.
		[Fact]
		public void TheCameraOrbitsAndItsZoomResetsByInput() {
			OpenTutorialKit();
			TakeBag();
			BlackBoard.DesiredState desire = Player.Instance.BlackBoard.Desire;
			Quaternion before = GameCamera.Instance.Transform.rotation;
			Commands.Drag("200,400", 300, 0);
			Assert.True(Quaternion.Angle(before, GameCamera.Instance.Transform.rotation) > 5f);

			Commands.Scroll(-20);
			Commands.Frames(5);
			Assert.True(desire.CanBeReset);
			Commands.Tap("Screen_Workbench/button_ResetZoom");
			Commands.Frames(5);
			Assert.False(desire.CanBeReset);
		}

		// A drag that begins on the inventory's own close button beside the strip is the button's, not the camera's.
		[Fact]
		public void ADragOnTheInventorysCloseButtonDoesNotOrbitTheCamera() {
			OpenTutorialKit();
			TakeBag();
			Quaternion before = GameCamera.Instance.Transform.rotation;
			Commands.Drag("Screen_Workbench/scroller_Inventory/CloseButton", 400, 0);
			Assert.Equal(0f, Quaternion.Angle(before, GameCamera.Instance.Transform.rotation));
		}

		// On a first run the hub hands over to the tutorial's kit; a tap opens its box, and the tutorial goes on to its next
		// step once the step's hint has gone (it bursts by itself); the kit's first part is left for the player to drag.
		[Fact]
		public void OpeningTheTutorialKitsBoxAdvancesTheTutorialOnceItsHintIsClosed() {
			StartTests.StartTheHub();
			Assert.True(EngineLoop.RunUntil(() => Game.Instance != null && Game.Instance.Model != null
				&& Game.Instance.Model.Box.isShown && !Game.Instance.Model.Box.isAnimating && !Game.LoadInProgress));
			Assert.Equal(Tutorial.E_Progress.OpenBox, Tutorial.Instance.progress);
			float hintGone = float.MaxValue;
			Commands.Find("Screen_Tutorial/tutorial_Hint").GetComponent<TutorialHint>().TutorialHintDone += () => hintGone = Time.time;

			Commands.Tap("Screen_Box/button_CoverHitTest");
			Assert.True(Tutorial.Instance.advancing);
			Assert.True(EngineLoop.RunUntil(() => Tutorial.Instance.progress != Tutorial.E_Progress.OpenBox));
			// The step's hint went first, a short pause before the step changed.
			Assert.True(Time.time - hintGone > 0.29f);
			Assert.Equal(Tutorial.E_Progress.StartAssembly, Tutorial.Instance.progress);
			Assert.True(Game.Instance.Model.WorkGroup.empty);
		}
	}
}
