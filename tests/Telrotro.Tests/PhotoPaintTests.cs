using System.IO;
using TelrotroStart;
using UnityEngine;
using Xunit;

namespace Telrotro.Tests {
	// The paint shop, the sticker shop, the photo studio, the photo editor, the hub's photo gallery and the share popup
	// the start builds, on the tutorial's kit, driven by the start's commands.
	public class PhotoPaintTests : EngineTest {
		const string Kit = WorkbenchTests.TutorialKit;
		const string Editor = "Screen_PhotoEditor/PhotoEditor/";

		// The tutorial's kit with its bag taken, the game mode's menu.
		static void KitOnTheBench() {
			WorkbenchTests.OpenTutorialKit();
			WorkbenchTests.TakeBag();
			Commands.Tap("Screen_Workbench/CloseButton");
		}

		// The photo studio of the kit on the bench: a tap on the scene brings in the studio's controls.
		static void StudioControls() {
			KitOnTheBench();
			Commands.Tap("Screen_GameMode/button_PhotoStudio");
			Commands.Tap("640,400");
			Commands.Frames(30);
		}

		// A photo of the kit taken with the studio's shoot button.
		static void TakePhoto() {
			StudioControls();
			Commands.Tap("Screen_PhotoStudio/button_Shoot");
			Commands.Frames(60);
		}

		// The photo taken, opened from the studio's album button in the photo editor: the kit's photos, the photo tapped.
		static void OpenPhotoInEditor() {
			TakePhoto();
			Commands.Tap("Screen_PhotoStudio/button_PhotoAlbum");
			Commands.Frames(10);
			Commands.Tap("Screen_PhotoEditor/PhotoDirector/scroller_Grid/ItemRenderer0/Photo0");
			Commands.Frames(10);
			Assert.NotNull(PhotoEditor.Instance.selectedItemPhoto);
		}

		// The kit's first photo, as a file of the folder under the kit's (Photos, Photos/Thumbs).
		static string PhotoFile(string folder) {
			return Path.Combine(Application.persistentDataPath, "Models", Kit, folder, PhotoMeta.Load(Kit).GetExistingItem(0).Guid + ".png");
		}

		// A paint dragged out of the paint shop's list onto a part paints it; undoing the paint puts the part back unpainted.
		[Fact]
		public void PaintDraggedOntoAPartPaintsItAndUndoPutsItBack() {
			KitOnTheBench();
			Commands.Tap("Screen_GameMode/button_PaintShop");
			Commands.Frames(30);
			Part body = WorkbenchTests.Part("Body");
			WorkbenchTests.DragTo("Screen_PaintShop/scroller_Paints/ItemRenderer0", GameCamera.Instance.WorldCamera.WorldToScreenPoint(body.Group.bounds.center));
			Assert.Equal("BaseWhite", body.GetPaintRecord(null, 0)?.paint.name);

			// Nothing in the game's GUI calls the undo: the paints' list is asked to undo its last paint, as a button would.
			Commands.Find("Screen_PaintShop/scroller_Paints").GetComponent<GuiPaintsInventory>().UndoPaint();
			Assert.Null(body.GetPaintRecord(null, 0));
		}

		// A sticker dragged onto the finished model is placed there; a drag of its gizmo moves it along.
		[Fact]
		public void StickerPlacedOnTheModelMovesWithTheGizmo() {
			Model kit = WorkbenchTests.OpenTutorialKit();
			WorkbenchTests.TakeBag();
			WorkbenchTests.AssembleTheKit();
			Commands.Tap("Screen_CelebrationFinishedModel/CloseButton");
			Model.StickerRecord sticker = WorkbenchTests.DragAStickerOntoTheBody();
			Vector3 placed = sticker.Projector.Position;
			Assert.Equal("Sticker", sticker.Paint.name);

			Commands.Drag("Screen_StickerShop/Gizmo", 40, 0);
			Assert.Single(kit.Stickers);
			Assert.True(sticker.Projector.Position.x > placed.x);
		}

		// A photo taken in the studio is saved with its thumbnail under the kit's folder; back in the hub, the photo gallery
		// lists the kit's album, and a tap on it opens the album in the photo editor.
		[Fact]
		public void PhotoTakenInTheStudioIsSavedAndFoundByTheGallery() {
			TakePhoto();
			Assert.Equal(1, PhotoMeta.Load(Kit).ItemsCount());
			Assert.True(File.Exists(PhotoFile("Photos")));
			Assert.True(File.Exists(PhotoFile("Photos/Thumbs")));

			Commands.Tap("Screen_PhotoStudio/CloseButton");
			Commands.Tap("Screen_GameMode/button_Hub");
			StartTests.AwaitHubMenu();
			Commands.Tap("Screen_Hub/BottomGroup/button_PhotoAlbum");
			Commands.Frames(30);
			string opened = null;
			PhotoEditor.Instance.ShowPhotoEditor += (show, nameId, package) => opened = package;
			Commands.Tap("Screen_PhotoGallery/scroller_Albums/ItemRenderer0");
			Assert.Equal(Kit, opened);
			Assert.Equal("Screen_PhotoEditor", Commands.Frontend.TopView.name);
		}

		// An effect and a frame chosen in the editor, the editor left: the photo's record keeps both, and its thumbnail is
		// drawn anew.
		[Fact]
		public void EffectAndFrameChosenInTheEditorAreSavedWithANewThumbnail() {
			OpenPhotoInEditor();
			System.DateTime written = File.GetLastWriteTimeUtc(PhotoFile("Photos/Thumbs"));

			Commands.Tap(Editor + "MainButtonsGroup/button_Effects");
			Commands.Frames(10);
			Commands.Tap(Editor + "EditGroup/scroller_Effects/ItemRenderer1");
			Commands.Key("escape");
			Commands.Tap(Editor + "MainButtonsGroup/button_Frames");
			Commands.Frames(10);
			Commands.Tap(Editor + "EditGroup/scroller_Frames/ItemRenderer1");
			Commands.Key("escape");
			Commands.Key("escape");
			PhotoMeta.ItemData saved = PhotoMeta.Load(Kit).GetExistingItem(0);
			Assert.Equal(1, saved.EffectId);
			Assert.Equal(1, saved.BorderId);
			Assert.NotEqual(written, File.GetLastWriteTimeUtc(PhotoFile("Photos/Thumbs")));
		}

		// Share, then its second target (the gallery; Facebook is the first): the photo is saved as a picture, at the
		// photo's size, under Pictures/ in the data folder.
		[Fact]
		public void ShareSavesThePhotoToTheGallery() {
			OpenPhotoInEditor();
			Commands.Tap(Editor + "MainButtonsGroup/button_Share");
			Commands.Frames(10);
			Commands.Tap("Popup_Share/ShareButtonList/ItemRenderer1");
			string[] saved = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Pictures"), "*.png", SearchOption.AllDirectories);
			Assert.Single(saved);
			Texture2D picture = new Texture2D(4, 4);
			picture.LoadImage(File.ReadAllBytes(saved[0]));
			Assert.Equal(ItemPhoto.photoSizeX, picture.width);
		}

		// The studio's field-of-view slider, a tall strip, follows a drag up along it, and the studio's field of view with it.
		[Fact]
		public void TheStudiosFieldOfViewSliderFollowsADragUp() {
			StudioControls();
			Commands.Tap("Screen_PhotoStudio/toggle_Fov");
			Commands.Drag("Screen_PhotoStudio/slider_Fov", 0, -120);
			Assert.Equal(0.9f, PhotoStudio.Instance.fovSliderValue, 3);
		}
	}
}
