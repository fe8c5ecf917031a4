using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CloudServer;
using UnityEngine;
using Xunit;

namespace Telrotro.Tests {
	// The studio's cloud client against the cloud server stand-in on a free loopback port.
	public class CloudTests : EngineTest {
		/// <summary>
		/// xUnit creates a new class instance for every test, so each test gets its own server and
		/// port.
		/// </summary>
		readonly CloudServerStandIn m_Server = new CloudServerStandIn();

		public CloudTests() {
			Environment.SetEnvironmentVariable("TELROTRO_HOSTS", "cloud.example=127.0.0.1:" + m_Server.Start());
			CloudTelrotro.Init();
		}

		public override void Dispose() {
			m_Server.Stop();
			// The environment variable belongs to the whole process, so leaving it set would point
			// later tests at a stopped port.
			Environment.SetEnvironmentVariable("TELROTRO_HOSTS", null);
			base.Dispose();
		}

		static void Send(CloudAction.Base action) {
			Coroutine sending = action.SendImmediateExt();
			// RunUntil returns false if the coroutine is still busy when the limit of 20 runs out.
			// The assertion turns such a hang into a failure.
			Assert.True(EngineLoop.RunUntil(() => !Coroutines.IsBusy(sending), 20f));
		}

		[Fact]
		public void SettingsAndCountryAreSyncedFromTheCloud() {
			// GameSettings loads once per process: start it afresh.
			BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
			// GetField returns null if a field name no longer matches GameSettings, and SetValue
			// then throws. m_Version is set back to -1 rather than null because it holds a number.
			typeof(GameSettings).GetField("m_GenericSettings", flags).SetValue(null, null);
			typeof(GameSettings).GetField("m_CountryCode", flags).SetValue(null, null);
			typeof(GameSettings).GetField("m_Version", flags).SetValue(null, -1);
			bool changed = false;
			Action onChanged = () => changed = true;
			GameSettings.Changed += onChanged;
			try {
				// The first read is expected to give O1 at once. Changed follows only after the
				// server has answered.
				Assert.Equal("O1", GameSettings.CountryCode);
				Assert.True(EngineLoop.RunUntil(() => changed, 20f));
			}
			finally { GameSettings.Changed -= onChanged; }
			Assert.Equal("US", GameSettings.CountryCode);
			Assert.Equal("http://dlc-cdn.example/dlc/public/", GameSettings.Generic.DLCPublicURLRoot);
			Assert.Equal(3, GlobalSettings.Load("generic").GetInt("version", -1));
			Assert.Equal("US", GlobalSettings.Load("user").GetString("country", null));
		}

		[Fact]
		public void TranslationIsDownloaded() {
			m_Server.DataFolder = Path.Combine(DataFolder, "cloud");
			Directory.CreateDirectory(Path.Combine(m_Server.DataFolder, "translations"));
			// The server serves files from its DataFolder, which is placed inside this test's
			// temporary folder so that it is deleted along with it.
			File.WriteAllText(Path.Combine(m_Server.DataFolder, "translations", "English.json"), "{\"12\": \"a\", \"7\": \"b\"}");
			CloudAction.Translations.Download download = new CloudAction.Translations.Download("English", 0);
			Send(download);
			Assert.True(download.IsSuccess);
			Assert.NotEqual(0, download.CRC);
			// Records keep the file's order, 12 then 7, not sorted by index.
			Assert.Equal(new[] { 12, 7 }, download.Records.Select(r => r.Index));
			Assert.Equal("b", download.Records[1].Text);
		}

		[Fact]
		public void UnreachableHostFailsWithoutAnAnswer() {
			// An empty mapping replaces the one set in the constructor. The request then gets no
			// HTTP answer, so ResultCode stays None instead of holding a status.
			Environment.SetEnvironmentVariable("TELROTRO_HOSTS", "");
			CloudAction.Settings.Fetch fetch = new CloudAction.Settings.Fetch(-1, -1, 2);
			Send(fetch);
			Assert.False(fetch.IsSuccess);
			Assert.Equal(Cloud.E_HttpResultCode.None, fetch.ResultCode);
		}

		[Fact]
		public void UnrecordedPurchaseIsForbidden() {
			// The billing stand-in recorded no purchase; analytics started as Hub.InitPlugins does.
			Analytics.Init();
			MFGooglePlayBillingTransactionV3 native = new MFGooglePlayBillingTransactionV3 { OrderId = "GPA.1", ProductId = "com.example.telrotro.model_freightwagon", Receipt = "{\"productId\": \"com.example.telrotro.model_freightwagon\"}", Signature = "sig" };
			CloudAction.Products.FetchProductLinks fetch = new CloudAction.Products.FetchProductLinks(new IAPShopGooglePlay.GooglePlayTransaction(native), "device", new Analytics.TransactionEvent());
			Send(fetch);
			Assert.False(fetch.IsSuccess);
			Assert.Equal(Cloud.E_HttpResultCode.Forbidden, fetch.ResultCode);
		}
	}
}
