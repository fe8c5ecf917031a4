/*
 * Tests of runtime pieces: coroutines stepped frame by frame, the text database read from JSON
 * files written into the data folder, dates formatted by the language's patterns, and save values
 * that survive a reset of the data path. WriteTexts swaps the data provider and language, so it
 * runs before any lookup.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

namespace Telrotro.Tests {
	public class RuntimeTests : EngineTest {
		int m_Ticks;

		/// <summary>
		/// Counts each frame it resumes; it never ends by itself, so only Coroutines.Stop ends it.
		/// </summary>
		IEnumerator Tick() {
			while (true) { m_Ticks++; yield return null; }
		}

		/// <summary>
		/// Writes the language's JSON under the data folder's Texts, then sets a new provider and
		/// the language so lookups read that file.
		/// </summary>
		void WriteTexts(GameLanguage language, string json) {
			Directory.CreateDirectory(Path.Combine(DataFolder, "Texts"));
			File.WriteAllText(Path.Combine(DataFolder, "Texts", language + ".json"), json);
			TextDatabase.DataProvider = new TextDatabaseTelrotroDataProvider(true);
			TextDatabase.Language = language;
		}

		[Fact]
		public void CoroutinesRunOverFramesUntilStopped() {
			Coroutine c = Coroutines.Start(Tick());
			EngineLoop.StepFrames(3);
			Assert.True(Coroutines.IsBusy(c));
			int ticks = m_Ticks;
			// At least three, so the check holds whether or not Start runs a first step before any
			// frame.
			Assert.True(ticks >= 3);

			Coroutines.Stop(c);
			EngineLoop.StepFrames(3);
			Assert.False(Coroutines.IsBusy(c));
			Assert.Equal(ticks, m_Ticks);
		}

		[Fact]
		public void TextDatabaseShowsAMissingIdAsHashId() {
			WriteTexts(GameLanguage.German, "{\"1036\": \"Bewerten\"}");
			Assert.Equal("Bewerten", TextDatabase.Localize[1036]);
			Assert.False(TextDatabase.Contains(1037));
			Assert.Equal("#1037", TextDatabase.Localize[1037]);
		}

		[Fact]
		public void DateTimeExtensionFormatsADateWithTheLanguagesPattern() {
			WriteTexts(GameLanguage.German, "{\"99900103\": \"dd.MM.yyyy\", \"99900203\": \"HH.mm\", \"99900503\": \"Gestern\"}");
			// The pattern ids give "dd.MM.yyyy" and "HH.mm": 9 March 2015 14:05 becomes
			// "09.03.2015, 14.05".
			Assert.Equal("09.03.2015, 14.05", new System.DateTime(2015, 3, 9, 14, 5, 0).ToShortString(true, GeoRegion.Europe));
			Assert.Equal("Gestern", CloudDateTime.Today.AddDays(-1).ToDaysString());
		}

		[Fact]
		public void GameSaveKeepsSettingsAndSlotsEncrypted() {
			GameSave.MusicEnabled = false; GameSave.VolumeSound = 0.25f;
			GameSave.SaveModel("Kit", 2, "{\"a\":1}");
			Application.ResetDataPath();
			Assert.False(GameSave.MusicEnabled);
			Assert.Equal(0.25f, GameSave.VolumeSound);
			Assert.False(PlayerPrefs.HasKey("MusicEnabled"));
			GameSave.GetModelSavesInfo("Kit", out int current, out int count);
			// Saving into slot 2 gives three slots, with 2 current.
			Assert.Equal(2, current); Assert.Equal(3, count);
			Assert.Equal("{\"a\":1}", GameSave.LoadModel("Kit"));
		}
	}
}
