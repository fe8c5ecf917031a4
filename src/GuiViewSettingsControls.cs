/*
 * Drives the settings screen: OnInitialize finds each control by child name, loads it from
 * Options.Instance and wires handlers that write changes back to Options at once, so the screen
 * has no apply step. OnOpen snapshots the language, sound, music, axis-invert and sensitivity
 * settings. OnClosed saves Options, reports to analytics each of those settings that differs from
 * the snapshot, and notifies Options listeners. The debug buttons each open a yes/no popup and act
 * only when it closes with yes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuiViewSettingsControls : GuiViewScreen
{
	#region internal types 

	/// <summary>
	/// Snapshot of the settings tracked for analytics; volumes and ghost toggles are not part of
	/// it, so changing only those reports "noOption" on close.
	/// </summary>
	class SavedSettings 
	{
		public SavedSettings(Options options)
		{
			language = options.SelectedLanguage;
			toggleMusic = options.EnableMusic;
			toggleSound = options.EnableSound;
			invertX = options.CameraSettings.InvertAxisX;
			invertY = options.CameraSettings.InvertAxisY;
			sensitivityX = options.CameraSettings.SensitivityX;
			sensitivityY = options.CameraSettings.SensitivityY;
		}

		public GameLanguage language;
		public bool toggleMusic;
		public bool toggleSound;
		public bool invertX;
		public bool invertY;
		public float sensitivityX;
		public float sensitivityY;
	}	

	#endregion

    #region UI

    GuiSwitch m_ChangeLanguage;
    GuiToggle m_ToggleMusic;
    GuiToggle m_ToggleSound;
    GuiToggle m_InvertX;
    GuiToggle m_InvertY;
    GuiSlider m_SensitivityX;
    GuiSlider m_SensitivityY;
	GuiToggle m_ShowDebug;
    GuiGroup m_GroupDebug;
	GuiButton m_ClearCache;
	GuiButton m_ClearOwned;
	GuiButton m_ResetTutorial;
	GuiButton m_AmazonVersion;
	GuiButton m_RestoreIAPs;
    GuiToggle m_WhiteGhosts;
    GuiToggle m_RedGhosts;
    GuiSlider m_VolumeSound;
    GuiSlider m_VolumeMusic;
    GuiText m_BuildInfo;
    GuiButton m_HideInRuntime;

    #endregion

    /// <summary>
    /// Set in OnOpen and read in OnClosed, so closing requires a prior open to have taken the
    /// snapshot.
    /// </summary>
    private SavedSettings m_SavedSettings;

	protected override void OnInitialize()
    {
        base.OnInitialize();

        m_ChangeLanguage = GetChild<GuiSwitch>("switch_ChangeLanguage");
		m_ToggleMusic = GetChild<GuiToggle>("toggle_Music");
		m_ToggleSound = GetChild<GuiToggle>("toggle_Sound");
		m_InvertX = GetChild<GuiToggle>("toggle_Invert_X");
		m_InvertY = GetChild<GuiToggle>("toggle_Invert_Y");
		m_SensitivityX = GetChild<GuiSlider>("slider_Sensitivity_X");
		m_SensitivityY = GetChild<GuiSlider>("slider_Sensitivity_Y");
		m_ShowDebug = GetChild<GuiToggle>("toggle_Debug");
        m_GroupDebug = GetChild<GuiGroup>("DEBUG");
		m_ClearCache = GetChild<GuiButton>("button_ClearCache");
		m_ClearOwned = GetChild<GuiButton>("button_ClearOwnedProducts");
		m_ResetTutorial = GetChild<GuiButton>("button_ResetTutorial");
		m_AmazonVersion = GetChild<GuiButton>("button_AmazonVersion");
		m_RestoreIAPs = GetChild<GuiButton>("button_RestoreIAPs");
        m_WhiteGhosts = GetChild<GuiToggle>("toggle_WhiteGhosts");
        m_RedGhosts = GetChild<GuiToggle>("toggle_RedGhosts");
        m_VolumeSound = GetChild<GuiSlider>("slider_Volume_Sound");
        m_VolumeMusic = GetChild<GuiSlider>("slider_Volume_Music");
        m_BuildInfo = GetChild<GuiText>("BuildInfo");
        m_HideInRuntime = GetChild<GuiButton>("button_HideDebugInRuntime");


        m_ToggleMusic.Value = Options.Instance.EnableMusic;
        m_ToggleSound.Value = Options.Instance.EnableSound;

        m_InvertX.Value = Options.Instance.CameraSettings.InvertAxisX;
        m_InvertY.Value = Options.Instance.CameraSettings.InvertAxisY;
        // Sliders hold the offset above Options.MIN_CAMERA_SENSITIVITY, and the handlers below add
        // it back: if the minimum were 0.5, a sensitivity of 2 shows as 1.5, and moving the slider
        // to 1 stores 1.5.
        m_SensitivityX.Value = Options.Instance.CameraSettings.SensitivityX - Options.MIN_CAMERA_SENSITIVITY;
        m_SensitivityY.Value = Options.Instance.CameraSettings.SensitivityY - Options.MIN_CAMERA_SENSITIVITY;

        m_ChangeLanguage.FillWithGameLanguages(99);
        // select the current language
        m_ChangeLanguage.Selection = TextDatabaseUtility.GetIndexOfLanguage(Options.Instance.SelectedLanguage, true);
        m_WhiteGhosts.Value = Options.Instance.ShowWhiteGhosts;
        m_RedGhosts.Value = Options.Instance.ShowRedGhosts;

        m_VolumeSound.Value = Options.Instance.m_VolumeSound;
        m_VolumeMusic.Value = Options.Instance.VolumeMusic;
        // The second line is the build date converted to a DateTime and written as day,
        // abbreviated month, year, 24-hour time and the UTC offset hours.
        m_BuildInfo.Text = string.Format("Build {0}{1}{2}", BuildInfo.Version, Environment.NewLine, BuildInfo.Date.ToDateTime().ToString("dd MMM yyy HH:mm:ss UTCz"));

        // The debug group takes the toggle's initial value, and the toggle itself is then hidden.
        m_GroupDebug.IsVisible = m_ShowDebug.Value;
        m_ShowDebug.IsVisible = false;      // hack disable debug toggle

	    m_InvertX.ValueChanged = ( GuiToggle toggle ) => { Options.Instance.CameraSettings.InvertAxisX = toggle.Value; };
	    m_InvertY.ValueChanged = ( GuiToggle toggle ) => { Options.Instance.CameraSettings.InvertAxisY = toggle.Value; };

	    m_SensitivityX.ValueChanged = ( GuiWidget widget, float prevValue, float currValue ) => { Options.Instance.CameraSettings.SensitivityX = Options.MIN_CAMERA_SENSITIVITY + currValue; };
	    m_SensitivityY.ValueChanged = ( GuiWidget widget, float prevValue, float currValue ) => { Options.Instance.CameraSettings.SensitivityY = Options.MIN_CAMERA_SENSITIVITY + currValue;  };

		// Sets both the saved option and the text database language, so looked-up text uses the
		// new language too.
		m_ChangeLanguage.SelectionChanged = ( GuiWidget widget, int prevValue, int currValue ) =>
		{
			GameLanguage lang = TextDatabaseUtility.GetLanguageAtIndex(currValue);

			Options.Instance.SelectedLanguage = lang;
			TextDatabase.Language = lang;
		};

        m_ToggleSound.ValueChanged = ( GuiToggle toggle ) =>
        {
			Options.Instance.EnableSound = toggle.Value;
            // After the flag changes, the current Options.VolumeSound is re-applied to the
            // player's audio source and to Frontend; the music toggle below only notifies
            // listeners.
            Player.Instance.Audio.volume = Options.Instance.VolumeSound;
            Frontend.SetVolume(Options.Instance.VolumeSound);
			OnOptionsChanged();
        };

	    m_ToggleMusic.ValueChanged = ( GuiToggle toggle ) => 
		{
			Options.Instance.EnableMusic = toggle.Value;
            OnOptionsChanged();
		};

        m_ShowDebug.ValueChanged = (GuiToggle toggle) => { m_GroupDebug.IsVisible = toggle.Value; };

		m_ClearCache.Released = ( GuiButton button ) => { ShouldClearCache(); };
		m_ClearOwned.Released = ( GuiButton button ) => { ShouldClearOwned(); };
		m_ResetTutorial.Released = ( GuiButton button ) => { ShouldResetTutorial(); };
		m_RestoreIAPs.Released = ( GuiButton button ) => { ShouldRestoreIAPs(); };
       
	    m_AmazonVersion.Released = ( GuiButton button ) =>
	    {
	        GuiFrontendTelrotro.ShowScreen<GuiViewPopupAmazonSelect>();
	    };

	    m_WhiteGhosts.ValueChanged = ( GuiToggle toggle ) => { Options.Instance.ShowWhiteGhosts = toggle.Value; };
	    m_RedGhosts.ValueChanged = ( GuiToggle toggle ) => { Options.Instance.ShowRedGhosts = toggle.Value; };

        m_HideInRuntime.Released = (GuiButton button) => { HideRuntime(); };

        m_VolumeSound.ValueChanged = (GuiWidget widget, float prevValue, float currValue) => 
        {
            Options.Instance.VolumeSound = currValue;
            Player.Instance.Audio.volume = Options.Instance.VolumeSound;
            Frontend.SetVolume(Options.Instance.VolumeSound);
            OnOptionsChanged();
        };

        m_VolumeMusic.ValueChanged = (GuiWidget widget, float prevValue, float currValue) => 
        {
            Options.Instance.VolumeMusic = currValue;
            OnOptionsChanged();
        };
	}

    protected override void OnOpen()
    {
        m_SavedSettings = new SavedSettings(Options.Instance);
    }

    protected override void OnClosed()
    {
        // Returns before everything else, including base.OnClosed, when Options is gone.
        if (Options.Instance == null)
            return;

        // Saves first, then compares a fresh snapshot with the one from OnOpen for analytics, then
        // notifies listeners once more with the final settings.
        Options.Instance.Save();
        ReportAnalytics(new SavedSettings(Options.Instance));

        OnOptionsChanged();

        base.OnClosed();
    }

	void OnOptionsChanged()
	{
		// OptionsChanged is a delegate field that can have no subscribers, so it is checked for
		// null before being invoked.
		if (Options.Instance.OptionsChanged != null)
		{
			Options.Instance.OptionsChanged(Options.Instance);
		}
	}

	void ReportAnalytics(SavedSettings currentSettings) 
	{
		// Uses |= rather than ||, so every option is checked and reported even after a change is
		// found; if only InvertX went from false to true, a single ("InvertX", "True") event is
		// sent and "noOption" is skipped.
		bool changeMade = false; 
		changeMade |= ReportAnalyticsOption ("Language", m_SavedSettings.language, currentSettings.language);
		changeMade |= ReportAnalyticsOption ("MusicOn", m_SavedSettings.toggleMusic, currentSettings.toggleMusic);
		changeMade |= ReportAnalyticsOption ("SoundOn", m_SavedSettings.toggleSound, currentSettings.toggleSound);
		changeMade |= ReportAnalyticsOption ("InvertX", m_SavedSettings.invertX, currentSettings.invertX);
		changeMade |= ReportAnalyticsOption ("InvertY", m_SavedSettings.invertY, currentSettings.invertY);
		changeMade |= ReportAnalyticsOption ("SensitivityX", m_SavedSettings.sensitivityX, currentSettings.sensitivityX);
		changeMade |= ReportAnalyticsOption ("SensitivityY", m_SavedSettings.sensitivityY, currentSettings.sensitivityY);

		if (!changeMade) {
			Analytics.ReportOptions ("noOption", "none");
		}
	}

	static bool ReportAnalyticsOption<T>(string option, T saved, T current) 
	{
		// The default comparer compares floats exactly, so any difference in a sensitivity value
		// counts as a change.
		if (!EqualityComparer<T>.Default.Equals(saved,current)){
			// The new value is reported as its ToString text, such as "True" for a bool.
			string param = current.ToString();
			Analytics.ReportOptions(option, param);			
			return true;
		} else {
			return false;
		}
	}

	void ShouldClearCache()
	{
		GuiViewPopupYesNo prompt = Frontend.PushView<GuiViewPopupYesNo>();
		// If the popup could not be pushed, nothing is asked and nothing is cleared.
		if (ObjectExtension.FastIsNull(prompt))
			return;

		prompt.Caption.TextID = 106;
		prompt.Text.TextID = 1020;
		// The handler runs when the popup closes, and only a yes result clears anything.
		prompt.HasClosed += ( bool result ) => 
		{
			if (result)
			{
				// Caching.CleanCache empties Unity's asset bundle cache; the game save then resets
				// the current model to the tutorial's start model and clears new statuses and
				// cached versions.
				Caching.CleanCache();
                
                // clears the offline data for user stats and user inventory
                GameSave.CurrentModel = Tutorial.Instance.startModel;
                GameSave.ClearNewStatuses();
                GameSave.ClearCachedVersions();
			}
		};
	}

	void ShouldResetTutorial()
	{
		GuiViewPopupYesNo prompt = Frontend.PushView<GuiViewPopupYesNo>();
		if (ObjectExtension.FastIsNull(prompt))
			return;

		prompt.Caption.TextID = 106;
		prompt.Text.TextID = 1021;
		prompt.HasClosed += ( bool result ) => 
		{
			if (result)
			{
                Tutorial.Instance.Reset();

                // After the reset, a running game loads the "hub" scene. In the hub, the workbench
                // opens with the tutorial model, found by package name among the loader's product
                // DLCs; FindIndex gives -1 if none matches.
                if (Game.Instance != null)
                {
					Game.Instance.LoadScene("hub");
                }
				else if (Hub.Instance != null)
				{
					int index = ProductIndexLoader.Instance.productDlcs.FindIndex( mdlc => mdlc.ProductInfo.PackageName == PersistentInfo.Instance.tutorialModelInfo.PackageName );
					Hub.Instance.OpenWorkbenchWithModel(index);
				}
			}
		};
	}

	void ShouldClearOwned()
	{
		GuiViewPopupYesNo prompt = Frontend.PushView<GuiViewPopupYesNo>();
		if (ObjectExtension.FastIsNull(prompt))
			return;

		prompt.Caption.TextID = 106;
		prompt.Text.TextID = 1026;
		prompt.HasClosed += ( bool result ) =>
		{
			if (result)
			{
				// Each stored transaction is cast to a Google Play transaction and consumed
				// through the billing plugin before the saved list is emptied.
				foreach (IAP.Transaction transaction in GameSave.IAPTransactions)
				{
				    MFGooglePlayBillingV3.ConsumePurchase((transaction as IAPShopGooglePlay.GooglePlayTransaction).Native);
				}
				
				// The saved transactions become an empty array, and the save is written so the
				// clear persists.
				var emptyTransActions = new List<IAP.Transaction>(1);
    	        GameSave.IAPTransactions = emptyTransActions.ToArray();
    	        GameSave.Write();
			}
		};
	}

	void ShouldRestoreIAPs()
	{
		GuiViewPopupYesNo prompt = Frontend.PushView<GuiViewPopupYesNo>();
		if (ObjectExtension.FastIsNull(prompt))
			return;

		prompt.Caption.TextID = 106;
		prompt.Text.TextID = 1027;
		prompt.HasClosed += ( bool result ) => 
		{
			if (result)
			{
				Shop.RestorePurchases ();
			}
		};
	}

    void HideRuntime()
    {
        // Flips a static flag on GuiMenu, so each press inverts its previous value.
        GuiMenu.debugHidden = !GuiMenu.debugHidden;            
    }
}
