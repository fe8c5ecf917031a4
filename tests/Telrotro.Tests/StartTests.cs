using TelrotroStart;
using UnityEngine;
using Xunit;

namespace Telrotro.Tests {
	public class StartTests : EngineTest {
		// The start's hub scene, built as the start builds it: a tap on the store button through the engine's input puts
		// the shop on top of the frontend's stack.
		[Fact]
		public void TheHubsStoreButtonOpensTheShop() {
			// A finished tutorial: the hub stays on its menu instead of handing over to the tutorial's workbench.
			GameSave.TutorialProgress = Tutorial.E_Progress.End.ToString();
			Commands.FrameSleep = 0;
			Scenes.Register();
			EngineLoop.LoadScene("hub");
			Assert.True(EngineLoop.RunUntil(() => Commands.Frontend != null && Commands.Frontend.TopView != null
				&& Commands.Frontend.TopView.name == "Screen_Hub"));

			Commands.Tap("Screen_Hub/BottomGroup/button_Store");

			Assert.Equal("Screen_Shop", Commands.Frontend.TopView.name);
		}
	}
}
