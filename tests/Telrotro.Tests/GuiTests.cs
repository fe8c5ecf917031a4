/*
 * Builds small GUIs from layout text and drives them only through input and frame steps. The tests
 * check the view stack's hooks, which button a tap reaches, list and strip scrolling, and Escape
 * handling. GuiTestFrontend and GuiTestView write every push, pop and view hook to one static log,
 * so a test can compare whole sequences; Build clears that log first. Each layout line gives a
 * name, with a slash for nesting, a component type and a rectangle of x, y, width and height, with
 * y measured downwards. The test class is also the lists' data provider: it reports 10 items and
 * records which indices it is asked to fill.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Telrotro.Tests {
	// A frontend and a view that write their hooks to one log.
	public class GuiTestFrontend : GuiFrontend {
		/// <summary>
		/// The log is static, so it is cleared only by Build and by explicit Clear calls, never
		/// automatically between tests.
		/// </summary>
		public static List<string> Log = new List<string>();
		protected override void OnViewPushed(GuiView view) { Log.Add("pushed " + view.name); }
		protected override void OnViewPopped(GuiView view) { Log.Add("popped " + view.name); }
	}

	public class GuiTestView : GuiView {
		void Add(string hook) { GuiTestFrontend.Log.Add(name + "." + hook); }
		protected override void OnOpen() { Add("Open"); }
		protected override void OnVisible() { Add("Visible"); }
		protected override void OnActivated() { Add("Activated"); }
		protected override void OnDeactivated() { Add("Deactivated"); }
		protected override void OnHidden() { Add("Hidden"); }
		protected override void OnClosed() { Add("Closed"); }
		/// <summary>
		/// Returning false leaves the key for the frontend to handle. Logging the event type shows
		/// that the view sees both the KeyDown and the KeyUp.
		/// </summary>
		protected override bool OnEscape() { Add("Escape " + GuiEvent.Current.EventType); return false; }
	}

	public class GuiTests : EngineTest, IGuiListDataProvider {
		readonly List<int> m_Filled = new List<int>();
		int IGuiListDataProvider.ItemsCount { get { return 10; } }
		void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer) { m_Filled.Add(index); }

		static GuiTestFrontend Build(string layout) {
			GuiTestFrontend.Log.Clear();
			GuiTestFrontend frontend = new GameObject("Gui").AddComponent<GuiTestFrontend>();
			GuiLayout.Build(frontend, layout);
			// This step lets the new components start before any view is pushed.
			EngineLoop.Step();
			return frontend;
		}

		// A press and release at a screen point given with y down, through the engine's input.
		static void Tap(float x, float y) {
			// Screen coordinates run with y upwards, so the layout's downward y is flipped against
			// Screen.height.
			Input.SetMousePosition(new Vector3(x, Screen.height - y, 0));
			// Move, press and release each get their own frame, so the pointer is already over the
			// target when the press arrives.
			EngineLoop.Step();
			Input.SetMouseButton(0, true);
			EngineLoop.Step();
			Input.SetMouseButton(0, false);
			EngineLoop.Step();
		}

		static void Escape() {
			Input.SetKey(KeyCode.Escape, true);
			EngineLoop.Step();
			Input.SetKey(KeyCode.Escape, false);
			EngineLoop.Step();
		}

		[Fact]
		public void PushAndPopByNameAndTypeRunTheHooksInOrder() {
			GuiTestFrontend gui = Build("Menu | GuiTestView | 0 0 1280 800\nScreen_SettingsControls | GuiViewSettings | 0 0 1280 800");
			gui.PushView("Menu");
			EngineLoop.Step();
			gui.PushView<GuiViewSettings>();
			EngineLoop.Step();
			// On its own push Menu runs Open, Visible and Activated. When the settings view is
			// pushed over it, Deactivated comes before that push is logged and Hidden comes after
			// it.
			Assert.Equal(new[] { "Menu.Open", "pushed Menu", "Menu.Visible", "Menu.Activated",
				"Menu.Deactivated", "pushed Screen_SettingsControls", "Menu.Hidden" }, GuiTestFrontend.Log);

			GuiTestFrontend.Log.Clear();
			gui.PopView("Screen_SettingsControls");
			gui.PopView<GuiTestView>();
			// The pop by type finds Menu and runs its hooks down to Closed before the pop is
			// logged; on a push, Open came before the log.
			Assert.Equal(new[] { "popped Screen_SettingsControls", "Menu.Visible", "Menu.Activated",
				"Menu.Deactivated", "Menu.Hidden", "Menu.Closed", "popped Menu" }, GuiTestFrontend.Log);
			Assert.Null(gui.TopView);
		}

		[Fact]
		public void TapReachesTheTopmostButtonAndNotOneUnderAnOpaqueView() {
			// Back spans x 100 to 300 and Front spans 150 to 350 over the same rows. Under lies
			// inside the popup's rectangle, 400 to 800 by 300 to 500.
			GuiTestFrontend gui = Build("Menu | GuiTestView | 0 0 1280 800\nMenu/Back | GuiButton | 100 100 200 100\n" +
				"Menu/Front | GuiButton | 150 100 200 100\nMenu/Under | GuiButton | 450 320 100 50\nPopup | GuiViewPopupOk | 400 300 400 200");
			List<string> released = new List<string>();
			foreach (GuiButton button in gui.GetComponentsInChildren<GuiButton>(true))
				button.Released = b => released.Add(b.name);
			gui.PushView("Menu");

			// At x 200 both Back and Front are under the pointer, and only Front, the later
			// sibling, gets the tap. At x 120 only Back is there.
			Tap(200, 150);
			Tap(120, 150);
			Tap(500, 350);
			gui.PushView<GuiViewPopupOk>();
			// Once the popup is open, the same point reaches nothing under it. The next tap at
			// 200,150 lies outside the popup and still reaches Front.
			Tap(500, 350);
			Tap(200, 150);
			Assert.Equal(new[] { "Front", "Back", "Under", "Front" }, released);
			Assert.Equal("Popup", gui.TopView.name);
		}

		[Fact]
		public void BlackBackdropGoesWhenThePopupOverItIsGone() {
			GuiTestFrontend gui = Build("Menu | GuiTestView | 0 0 1280 800\nPopup_Black | GuiViewBlack\nPopup | GuiViewPopupOk | 400 300 400 200");
			gui.PushView("Menu");
			gui.PushView("Popup_Black");
			gui.PushView<GuiViewPopupOk>();
			EngineLoop.Step();
			// Only the popup is popped, yet Menu ends on top: the black backdrop left with it.
			gui.PopView<GuiViewPopupOk>();
			EngineLoop.Step();
			Assert.Equal("Menu", gui.TopView.name);
		}

		[Fact]
		public void ListAsksItsProviderAndSelectsTheTappedItem() {
			GuiTestFrontend gui = Build("Menu | GuiTestView | 0 0 1280 800\nMenu/List | GuiScroller | 0 0 200 300\n" +
				"Menu/List/Item | GuiListItemRenderer | 0 0 200 100");
			gui.PushView("Menu");
			EngineLoop.Step();
			GuiScroller list = gui.GetComponentInChildren<GuiScroller>();
			List<string> changes = new List<string>();
			list.ItemChanged += (w, prev, curr) => changes.Add(prev + ">" + curr);
			list.ItemReleased += (l, renderer, index) => changes.Add("released " + renderer.name + " " + index);
			list.DataProvider = this;
			Assert.Empty(m_Filled);
			EngineLoop.Step();
			// Setting DataProvider fills nothing at once. The next frame asks for indices 0 to 2,
			// the three 100-high rows that fit in the 300-high list.
			Assert.Equal(new[] { 0, 1, 2 }, m_Filled);

			Tap(100, 150);
			// y 150 falls in the second row (100 to 200), index 1. The selection goes from -1,
			// meaning none, to 1.
			Assert.Equal(new[] { "-1>1", "released ItemRenderer1 1" }, changes);
			Assert.Equal(1, list.Selection);

			// A drag of two rows up scrolls two items on and fills the rows that came into view.
			m_Filled.Clear();
			Input.SetMousePosition(new Vector3(100, Screen.height - 250, 0));
			Input.SetMouseButton(0, true);
			EngineLoop.Step();
			// Pressed at y 250 and moved up in 50-pixel steps to y 50, the pointer travels 200
			// pixels, which is two 100-high rows.
			for (int y = 200; y >= 50; y -= 50) {
				Input.SetMousePosition(new Vector3(100, Screen.height - y, 0));
				EngineLoop.Step();
			}
			Input.SetMouseButton(0, false);
			EngineLoop.Step();
			Assert.Equal(2, list.ScrollPosition, 3);
			Assert.Equal(new[] { 3, 4 }, m_Filled);
			// Releasing over a row after the drag does not select it, so the earlier selection
			// stays at 1.
			Assert.Equal(1, list.Selection);
		}

		// A strip whose listener reads the current item from its position (the photo editor's) rests on a whole item; a
		// row scrolled out of the strip over a button leaves the button its tap.
		[Fact]
		public void StripRestsOnAWholeItemAndItsRowsOutsideItTakeNoTap() {
			// m_Horizontal=true makes the strip scroll along x with items 200 wide. The button at
			// x 250 to 350 lies outside the strip's 0 to 200.
			GuiTestFrontend gui = Build("Menu | GuiTestView | 0 0 1280 800\nMenu/Button | GuiButton | 250 0 100 100\n" +
				"Menu/Strip | GuiScroller | 0 0 200 100 | m_Horizontal=true\nMenu/Strip/Item | GuiListItemRenderer | 0 0 200 100");
			string released = null;
			gui.GetComponentInChildren<GuiButton>(true).Released = b => released = b.name;
			gui.PushView("Menu");
			EngineLoop.Step();
			int scrolled = 0;
			GuiScroller strip = gui.GetComponentInChildren<GuiScroller>();
			strip.Scrolled += () => scrolled++;
			strip.DataProvider = this;

			Input.SetMouseButton(0, true);
			// The drag runs from x 150 to 30 in 30-pixel steps, 120 pixels in all.
			for (int x = 150; x >= 30; x -= 30) {
				Input.SetMousePosition(new Vector3(x, Screen.height - 50, 0));
				EngineLoop.Step();
			}
			Input.SetMouseButton(0, false);
			EngineLoop.StepFrames(30);
			Assert.Equal(1, strip.ScrollPosition, 3);
			// After the release and 30 frames the strip rests on item 1. Scrolled fired once, not
			// on every frame the drag moved.
			Assert.Equal(1, scrolled);

			strip.ScrollPosition = 0.5f;
			// At 0.5, a row reaches past the strip's edge at 200 and over the button, and the tap
			// at 275 still reaches the button.
			Tap(275, 50);
			Assert.Equal("Button", released);
		}

		[Fact]
		public void EscapeClosesTheTopViewUnlessTheViewSwallowsIt() {
			GuiTestFrontend gui = Build("Menu | GuiTestView\nQuestion | GuiViewPopupYesNo\nStore | GuiViewPopupConnectingTelrotroStore");
			gui.PushView("Menu");
			GuiViewPopupYesNo question = gui.PushView<GuiViewPopupYesNo>();
			List<bool> answers = new List<bool>();
			question.HasClosed += answers.Add;
			gui.PushView("Store");

			Escape();
			// The store popup swallows the Escape and stays on top, so it has to be popped
			// directly.
			Assert.Equal("Store", gui.TopView.name);
			gui.PopView<GuiViewPopupConnectingTelrotroStore>();
			Escape();
			// The next Escape reaches the yes/no question, which closes and reports false through
			// HasClosed.
			Assert.Equal(new[] { false }, answers);
			Assert.False(question.IsOpen);

			GuiTestFrontend.Log.Clear();
			Escape();
			// Menu's OnEscape returns false for both key events, and its close hooks come only
			// after the KeyUp entry.
			Assert.Equal(new[] { "Menu.Escape KeyDown", "Menu.Escape KeyUp", "Menu.Deactivated", "Menu.Hidden",
				"Menu.Closed", "popped Menu" }, GuiTestFrontend.Log);
		}
	}
}
