using System;
using System.Collections.Generic;
using System.IO;
using TelrotroStart;
using UnityEngine;
using Xunit;

namespace Telrotro.Tests {
	public class StartTests : EngineTest {
		CloudServer.CloudServerStandIn m_Server;

		public override void Dispose() {
			if (m_Server != null) m_Server.Stop();
			Environment.SetEnvironmentVariable("TELROTRO_HOSTS", null);
			base.Dispose();
		}

		// The hub's music plays its playlist track after track; the settings' music toggle fades it out and back in.
		[Fact]
		public void TheHubsMusicRunsTrackAfterTrackAndTheToggleFadesItOutAndIn() {
			HubMenu();
			AudioSource music = Hub.Instance.GetComponent<AudioSource>();
			AudioClip first = music.clip;
			EngineLoop.StepFrames((int)(first.length * 30f) + 2);
			Assert.True(music.isPlaying);
			Assert.NotEqual(first, music.clip);

			Commands.Tap("Screen_Hub/button_Settings");
			float volume = music.volume;
			Commands.Tap("Screen_SettingsControls/toggle_Music");
			EngineLoop.StepFrames(2);
			Assert.True(music.isPlaying && music.volume < volume);
			EngineLoop.StepFrames(8);
			Assert.False(music.isPlaying);
			Commands.Tap("Screen_SettingsControls/toggle_Music");
			Assert.True(music.isPlaying);
		}

		// The hub's shop bubble fades in as the menu shows, and out again once it has been seen for a while.
		[Fact]
		public void TheHubsShopBubbleFadesInAndHides() {
			HubMenu();
			GuiBehaviour bubble = Commands.Find("Screen_Hub/BottomGroup/button_Store/Hint");
			Assert.True(EngineLoop.RunUntil(() => bubble.FadeAlpha > 0.99f));
			Assert.True(EngineLoop.RunUntil(() => bubble.FadeAlpha == 0f));
		}

		// A quit with the settings open keeps their change: the quit destroys the scene, and Options saves as it goes.
		[Fact]
		public void QuittingWithTheSettingsOpenKeepsTheMusicToggle() {
			HubMenu();
			Commands.Tap("Screen_Hub/button_Settings");
			Commands.Tap("Screen_SettingsControls/toggle_Music");
			EngineLoop.Quit();
			Assert.False(GameSave.MusicEnabled);
		}

		// The start's hub scene on its menu: a finished tutorial, so the hub stays on its menu instead of handing over to
		// the tutorial's workbench.
		internal static void HubMenu() {
			GameSave.TutorialProgress = Tutorial.E_Progress.End.ToString();
			StartTheHub();
			AwaitHubMenu();
		}

		// The start's scenes registered and its first scene, the hub, loaded, with no real-time pause between frames.
		internal static void StartTheHub() {
			Commands.FrameSleep = 0;
			Scenes.Register();
			EngineLoop.LoadScene("hub");
		}

		// The hub's menu on top of its frontend, once the hub has loaded.
		internal static void AwaitHubMenu() {
			Assert.True(EngineLoop.RunUntil(() => Commands.Frontend != null && Commands.Frontend.TopView != null
				&& Commands.Frontend.TopView.name == "Screen_Hub"));
		}

		// A swipe across the shop's pages settles on a whole page: past half a page on the next, short of it back.
		[Fact]
		public void ShopPagesSettleOnAWholePageAfterASwipe() {
			m_Server = Program.StartServices(TextWriter.Null);
			HubMenu();
			Commands.Tap("Screen_Hub/BottomGroup/button_Store");
			Commands.Frames(120);
			GuiScroller pages = (GuiScroller)Commands.Find("Screen_Shop/Models/scroller_ProductsTwo");
			Commands.Drag("Screen_Shop/Models/scroller_ProductsTwo/ItemRenderer0/ModelSmall_1 (Instance)/Box/Button", -300, 0);
			Commands.Frames(60);
			Assert.Equal(0f, pages.ScrollPosition);
			Commands.Drag("Screen_Shop/Models/scroller_ProductsTwo/ItemRenderer0/ModelSmall_1 (Instance)/Box/Button", -700, 0);
			Commands.Frames(60);
			Assert.Equal(1f, pages.ScrollPosition);
		}

		// The quit question takes every tap around its box: the menu's buttons under it are not reached.
		[Fact]
		public void APopupTakesTheTapsAroundItsBox() {
			HubMenu();
			Commands.Key("escape");
			Commands.Tap("Screen_Hub/BottomGroup/button_Store");
			Assert.Equal("Popup_YesNo", Commands.Frontend.TopView.name);
			Assert.False(Commands.Frontend.Contains<GuiMenuProductShop>());
		}

		// A first run as the README's walk-through plays it: its typed commands take the player through the whole tutorial,
		// whose end leaves the hub on its menu; then through the hub's menus to a photo taken in the studio and shared to the
		// gallery, and to the game's own quit.
		[Fact]
		public void TheReadmesWalkThroughTakesThePlayerThroughTheTutorialAndTheMenus() {
			StartTheHub();
			StringWriter output = new StringWriter();
			foreach (string line in ReadmeBlock(0)) Commands.Run(line, output);

			Assert.DoesNotContain("no widget", output.ToString());
			Assert.True(Tutorial.Instance.finished);
			Assert.Equal("Screen_Hub", Commands.Frontend.TopView.name);

			foreach (string line in ReadmeBlock(1)) if (!EngineLoop.QuitRequested) Commands.Run(line, output);
			Assert.DoesNotContain("no widget", output.ToString());
			Assert.DoesNotContain("refused", output.ToString());
			Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Models", "DodgeViper_prefab", "Photos"), "*.png"));
			Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Pictures"), "*.png", SearchOption.AllDirectories));
			Assert.True(EngineLoop.QuitRequested);
		}

		// The inventory slid before the tutorial asks for it moves the tutorial on by no step: the camera's steps follow.
		[Fact]
		public void SlidingTheInventoryEarlySkipsNoTutorialStep() {
			StartTheHub();
			foreach (string line in ReadmeBlock(0)) {
				if (line.Contains("\"orbit\"")) break;
				Commands.Run(line, TextWriter.Null);
			}
			Tutorial.E_Progress step = Tutorial.Instance.progress;
			Commands.Drag("Screen_Workbench/scroller_Inventory/ItemRenderer1", 0, -100);
			Commands.Frames(60);
			Assert.Equal(step, Tutorial.Instance.progress);
		}

		// The README's walk-through blocks (0: the first run, from the start's command line; 1: the hub's menus), each to the
		// blank line that ends it.
		static IEnumerable<string> ReadmeBlock(int block) {
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "README.md"))) dir = Path.GetDirectoryName(dir);
			string[] lines = File.ReadAllLines(Path.Combine(dir, "README.md"));
			int i = Array.FindIndex(lines, l => l.Contains("$ TELROTRO_DATA=")) + 1;
			if (block == 1) i = Array.FindIndex(lines, Array.FindIndex(lines, i, l => l.Length == 0), l => l.StartsWith("    "));
			for (; lines[i].Length > 0; i++) yield return lines[i];
		}
	}
}
