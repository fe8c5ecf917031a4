using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TelrotroStart;
using UnityEngine;
using Xunit;

namespace Telrotro.Tests {
	// The workbench on a small kit built as a bundle holds it: a model with a box of one bag, a base
	// and a wheel that connect, and a manual whose second page asks for the base, its third for the wheel.
	public class WorkbenchTests : EngineTest {
		Model m_Model;
		Part m_Base, m_Wheel;
		GameCamera m_Camera;

		static T Add<T>(GameObject go) where T : Component { return go.GetComponent<T>() ?? go.AddComponent<T>(); }
		static GameObject Node(string name, Transform parent, Vector3 pos, bool cube = false) {
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			go.transform.localPosition = pos;
			if (cube) {
				Mesh mesh = new Mesh();
				mesh.vertices = new[] { new Vector3(-.5f, -.5f, -.5f), new Vector3(.5f, .5f, .5f) };
				Add<MeshFilter>(go).sharedMesh = mesh;
				Add<MeshRenderer>(go).sharedMaterial = new Material(Shader.Find("Diffuse"));
			}
			return go;
		}
		static void Set(object target, string field, object value) {
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
		}
		static Vector3 Screen(Camera camera, Renderer renderer) { return camera.WorldToScreenPoint(renderer.bounds.center); }
		static void Press(Vector3 pos, int button = 0) { Input.SetMousePosition(pos); Input.SetMouseButton(button, true); EngineLoop.Step(); }
		static void Release(int button = 0) { Input.SetMouseButton(button, false); EngineLoop.Step(); }

		// Builds the scene and steps until the model stands in its box.
		void BuildKit() {
			Input.SetAxis("Mouse ScrollWheel", 0f);
			GameObject root = new GameObject("Game");
			root.SetActive(false);
			Add<Options>(root);
			Game game = Add<Game>(root);
			Add<ModelPartSelector>(root);

			GameObject kit = Node("TestKit", root.transform, Vector3.zero);
			m_Model = kit.AddComponent<Model>();
			m_Model.AssetBundleInfo = new ModelInfo { PackageName = "TestKit", MainAssetName = "TestKit", ProductIdGooglePlay = "kit" };
			m_Model.GhostMaterial = new Material(Shader.Find("Ghost"));
			m_Model.CameraDefault = Node("CameraDefault", kit.transform, new Vector3(0, 2, -6)).transform;
			m_Model.CameraDefault.LookAt(Vector3.zero);
			m_Model.RootObject = Node("Root", kit.transform, Vector3.zero);
			m_Base = Node("Base", m_Model.RootObject.transform, Vector3.zero, true).AddComponent<Part>();
			m_Wheel = Node("Wheel", m_Model.RootObject.transform, new Vector3(1.2f, 0, 0), true).AddComponent<Part>();
			m_Base.Connectors = new[] { m_Wheel };
			m_Wheel.Connectors = new Part[0];
			foreach (Part p in new[] { m_Base, m_Wheel }) { p.RequiredParts = new List<Part>(); p.NoGhostSubParts = new List<GameObject>(); }
			m_Model.AllParts = new List<Part> { m_Base, m_Wheel };

			ManualChapter chapter = new ManualChapter { Pages = new List<ManualPage>(), Papers = new List<ManualPaper> { new ManualPaper() } };
			for (int i = 0; i < 3; i++)
				chapter.Pages.Add(new ManualPage { Page = new Texture2D(4, 4), RequiredParts = new List<ManualRequiredPart>(), RequiredMultiParts = new List<ManualRequiredMultiPart>() });
			chapter.Pages[1].RequiredParts.Add(new ManualRequiredPart { RequiredPart = m_Base });
			chapter.Pages[2].RequiredParts.Add(new ManualRequiredPart { RequiredPart = m_Wheel });
			m_Model.ManualContent = kit.AddComponent<AssemblyManualContent>();
			m_Model.ManualContent.Chapters = new List<ManualChapter> { chapter };

			// The box, inactive until shown, and its bag with a dummy for each part.
			GameObject boxGo = Node("Box", kit.transform, new Vector3(0, 0, 20), true);
			boxGo.SetActive(false);
			Box box = boxGo.AddComponent<Box>();
			box.m_Cover = Node("Cover", boxGo.transform, new Vector3(0, 1, 0), true);
			box.m_CameraDefault = Node("BoxCamera", boxGo.transform, new Vector3(0, 3, -10)).transform;
			box.m_CameraDefault.LookAt(boxGo.transform.position);
			box.m_AnimationRoot = boxGo.transform;
			Node("Animator", boxGo.transform, Vector3.zero).AddComponent<Animator>();
			Transform bagCase = Node("Bag1", boxGo.transform, Vector3.zero).transform;
			box.m_BagCases = new[] { new Box.BagCase { m_CaseRoot = bagCase, m_Cover = Node("BagCover", bagCase, Vector3.zero, true).GetComponent<Renderer>() } };
			m_Model.Box = box;
			m_Model.boxContentRoot = Node("BoxContent", kit.transform, new Vector3(0, 0, 20));
			GameObject bagGo = Node("Bag1", m_Model.boxContentRoot.transform, new Vector3(3, 0, 0), true);
			Bag bag = bagGo.AddComponent<Bag>();
			bag.m_Scale = 1;
			bag.m_HiddenParts = new GameObject[0];
			bag.m_InitialPartDummy = Node("Base", bagGo.transform, Vector3.zero);
			Node("Wheel", bagGo.transform, Vector3.zero);
			Set(game, "m_Model", m_Model);
			root.SetActive(true);

			GameObject rig = new GameObject("CameraRig");
			rig.SetActive(false);
			Camera world = Node("Main Camera", rig.transform, Vector3.zero).AddComponent<Camera>();
			world.gameObject.tag = "MainCamera";
			Node("Light", world.transform, Vector3.zero).AddComponent<Light>();
			m_Camera = rig.AddComponent<GameCamera>();
			m_Camera.BoxCamera = Node("BoxCamera", rig.transform, Vector3.zero).AddComponent<Camera>();
			m_Camera.OcclusionCamera = Node("OcclusionCamera", rig.transform, Vector3.zero).AddComponent<Camera>();
			rig.AddComponent<CameraAutoRotate>();
			rig.SetActive(true);
			new GameObject("Player").AddComponent<Player>();
			new GameObject("BoxManager").AddComponent<BoxManager>();

			// The manual: the book under its root, with its pages found by name.
			GameObject manual = new GameObject("Manual");
			manual.SetActive(false);
			manual.AddComponent<Manual>();
			GameObject bookGo = Node("Book", Node("BookRoot", manual.transform, Vector3.zero).transform, Vector3.zero);
			Add<AudioSource>(bookGo);
			Book book = bookGo.AddComponent<Book>();
			foreach (string name in new[] { "LeftPage", "RightPage", "NewPage" }) Node(name, bookGo.transform, Vector3.zero, true).AddComponent<Page>();
			Node("ActivePage", bookGo.transform, Vector3.zero, true).AddComponent<ActivePage>();
			Node("BookBackground", bookGo.transform, Vector3.zero, true).AddComponent<BookBackground>();
			Node("ResizeHelper", bookGo.transform, Vector3.zero, true).AddComponent<ResizeHelper>();
			book.m_BasicMaterials = new Material[4];
			for (int i = 0; i < 4; i++) book.m_BasicMaterials[i] = new Material(Shader.Find("Page"));
			book.m_PaperTextures = new Texture[] { new Texture2D(4, 4) };
			book.m_PageTextures = new Texture[0];
			manual.SetActive(true);

			Assert.True(EngineLoop.RunUntil(() => box.isShown && !box.isAnimating && !Game.LoadInProgress, 5f));
		}

		// Opens the cover, pulls the bag, and steps until the bag's first part is on the work group.
		void TakeBag() {
			Box box = m_Model.Box;
			box.TouchHitTest(Screen(m_Camera.BoxCamera, box.m_Cover.GetComponent<Renderer>()));
			Assert.True(EngineLoop.RunUntil(() => box.isBagOut, 5f));
			box.TouchHitTest(Screen(m_Camera.BoxCamera, box.currentBag.GetComponent<Renderer>()));
			Assert.True(EngineLoop.RunUntil(() => !box.isShown && !m_Model.WorkGroup.empty, 5f));
			EngineLoop.StepFrames(10);
		}

		// A device's offset of a dragged part from the finger (DragGroup's).
		static Vector3 FingerShift {
			get {
				float w = UnityEngine.Screen.width, h = UnityEngine.Screen.height;
				return new Vector3(-Mathf.Max(w, h) * 0.05f, Mathf.Min(w, h) * 0.1f);
			}
		}

		// Drags the wheel through the part input from aside onto its place (followed on the screen
		// while the camera frames the drag, the last steps slow enough to snap) and drops it.
		void DragWheel() {
			Camera camera = m_Camera.WorldCamera;
			// The inventory borrows the camera's light before any drag; the occlusion render needs it.
			m_Camera.BorrowLightFromMainCameraToTextureCamera(false);
			Vector3 pos = camera.WorldToScreenPoint(m_Wheel.Group.bounds.center) - FingerShift + new Vector3(-150, -80);
			Press(pos);
			Assert.True(Player.Instance.partInputController.BeginDrag(m_Wheel.Group, pos));
			for (int i = 0; i < 60 && !Player.Instance.BlackBoard.DragGroup.IsSnapped; i++) {
				Vector3 step = camera.WorldToScreenPoint(m_Wheel.Group.bounds.center) - FingerShift - pos;
				pos += step.magnitude > 20 ? step.normalized * 20 : step + new Vector3(i % 2 == 0 ? 1 : -1, 0);
				Input.SetMousePosition(pos);
				EngineLoop.Step();
			}
			Release();
			EngineLoop.StepFrames(2);
		}

		[Fact]
		public void OpeningTheBoxAndTakingTheBagPutsTheFirstPartOnTheWorkbench() {
			BuildKit();
			Assert.False(m_Model.Box.isCoverOpened);
			TakeBag();
			Assert.Equal("Bag1", m_Model.Box.currentBag.name);
			Assert.Equal(new List<Part> { m_Base }, m_Model.WorkGroup.parts);
			Assert.Equal(50f, m_Model.GetProgress());
			Assert.False(m_Model.completed);
		}

		[Fact]
		public void TheWheelDraggedOntoItsPlaceCompletesTheModel() {
			BuildKit();
			TakeBag();
			Game.Instance.AssemblyManual.LeftPageIndex = 1;
			Assert.Equal(new List<Part> { m_Wheel }, Game.Instance.AssemblyManual.pageRequiredParts);
			DragWheel();
			Assert.Equal(m_Model.WorkGroup, m_Wheel.Group);
			Assert.Equal(100f, m_Model.GetProgress());
			Assert.True(m_Model.completed);
			Assert.True(m_Model.Box.currentBag.assembled);
			Assert.Equal(2, m_Model.ManualContent.Chapters[0].finishedPageIndex);
		}

		// Started anew (disassembled), the kit loses its stickers, and its bag puts the first part on the bench, which does
		// the page asking for it.
		[Fact]
		public void AfterADisassemblyTheBagsFirstPartDoesItsPageAndTheWheelCompletesTheModel() {
			Tutorial.Instance.RestoreTutorial(Tutorial.E_Progress.End);
			BuildKit();
			TakeBag();
			m_Model.AssembleAll(false);
			m_Model.Stickers.Add(new Model.StickerRecord());
			Game.Instance.ResetModel();
			Assert.True(EngineLoop.RunUntil(() => m_Model.Box.isShown && !m_Model.Box.isAnimating && !Game.LoadInProgress, 5f));
			Assert.Empty(m_Model.Stickers);
			Game.Instance.StartBagAssembly(m_Model.Box.currentBag);
			Assert.True(EngineLoop.RunUntil(() => !m_Model.WorkGroup.empty, 5f));
			// Alone on the bench, the bag's first part is not put back: the inventory would not list it.
			m_Model.PutWorkGroupBackToInventory();
			Assert.False(m_Model.WorkGroup.empty);
			Game.Instance.AssemblyManual.LeftPageIndex = 1;
			DragWheel();
			Assert.True(m_Model.completed);
		}

		[Fact]
		public void AJobSavedInASlotIsLoadedBack() {
			BuildKit();
			TakeBag();
			m_Model.AssembleAll(false);
			Assert.True(m_Model.completed);
			m_Model.Save_Json(0);
			GameSave.SetCurrentModelSave("TestKit", 1);
			m_Model.PutWorkGroupBackToInventory();
			m_Model.Save_Json(1);
			Assert.Equal(0f, m_Model.GetProgress());

			GameSave.SetCurrentModelSave("TestKit", 0);
			Game.Instance.ReloadModel();
			Assert.True(EngineLoop.RunUntil(() => !Game.LoadInProgress && m_Model.WorkGroup.parts.Count == 2, 5f));
			Assert.True(m_Model.completed);
			Assert.Equal(m_Model.WorkGroup, m_Base.Group);
			Assert.Equal(m_Model.Box.bags[0], m_Model.Box.currentBag);
		}

		[Fact]
		public void TheBookOpensWhenItsCoverIsTurnedByInput() {
			BuildKit();
			TakeBag();
			Manual manual = Game.Instance.AssemblyManual;
			int turned = -2;
			manual.PageWasTurned += index => turned = index;
			// The middle of the points of the screen on the closed book's cover.
			Vector3 onCover = Vector3.zero;
			int count = 0;
			for (float x = 0; x < UnityEngine.Screen.width; x += 10)
				for (float y = 0; y < UnityEngine.Screen.height; y += 10)
					if (manual.book.IsPosOnBook(new Vector2(x, y)) == TapPlacesManager.E_TapPlaceType.PageRight) { onCover += new Vector3(x, y); count++; }
			onCover /= count;
			// A few short steps lift the cover, then it is pulled far to the left and let go.
			Press(onCover);
			for (int i = 1; i <= 16; i++) { Input.SetMousePosition(onCover - new Vector3(i < 6 ? i * 5 : onCover.x * i / 16f, 0)); EngineLoop.Step(); }
			Release();
			Assert.True(EngineLoop.RunUntil(() => turned == 1, 5f));
			Assert.Equal(1, manual.LeftPageIndex);
			Assert.Equal(new List<Part> { m_Wheel }, manual.pageRequiredParts);
		}

		[Fact]
		public void TheCameraOrbitsAndItsZoomResetsByInput() {
			BuildKit();
			TakeBag();
			BlackBoard.DesiredState desire = Player.Instance.BlackBoard.Desire;
			Quaternion before = m_Camera.Transform.rotation;
			Vector3 pos = new Vector3(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 3);
			Press(pos);
			for (int i = 0; i < 10; i++) { pos.x += 30; Input.SetMousePosition(pos); EngineLoop.Step(); }
			Release();
			Assert.True(Quaternion.Angle(before, m_Camera.Transform.rotation) > 5f);

			Input.SetAxis("Mouse ScrollWheel", 0.3f);
			EngineLoop.Step();
			Input.SetAxis("Mouse ScrollWheel", 0f);
			EngineLoop.StepFrames(5);
			Assert.True(desire.CanBeReset);
			Press(pos, 2);
			Release(2);
			EngineLoop.StepFrames(5);
			Assert.False(desire.CanBeReset);
		}

		[Fact]
		public void OpeningTheTutorialKitsBoxAdvancesTheTutorialOnceItsHintIsClosed() {
			Tutorial.Instance.RestoreTutorial(Tutorial.E_Progress.OpenBox);
			BuildKit();
			m_Model.AssetBundleInfo.PackageName = Tutorial.Instance.startModel;
			m_Model.Box.TouchHitTest(Screen(m_Camera.BoxCamera, m_Model.Box.m_Cover.GetComponent<Renderer>()));
			Assert.True(EngineLoop.RunUntil(() => Tutorial.Instance.advancing, 5f));
			EngineLoop.StepFrames(30);
			Assert.Equal(Tutorial.E_Progress.OpenBox, Tutorial.Instance.progress);
			// The hint bubble closes.
			Tutorial.Instance.OnTutorialHintDone();
			Assert.True(EngineLoop.RunUntil(() => !Tutorial.Instance.advancing, 5f));
			Assert.Equal(Tutorial.E_Progress.StartAssembly, Tutorial.Instance.progress);
			// The tutorial kit's first part is left for the player to drag.
			Assert.True(m_Model.WorkGroup.empty);
		}

		// The kit the cloud server stand-in serves, as Game's model in the workbench the start builds, run through the GUI:
		// its multi-part's two wheelsets are one inventory entry, and dropped at the second one's place that one goes on;
		// the body brings the tap part's couplings; on the finished model the game mode's buttons highlight the animated
		// door, which a tap then opens, and cut the roof away.
		[Fact]
		public void TheServedKitsMultiPartTapPartAnimationAndCrossSectionRunThroughTheGui() {
			Tutorial.Instance.RestoreTutorial(Tutorial.E_Progress.End);
			Commands.FrameSleep = 0;
			Scenes.Register();
			EngineLoop.LoadScene("dlc");
			WWW bundle = new WWW("file://" + Path.Combine(AppContext.BaseDirectory, "CloudServer/Data/dlc/public/5/Android/Models/model_freightWagon.unity3d"));
			GameObject kit = (GameObject)UnityEngine.Object.Instantiate(bundle.assetBundle.mainAsset);
			kit.transform.parent = Game.Instance.transform.root;
			Set(Game.Instance, "m_Model", m_Model = kit.GetComponent<Model>());
			Assert.True(EngineLoop.RunUntil(() => m_Model.Box.isShown && !m_Model.Box.isAnimating && !Game.LoadInProgress, 5f));
			Commands.Tap("Screen_Box/button_CoverHitTest");
			Commands.Frames(60);
			Commands.Tap("Screen_Box/button_StartAssembly");
			Commands.Frames(100);
			Func<string, Part> part = name => m_Model.AllParts.Find(p => p.name == name);
			Camera camera = GameCamera.Instance.WorldCamera;
			float h = UnityEngine.Screen.height;

			const string wheels = "Screen_Workbench/scroller_Inventory/ItemRenderer0";
			Assert.Equal("2", ((GuiText)Commands.Find(wheels + "/Item/Count/Value")).Text);
			Vector3 to = camera.WorldToScreenPoint(part("Wheels_2").Group.bounds.center) - FingerShift;
			Vector2 from = Commands.Find(wheels).GuiTransform.ScreenPosition.center;
			Commands.Drag(wheels, to.x - from.x, h - to.y - from.y);
			Assert.Equal(new List<Part> { part("Chassis"), part("Wheels_2") }, m_Model.WorkGroup.parts);

			// The rest at once, as the workbench's Assemble button does.
			m_Model.AssembleAll(false);
			Assert.True(EngineLoop.RunUntil(() => Commands.Frontend.TopView.name == "Screen_CelebrationFinishedModel", 5f));
			Assert.Empty(m_Model.TapParts[0].availableTapPoints);
			Assert.Equal(2, part("Body").SubParts.Count);
			Commands.Tap("Screen_CelebrationFinishedModel/CloseButton");

			Material door = part("Door").renderer.sharedMaterial;
			Color unlit = door.color;
			Commands.Tap("Screen_GameMode/button_AnimActions");
			Commands.Frames(3);
			Assert.NotEqual(unlit, door.color);
			Vector3 onDoor = camera.WorldToScreenPoint(part("Door").renderer.bounds.center);
			Commands.Tap(FormattableString.Invariant($"{onDoor.x},{h - onDoor.y}"));
			Assert.True(kit.GetComponent<Animator>().GetBool("DoorOpen"));

			Commands.Tap("Screen_GameMode/toggle_CrossSection");
			Assert.False(part("Roof").gameObject.activeSelf);
			Assert.True(kit.transform.Find("CrossSections/Side/Cargo").gameObject.activeSelf);
		}
	}
}
