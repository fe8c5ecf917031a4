using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Telrotro.Tests {
	// Sign-in, achievements, analytics and the tweened label, through the plugin stand-ins.
	public class AchievementTests : EngineTest {
		[Fact]
		public void GooglePlaySignInIsRefused() {
			CloudLogin login = new GameObject("CloudLogin").AddComponent<CloudLogin>();
			List<bool> answers = new List<bool>();
			login.Connect(answers.Add);
			Assert.Empty(answers);
			EngineLoop.StepFrames(2);
			Assert.Equal(new[] { false }, answers);
		}

		[Fact]
		public void HidingLabelStaysThenFadesOutAndHides() {
			GuiButtonHidingLabel button = new GameObject("button_Clear").AddComponent<GuiButtonHidingLabel>();
			GameObject labelNode = new GameObject(GuiButton.LABEL);
			labelNode.transform.parent = button.transform;
			GuiText label = labelNode.AddComponent<GuiText>();
			EngineLoop.Step();

			button.Text = "Clear";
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
