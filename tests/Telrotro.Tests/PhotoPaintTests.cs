using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Telrotro.Tests {
	// The paint shop, the sticker gizmo, the photo studio, editor, gallery and share popup on a kit of
	// one part (no box), with the paint shop's paints (woken before the shop), the photo editor (an
	// effect, the studio frame and a frame) and the studio.
	public class PhotoPaintTests : EngineTest {
		Model m_Model;
		Part m_Hull;
		Paint m_Red;

		static GameObject Node(string name, Transform parent, params System.Type[] types) {
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			foreach (System.Type type in types) go.AddComponent(type);
			return go;
		}
		static void Set(object target, string field, object value) {
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
		}
		static Material NewMaterial() { return new Material(Shader.Find("Diffuse")); }

		void BuildScene() {
			Input.SetAxis("Mouse ScrollWheel", 0f);
			GameObject root = new GameObject("Game");
			root.SetActive(false);
			root.AddComponent<Options>();
			Game game = root.AddComponent<Game>();
			root.AddComponent<ModelPartSelector>();
			Transform colors = Node("Colors", Node("PaintShop_PaintInstances", root.transform).transform, typeof(Category)).transform;
			foreach (string name in new[] { "BaseWhite", "Red" }) {
				m_Red = Node(name, colors, typeof(Paint)).GetComponent<Paint>();
				Set(m_Red, "m_Color", name == "Red" ? Color.red : Color.white);
				Set(m_Red, "m_Material", NewMaterial());
			}
			GameObject kit = Node("TestKit", root.transform);
			m_Model = kit.AddComponent<Model>();
			m_Model.AssetBundleInfo = new ModelInfo { PackageName = "TestKit", MainAssetName = "TestKit" };
			m_Model.GhostMaterial = NewMaterial();
			m_Model.RootObject = Node("Root", kit.transform);
			m_Model.CameraDefault = Node("CameraDefault", kit.transform).transform;
			m_Model.CameraDefault.position = new Vector3(0, 0, -6);
			GameObject hull = Node("Hull", m_Model.RootObject.transform, typeof(MeshFilter), typeof(MeshRenderer));
			hull.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { -Vector3.one, Vector3.one } };
			hull.GetComponent<MeshRenderer>().sharedMaterial = NewMaterial();
			m_Hull = hull.AddComponent<Part>();
			m_Hull.Connectors = new Part[0];
			m_Hull.RequiredParts = new List<Part>();
			m_Hull.NoGhostSubParts = new List<GameObject>();
			m_Model.AllParts = new List<Part> { m_Hull };
			Set(game, "m_Model", m_Model);
			root.SetActive(true);

			GameObject rig = new GameObject("CameraRig");
			rig.SetActive(false);
			Node("Main Camera", rig.transform, typeof(Camera)).tag = "MainCamera";
			GameCamera gameCamera = rig.AddComponent<GameCamera>();
			foreach (string name in new[] { "BoxCamera", "OcclusionCamera", "TextureCamera", "PhotoCamera", "StickerCamera" })
				Set(gameCamera, name, Node(name, rig.transform, typeof(Camera)).GetComponent<Camera>());
			rig.AddComponent<CameraAutoRotate>();
			rig.SetActive(true);
			new GameObject("Player").AddComponent<Player>();
			new GameObject("PaintShop").AddComponent<PaintShop>();

			GameObject editor = new GameObject("PhotoEditor");
			editor.SetActive(false);
			PhotoEditorRenderManager render = editor.AddComponent<PhotoEditorRenderManager>();
			render.m_PhotoCamera = Node("EffectCamera", editor.transform, typeof(Camera)).GetComponent<Camera>();
			render.m_TelrotroLogo = render.m_ModelNameLogo = NewMaterial();
			Node("Wall", editor.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(PhotoEffectWall)).GetComponent<Renderer>().sharedMaterial = NewMaterial();
			editor.AddComponent<PhotoEditor>();
			Set(Node("Sepia", editor.transform, typeof(PhotoEffectBase)).GetComponent<PhotoEffectBase>(), "m_Id", 1);
			Set(Node("StudioFrame", editor.transform, typeof(PhotoBorderBase)).GetComponent<PhotoBorderBase>(), "m_Id", (int)PhotoEffect.IDs.PSBorder);
			Set(Node("Film", editor.transform, typeof(PhotoBorderBase)).GetComponent<PhotoBorderBase>(), "m_Id", 3);
			editor.SetActive(true);
			new GameObject("PhotoStudio").AddComponent<PhotoStudio>();

			bool ready = false;
			Game.Instance.ModelPostChange += model => ready = true;
			Assert.True(EngineLoop.RunUntil(() => ready, 5f));
			m_Model.AssembleAll(false);
			EngineLoop.Step();
		}

		static GuiTestFrontend Gui(string layout) {
			GuiTestFrontend frontend = new GameObject("Gui").AddComponent<GuiTestFrontend>();
			GuiLayout.Build(frontend, layout);
			return frontend;
		}

		// A touch (y down) pressed at the first point, moved through the others and released.
		static void Touch(params float[] xy) {
			Input.SetMousePosition(new Vector3(xy[0], Screen.height - xy[1], 0));
			EngineLoop.Step();
			Input.SetMouseButton(0, true);
			for (int i = 0; i < xy.Length; i += 2) {
				Input.SetMousePosition(new Vector3(xy[i], Screen.height - xy[i + 1], 0));
				EngineLoop.Step();
			}
			Input.SetMouseButton(0, false);
			EngineLoop.Step();
		}

		void TakePhoto() {
			Game.Instance.OpenPhotoStudio();
			bool saved = false;
			PhotoStudio.Instance.SavedPhoto += () => saved = true;
			PhotoStudio.Instance.CreatePhoto(null, null);
			Assert.True(EngineLoop.RunUntil(() => saved, 5f));
		}

		const string EDITOR = "Editor | GuiMenuPhotoEditor\nEditor/HideGui/CloseButton | GuiButton | 1200 0 80 80\nEditor/PhotoDirector/MainButtonsGroup | GuiGroup\n" +
			"Editor/CaptionDirector | GuiText\nEditor/Caption | GuiText\nEditor/button_Manage | GuiButton\nEditor/button_Share | GuiButton | 200 700 100 50\n" +
			"Editor/ImageFullscreen | GuiImage\nEditor/ButtonFullscreen | GuiButton,GuiTransformInterpolator | | m_Name=ScaleIn\n" +
			"Editor/Grid | GuiScroller | 0 100 800 200\nEditor/Grid/Row | GuiPhotoEditorPhotosRendererGrid | 0 100 800 200\nEditor/Grid/Row/Photo0 | GuiImage | 0 100 200 200\n" +
			"Editor/PhotoEditor/EditedPhotoGroup | GuiScroller | 0 100 800 450 | m_Horizontal=true\n" +
			"Editor/PhotoEditor/EditedPhotoGroup/Photo | GuiPhotoEditorPhotosRendererInline | 0 100 800 450\nEditor/PhotoEditor/EditedPhotoGroup/Photo/Image | GuiImage\n" +
			"Editor/PhotoEditor/MainButtonsGroup/button_Effects | GuiButton | 0 700 100 50\nEditor/PhotoEditor/MainButtonsGroup/button_Frames | GuiButton | 100 700 100 50\n" +
			"Editor/PhotoEditor/EditGroup/Effects | GuiScroller,GuiPhotoEffectsInventory | 0 600 400 100 | m_Horizontal=true\n" +
			"Editor/PhotoEditor/EditGroup/Effects/Item | GuiListItemRenderer | 0 600 100 100\n" +
			"Editor/PhotoEditor/EditGroup/Frames | GuiScroller,GuiPhotoBorderInventory | 0 600 400 100 | m_Horizontal=true\n" +
			"Editor/PhotoEditor/EditGroup/Frames/Item | GuiPhotoBorderRenderer | 0 600 100 100\nEditor/PhotoEditor/EditGroup/Frames/Item/Image | GuiImage\n" +
			"Editor | GuiPhotoEditorPhotosInventory | | m_ScrollerGrid=Editor/Grid;m_ScrollerInline=Editor/PhotoEditor/EditedPhotoGroup\n";

		// Takes a photo, opens the model's album in the editor and taps the photo in its grid.
		GuiTestFrontend OpenPhotoInEditor(string moreLayout) {
			BuildScene();
			TakePhoto();
			GuiTestFrontend gui = Gui(EDITOR + moreLayout);
			gui.PushView("Editor");
			PhotoEditor.Instance.Show(true, gui, 0, "TestKit");
			Touch(100, 200);
			EngineLoop.StepFrames(3);
			Assert.NotNull(PhotoEditor.Instance.selectedItemPhoto);
			return gui;
		}

		[Fact]
		public void PaintDraggedOntoAPartPaintsItAndUndoPutsItBack() {
			BuildScene();
			GuiTestFrontend gui = Gui("Paints | GuiTestView\nPaints/Airbrush | GuiImage | 0 0 100 100\nPaints/Airbrush/Image | GuiImage\n" +
				"Paints/Airbrush/Body | GuiImage\nPaints/Airbrush/Crosshair | GuiImage | 45 45 10 10\n" +
				"Paints/List | GuiDragScroller,GuiPaintsInventory | 0 100 200 400 | m_AirBrushIcon=Paints/Airbrush\nPaints/List/Item | GuiPaintsRenderer | 0 100 200 100\n" +
				"Paints/List/Item/Image | GuiImage\nPaints/List/Item/Separator | GuiImage\nPaints/List/Item/Label | GuiText\n" +
				"Paints/List | GuiPaintsDrag | | m_GuiPaintsInventory=Paints/List");
			GuiPaintsInventory paints = gui.GetComponentInChildren<GuiPaintsInventory>();
			paints.OnInitialize();
			gui.PushView("Paints");
			Game.Instance.OpenPaintShop();
			paints.Show(true);
			paints.FilterCategory(m_Red.category);

			// Red (the second row) dragged out of the list onto the part at the screen's centre.
			Touch(100, 250, 300, 250, 640, 400);
			Assert.Equal(m_Red, m_Hull.GetPaintRecord(null, 0).paint);
			paints.UndoPaint();
			Assert.Null(m_Hull.GetPaintRecord(null, 0));
		}

		[Fact]
		public void StickerPlacedOnTheModelMovesWithTheGizmo() {
			BuildScene();
			Game.Instance.OpenStickerShop();
			GuiTestFrontend gui = Gui("Stickers | GuiTestView\nStickers/Gizmo | GuiStickerGizmo | 540 300 200 200\n" +
				"Stickers/Gizmo/button_RotateScale | GuiButton | 730 390 20 20\nStickers/Gizmo/image_Sticker | GuiImage\n" +
				"Stickers/Gizmo/button_Apply | GuiButton\nStickers/Gizmo/button_Delete | GuiButton\nStickers/Gizmo/button_Up | GuiButton\n" +
				"Stickers/Gizmo/button_Down | GuiButton\nStickers/Gizmo/toggle_PassThrough | GuiToggle\nStickers/Gizmo/toggle_Twins | GuiToggle\n" +
				"Stickers/Gizmo/toggle_Mirror | GuiToggle");
			gui.PushView("Stickers");
			EngineLoop.Step();
			GuiStickerGizmo gizmo = gui.GetComponentInChildren<GuiStickerGizmo>();
			gizmo.Boundaries = new Rect(0, 0, 1280, 800);
			gizmo.StickerId = StickerShop.Workbench.Count;
			gizmo.Paint = m_Red;
			Model.StickerRecord sticker = m_Model.Stickers[0];
			Vector3 placed = sticker.Projector.Position;
			Assert.Equal(m_Red, sticker.Paint);

			Touch(640, 400, 660, 400, 680, 400);
			Assert.Single(m_Model.Stickers);
			Assert.True(sticker.Projector.Position.x > placed.x);
		}

		[Fact]
		public void PhotoTakenInTheStudioIsSavedAndFoundByTheGallery() {
			BuildScene();
			TakePhoto();
			PhotoMeta meta = PhotoMeta.Load("TestKit");
			Assert.Equal(1, meta.ItemsCount());
			string photo = Path.Combine(DataFolder, "Models/TestKit/Photos/" + meta.GetExistingItem(0).Guid + ".png");
			Assert.True(File.Exists(photo));
			Assert.True(File.Exists(photo.Replace("Photos/", "Photos/Thumbs/")));

			GuiTestFrontend gui = Gui("Gallery | GuiTestView\nGallery/Albums | GuiScroller,GuiPhotoGalleryInventory | 0 0 400 300\n" +
				"Gallery/Albums/Item | GuiListItemRenderer | 0 0 400 100\nGallery/Albums/Item/Label | GuiText");
			gui.PushView("Gallery");
			EngineLoop.Step();
			GuiPhotoGalleryInventory gallery = gui.GetComponentInChildren<GuiPhotoGalleryInventory>();
			gallery.OnInitialize();
			gallery.Show(true, gui);
			Assert.Equal("TestKit", gui.GetComponentInChildren<GuiText>().Text);
			string opened = null;
			PhotoEditor.Instance.ShowPhotoEditor += (show, nameId, package) => opened = package;
			Touch(200, 50);
			Assert.Equal("TestKit", opened);
			Assert.True(PhotoEditor.Instance.isShown);
		}

		[Fact]
		public void EffectAndFrameChosenInTheEditorAreSavedWithANewThumbnail() {
			OpenPhotoInEditor("");
			string thumb = Path.Combine(DataFolder, "Models/TestKit/Photos/Thumbs/" + PhotoMeta.Load("TestKit").GetExistingItem(0).Guid + ".png");
			System.DateTime written = File.GetLastWriteTimeUtc(thumb);

			// Effects, the effect, back; frames, the first frame (id 3), back; back to the album.
			Touch(50, 725);
			Touch(50, 650);
			Touch(1240, 40);
			Touch(150, 725);
			Touch(50, 650);
			Assert.Equal(3, PhotoEditor.Instance.selectedPhotoBorderId);
			Touch(1240, 40);
			Touch(1240, 40);
			PhotoMeta.ItemData saved = PhotoMeta.Load("TestKit").GetExistingItem(0);
			Assert.Equal(1, saved.EffectId);
			Assert.Equal(3, saved.BorderId);
			Assert.NotEqual(written, File.GetLastWriteTimeUtc(thumb));
		}

		[Fact]
		public void ShareSavesThePhotoToTheGallery() {
			OpenPhotoInEditor("Share | GuiViewPopupShare\nShare/CaptionLabel | GuiText\nShare/ImageThumbnail | GuiImage\nShare/ShareTextInput | GuiTextInput\n" +
				"Share/ShareButtonList | GuiList | 400 100 400 300\nShare/ShareButtonList/Button | GuiButton | 400 100 400 100");
			// Share, then the second target (the gallery; Facebook is first).
			Touch(250, 725);
			Touch(600, 250);
			string[] saved = Directory.GetFiles(Path.Combine(DataFolder, "Pictures/Telrotro"), "*.png");
			Assert.Single(saved);
			Texture2D picture = new Texture2D(4, 4);
			picture.LoadImage(File.ReadAllBytes(saved[0]));
			Assert.Equal(ItemPhoto.photoSizeX, picture.width);
		}
	}
}
