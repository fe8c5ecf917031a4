using System.Collections.Generic;
using DeltaDNA;
using TelrotroStart;
using UnityEngine;
using Xunit;

namespace Telrotro.Tests {
	// Sign-in, achievements, analytics and the tweened label, through the plugin stand-ins.
	public class AchievementTests : EngineTest {
		[Fact]
		public void GooglePlaySignInIsRefused() {
			CloudLogin login = new GameObject("CloudLogin").AddComponent<CloudLogin>();
			List<bool> answers = new List<bool>();
			// The list is empty straight after Connect, so the answer must not come back during
			// the call. Two frames later there is exactly one answer, and it is false.
			login.Connect(answers.Add);
			Assert.Empty(answers);
			EngineLoop.StepFrames(2);
			Assert.Equal(new[] { false }, answers);
		}

		[Fact]
		public void CompletedAchievementIsSavedAndItsPopupShown() {
			// The hub as the start builds it from the game's layout, its tutorial finished.
			GameSave.TutorialProgress = Tutorial.E_Progress.End.ToString();
			Scenes.Register();
			EngineLoop.LoadScene("hub");
			// The assertion on RunUntil makes a hub that never finishes loading fail here, rather
			// than as a null reference further down.
			Assert.True(EngineLoop.RunUntil(() => Commands.Frontend != null && Commands.Frontend.TopView != null));
			GuiFrontend gui = Commands.Frontend;
			GuiViewPopUpAchievement popup = gui.GetView<GuiViewPopUpAchievement>();
			Assert.False(popup.IsVisible);

			// 120 is reported for the achievement, which is more than it needs. The popup is
			// already visible when the call returns, and it has hidden itself within 90 frames.
			GameAchievements.Instance.ReportAchievement(E_AchievementID.SharePhoto, 120f, gui);
			Assert.True(popup.IsVisible);
			Assert.Equal(5503, popup.Caption.TextID);
			EngineLoop.StepFrames(90);
			Assert.False(popup.IsVisible);

			// A new instance reads the progress back from the save, clamped to 100 percent.
			Object.DestroyImmediate(GameAchievements.Instance);
			Assert.Equal(100f, GameAchievements.Instance.GetAchievementProgress(E_AchievementID.SharePhoto));
			Assert.True(GameAchievements.Instance.IsAchievementUnlocked(E_AchievementID.SharePhoto));
			Assert.False(GameAchievements.Instance.IsAchievementUnlocked(E_AchievementID.CreatePhoto));
		}

		[Fact]
		public void AnalyticsEventsAreBuiltWithTheirParameters() {
			Analytics.Init();
			Analytics.ReportAskForReview(RateResult.DontAsk);

			List<SDK.RecordedEvent> events = Singleton<SDK>.Instance.Events;
			Assert.Equal(new[] { "newPlayer", "askForReview" }, events.ConvertAll(e => e.Name));
			Assert.Equal(GameSettings.CountryCode, events[0].Params["userCountry"]);
			Assert.Equal(RateResult.DontAsk, events[1].Params["askForReviewStatus"]);
			Assert.Equal(0, events[1].Params["timeSinceFirstRun"]);
			Assert.True(events[1].Params.ContainsKey("userLevel"));
		}

		[Fact]
		public void HidingLabelStaysThenFadesOutAndHides() {
			GuiButtonHidingLabel button = new GameObject("button_Clear").AddComponent<GuiButtonHidingLabel>();
			GameObject labelNode = new GameObject(GuiButton.LABEL);
			labelNode.transform.parent = button.transform;
			GuiText label = labelNode.AddComponent<GuiText>();
			EngineLoop.Step();

			button.Text = "Clear";
			// Timeline after the text is set: still fully opaque at frame 15, partly faded at 45,
			// and at 65 fully transparent and hidden. The bounds are loose, so the test fixes the
			// order of stay, fade and hide, not the exact curve.
			EngineLoop.StepFrames(15);
			Assert.Equal(1f, label.FadeAlpha);
			EngineLoop.StepFrames(30);
			Assert.InRange(label.FadeAlpha, 0.01f, 0.99f);
			EngineLoop.StepFrames(20);
			Assert.Equal(0f, label.FadeAlpha);
			Assert.False(label.IsVisible);
		}
	}
}
