/*
 * Builds a share popup for the photo currently selected in the photo editor, listing only the
 * share targets found on the device. When shown, it fills the caption and an editable message from
 * the photo's model info. A tap renders the photo to PNG or JPEG and sends it to one of three
 * paths: a Facebook upload coroutine, an Android share intent, or a save to the picture gallery.
 * The upload flag and its analytics snapshot are static, so the disabled Facebook button state and
 * the static upload callback still work after this view closes or reopens.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;

using UnityEngine;
using MFCSharpAndroidPlugin;

public class GuiViewPopupShare : GuiView, IGuiListDataProvider {
	/// <summary>
	/// Names are turned into strings with ToString for icon child names, analytics and the plugin
	/// app lookup, so renaming a member changes all three.
	/// </summary>
	private enum E_ShareOption {
		Facebook = 0,
		Instagram,
		Twitter,
		GooglePlus,
		Tumblr,
		Pinterest,
		SystemDialog,
		PhotoGallery
	}

	private struct ShareOptionInfo {
		public E_ShareOption option;
		public int textID;
		/// <summary>
		/// int.MaxValue (the default) selects PNG; any other value is a JPEG quality.
		/// </summary>
		public int imageQuality;

		public ShareOptionInfo(E_ShareOption option, int textID, int imageQuality = int.MaxValue) {
			this.option = option;
			this.textID = textID;
			this.imageQuality = imageQuality;
		}
	}

	private struct AnalyticsInfo {
		public string productId;
		public string effectName;
		public string borderName;
	}

	private GuiText m_Caption;
	private GuiImage m_ImageThumbnail;
	private GuiTextInput m_TextInputMessage;
	private GuiList m_ShareButtonGuiList;

	private string m_ModelName;
	private string m_HashTag;
	private AnalyticsInfo m_AnalyticsInfo;
	// Analytics for uploading -------
	private static AnalyticsInfo m_AnalyticsInfoUploading;
	private static bool m_UploadingToFB = false;

	private List<ShareOptionInfo> availableShareOptions;

	#region IGuiListDataProvider implementation

	/// <summary>
	/// The index guard skips renderers beyond the option list. Each call captures its own struct
	/// copy of the option for the button handler.
	/// </summary>
	void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer) {
		GuiButton button = renderer as GuiButton;
		if (button != null && index < availableShareOptions.Count)
		{
			ShareOptionInfo info = availableShareOptions[index];

			// 1. Assign Share button handler
			button.Released = (x) => {
				ButtonShare(x, info.option);
			};
			
			// 2. Set text (label)
			button.TextID = info.textID;
			
			// 3. Toggle active Icon
			string iconName = "Icon_" + info.option.ToString();
			GuiImage icon = button.GetChild<GuiImage>(iconName);
			if (icon != null)
				icon.IsVisible = true;

			// While an upload runs, the Facebook button shows a different text ID and is disabled.
			// The else branch re-enables it when the list is invalidated after the upload ends.
			if (info.option == E_ShareOption.Facebook) {
				if (m_UploadingToFB) {
					button.TextID = 1066;
					button.IsEnabled = false;
				} else {
					button.IsEnabled = true;
				}
			}
		}
	}

	int IGuiListDataProvider.ItemsCount { get { return availableShareOptions.Count; } }

	#endregion

	protected override void OnInitialize() {
		base.OnInitialize();

		m_Caption = GetChild<GuiText>("CaptionLabel");
		m_ImageThumbnail = GetChild<GuiImage>("ImageThumbnail");
		m_TextInputMessage = GetChild<GuiTextInput>("ShareTextInput");
		m_ShareButtonGuiList = GetChild<GuiList>("ShareButtonList");

		MFImageSharing.Init();
		// Must run after MFImageSharing.Init, which the availability checks call into, and before
		// the list gets this provider, so that ItemsCount is valid.
		GetAvailableShareOptions();

		m_ShareButtonGuiList.DataProvider = this;
		m_ShareButtonGuiList.IsFocusable = false; // to avoid GuiCaret focus
	}

	protected override void OnDeinitialize() {
		MFImageSharing.Close();
		base.OnDeinitialize();
	}

	protected override void OnVisible() {
		base.OnVisible();

		string modelName = PhotoEditor.Instance.selectedItemPhoto.modelName;
		ModelInfo modelInfo = GetModelInfo(modelName);
		// With no model info, the raw package name stands in for both the display name and the
		// product id.
		if (modelInfo != null) {
			m_ModelName = TextDatabase.Localize[modelInfo.DisplayNameId];
			m_HashTag = modelInfo.HashTag;
			m_AnalyticsInfo.productId = modelInfo.ProductId;
		} else {
			m_ModelName = modelName;
			m_HashTag = string.Empty;
			m_AnalyticsInfo.productId = modelName;
		}

		m_Caption.Text = string.Format(TextDatabase.Localize[1067], m_ModelName);
		// The model hashtag is added only when it is non-empty, and the fixed hashtag is always
		// appended.
		m_TextInputMessage.Text = string.Format(TextDatabase.Localize[1068], m_ModelName) + (!string.IsNullOrEmpty(m_HashTag) ? " " + m_HashTag : string.Empty) + " #Telrotro";

		m_ImageThumbnail.Material = PhotoEditor.Instance.selectedItemPhoto.materialRender;

		// Analytics
		int effectIdIndex = PhotoEditor.Instance.selectedItemPhoto.effectIdDesire;
		m_AnalyticsInfo.effectName = PhotoEditor.Instance.photoEffectManager.FindPhotoEffect(effectIdIndex).photoEffect.name;
		
		int borderIdIndex = PhotoEditor.Instance.selectedItemPhoto.borderIdDesire;
		m_AnalyticsInfo.borderName = PhotoEditor.Instance.photoEffectManager.FindPhotoBorder(borderIdIndex).photoBorder.name;
	}

	// getting ModelInfo. after this we can set make text more usefull
	private static ModelInfo GetModelInfo(string packageName) {
		if (ProductIndexLoader.Instance.productIndex != null) {
			// Once the product index is loaded, a failed Find returns null without trying the
			// later fallbacks. The game-model branch returns the current model without comparing
			// its package name.
			return ProductIndexLoader.Instance.modelInfo.Find(mi => mi.PackageName == packageName);
		} else if (Game.Instance != null && Game.Instance.Model != null) {
			return Game.Instance.Model.AssetBundleInfo;
		} else if (PersistentInfo.Instance.tutorialModelInfo != null && PersistentInfo.Instance.tutorialModelInfo.PackageName == packageName) {
			return PersistentInfo.Instance.tutorialModelInfo;
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// Facebook, PhotoGallery and SystemDialog are always listed. Optional apps are inserted at
	/// index 1 in reverse order, so the final order is Facebook, Instagram, Twitter, GooglePlus,
	/// Tumblr, Pinterest, PhotoGallery, SystemDialog. For example, with only Twitter and Tumblr
	/// installed the list is Facebook, Twitter, Tumblr, PhotoGallery, SystemDialog.
	/// </summary>
	private void GetAvailableShareOptions() {
		availableShareOptions = new List<ShareOptionInfo> {
			new ShareOptionInfo(E_ShareOption.Facebook, 1060, 90),
			new ShareOptionInfo(E_ShareOption.PhotoGallery, 1061),
			new ShareOptionInfo(E_ShareOption.SystemDialog, 1062)
		};

		if (IsShareAppAvailable(E_ShareOption.Pinterest))
			availableShareOptions.Insert(1, new ShareOptionInfo(E_ShareOption.Pinterest, 1084, 90));
		
		if (IsShareAppAvailable(E_ShareOption.Tumblr))
			availableShareOptions.Insert(1, new ShareOptionInfo(E_ShareOption.Tumblr, 1083, 90));
		
		if (IsShareAppAvailable(E_ShareOption.GooglePlus))
			availableShareOptions.Insert(1, new ShareOptionInfo(E_ShareOption.GooglePlus, 1082));
		
		if (IsShareAppAvailable(E_ShareOption.Twitter))
			availableShareOptions.Insert(1, new ShareOptionInfo(E_ShareOption.Twitter, 1081, 90));

		if (IsShareAppAvailable(E_ShareOption.Instagram))
			availableShareOptions.Insert(1, new ShareOptionInfo(E_ShareOption.Instagram, 1080, 90));
	}

	private void ButtonShare(GuiButton button, E_ShareOption shareOption) {
		// Facebook gets the message exactly as typed. Every other target goes through AddHashtags.
		string text = shareOption == E_ShareOption.Facebook ? m_TextInputMessage.Text : AddHashtags(m_TextInputMessage.Text);
		// The option always comes from this list, so Find matches. PhotoGallery, SystemDialog and
		// GooglePlus keep the default quality and therefore produce PNG.
		int quality = availableShareOptions.Find(soi => soi.option == shareOption).imageQuality;
		bool isPng = quality == int.MaxValue;
		byte[] pngImage = isPng ? RenderUtils.RenderTextureToPngImage(PhotoEditor.Instance.selectedItemPhoto.textureRender) 
								: RenderUtils.RenderTextureToJpegImage(PhotoEditor.Instance.selectedItemPhoto.textureRender, quality);
		// One fixed file name per extension, overwritten on every share.
		string photoToSharePath = Application.persistentDataPath + "/Telrotro_photo" + (isPng ? ".png" : ".jpg");
		
		// Facebook is reported only on upload success and the gallery only on save success. Other
		// targets are reported at tap time.
		if (shareOption != E_ShareOption.Facebook && shareOption != E_ShareOption.PhotoGallery) {
			ReportAnalytics(shareOption, m_AnalyticsInfo);
		}

		ButtonShare_Android(shareOption, text, pngImage, photoToSharePath);
	}

	private string AddHashtags(string message) {
		// The checks are case-insensitive. For example, the message "Red car #red" with hashtag
		// "#Red" gains no model tag, but the fixed tag is still appended.
		if (!string.IsNullOrEmpty(m_HashTag) && !message.ToLower().Contains(m_HashTag.ToLower())) {
			message = message + " " + m_HashTag;
		}

		if (!message.ToLower().Contains("#telrotro")) {
			message += " #Telrotro";
		}
		
		return message;
	}

	private static void ReportAnalytics(E_ShareOption option, AnalyticsInfo ai) {
		Analytics.ReportSocial(option.ToString(), ai.productId, ai.effectName, ai.borderName);
	}

	#region Android

	private bool IsShareAppAvailable(E_ShareOption app) {
		return IsShareAppInstalledAndroid(app);
	}

	private void SaveImageToPhotoAlbumSucceeded() {
		GuiViewPopupToast toast = Frontend.GetView<GuiViewPopupToast>();
		if (toast.FastIsNull() == false) {
			toast.ShowToast(1070);
		}

		ReportAnalytics(E_ShareOption.PhotoGallery, m_AnalyticsInfo);
	}

	private void SaveImageToPhotoAlbumFailed(string error) {
		GuiViewPopupToast toast = Frontend.GetView<GuiViewPopupToast>();
		if (toast.FastIsNull() == false) {
			toast.ShowToast(string.Format(TextDatabase.Localize[1071], error));
		}
	}

	private void ButtonShare_Android(E_ShareOption shareOption, string message, byte[] image, string photoToSharePath) {
		switch (shareOption) {
		case E_ShareOption.Facebook:
			// Facebook uploads the encoded bytes directly, with no file written.
			StartCoroutine(PostImageFB_Coroutine(message, image, "me/photos"));
			break;
		case E_ShareOption.Instagram:
		case E_ShareOption.Twitter:
		case E_ShareOption.GooglePlus:
		case E_ShareOption.Tumblr:
		case E_ShareOption.Pinterest:
		case E_ShareOption.SystemDialog:
			// The intent only receives a path, so the file must be written before the intent is
			// sent.
			File.WriteAllBytes(photoToSharePath, image);
			ShareDialogAndroidPlugin (message, "#Telrotro " + m_ModelName, TextDatabase.Localize[1069], photoToSharePath, shareOption);
			break;
		case E_ShareOption.PhotoGallery:
			// The gallery file name combines the model name with a timestamp down to hundredths of
			// a second.
			string picturesPath = MFImageSharing.GetExternalStoragePicturesFilepath("Telrotro", m_ModelName + " " + System.DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_ff") + ".png");
			try {
				File.WriteAllBytes(picturesPath, image);
				MFImageSharing.InvokeMediaScanner(picturesPath);
				SaveImageToPhotoAlbumSucceeded();
			} catch(Exception e) {
				// An exception from either the write or the media scanner shows a failure toast
				// with its message.
				SaveImageToPhotoAlbumFailed(e.Message);
			}
			
			break;
		}
	}
	
	void ShareDialogAndroidPlugin(string text, string subject, string chooserText, string pathToImage, E_ShareOption option)
	{
		// Defensive guard; the gallery path never calls this method.
		if(option == E_ShareOption.PhotoGallery) return;

		// SystemDialog opens a general chooser. Other options target the app named by the enum
		// member.
		if (option == E_ShareOption.SystemDialog) {
			MFImageSharing.NativeIntentWithoutUsedApps (pathToImage, text, subject, chooserText);
		} else {
			MFImageSharing.NativeIntentSpecificApp (option.ToString(), pathToImage, text, subject, chooserText);
		}
	}

	private bool IsShareAppInstalledAndroid(E_ShareOption app) {
		// These two are already in the base list, so they report false here and are never inserted
		// twice. Other apps are queried with the JPEG MIME type even when they receive PNG.
		if (app == E_ShareOption.PhotoGallery || app == E_ShareOption.SystemDialog)
			return false;
		else 
			return MFImageSharing.IsShareTargetAvailable (app.ToString (), "image/jpeg");
	}
	
	#endregion Android

	#region Facebook

	private IEnumerator PostImageFB_Coroutine(string text, byte[] image, string target) {
		// If posting is not allowed, a login asking for publish permission is attempted. The
		// method stops quietly if the check still fails afterwards, because the login coroutine
		// has already shown a toast.
		if (CanPostToFB() == false) {
			yield return StartCoroutine(LoginFB_Coroutine("publish_actions"));
			if (CanPostToFB() == false)
				yield break;
		}

		m_UploadingToFB = true;
		m_AnalyticsInfoUploading = m_AnalyticsInfo;
		// Rerenders the list so the Facebook button turns disabled while the upload runs.
		m_ShareButtonGuiList.Invalidate();

		yield return FacebookPlugin.Instance.PostImage(text, image, target, OnFBPostResult);
	}

	private IEnumerator LoginFB_Coroutine(string scopes = null) {
		// Input stays disabled across plugin init and login and is re-enabled before the result is
		// checked.
		InputManager.Enabled = false;
		yield return FacebookPlugin.Instance.Init();
		yield return FacebookPlugin.Instance.Login(scopes);
		InputManager.Enabled = true;

		if (FacebookPlugin.Instance.IsLoggedIn == false) {
			GuiViewPopupToast toast = Frontend.GetView<GuiViewPopupToast>();
			// A user cancel gets its own toast; any other failure shows the plugin state and the
			// last error.
			if (FacebookPlugin.Instance.PluginState == SocialPlugin.State.USER_CANCELED) {
				if (toast.FastIsNull() == false) {
					toast.ShowToast(1091);
				}
			} else {
				if (toast.FastIsNull() == false) {
					toast.ShowToast(string.Format(TextDatabase.Localize[1074], FacebookPlugin.Instance.PluginState, FacebookPlugin.Instance.LastError));
				}
			}
			yield break;
		}
	}

	private static bool CanPostToFB() {
		bool needPublish = true;
		// Posting requires both an active login and the publish permission.
		return FacebookPlugin.Instance.IsLoggedIn && FacebookPlugin.Instance.HasPermission("publish_actions") == needPublish;
	}

	/// <summary>
	/// Static so it can run after the popup is gone. It looks up the toast and the share screen
	/// through the frontend instead of using fields.
	/// </summary>
	private static void OnFBPostResult(SocialPlugin.State state, string error) {
		GuiViewPopupToast toast = GuiFrontendTelrotro.GetScreen<GuiViewPopupToast>();
		if (state == SocialPlugin.State.SUCCESS) {
			if (!toast.FastIsNull()) {
				toast.ShowToast(1073);
			}
			ReportAnalytics(E_ShareOption.Facebook, m_AnalyticsInfoUploading);
		} else {
			if (!toast.FastIsNull()) {
				toast.ShowToast(string.Format(TextDatabase.Localize[1072], state, error));
			}
		}

		// The flag and the snapshot are cleared on success and on failure, and the list is
		// refreshed if the share screen still exists so the button is enabled again.
		m_UploadingToFB = false;
		m_AnalyticsInfoUploading.productId = null;
		m_AnalyticsInfoUploading.effectName = null;
		m_AnalyticsInfoUploading.borderName = null;

		GuiViewPopupShare share = GuiFrontendTelrotro.GetScreen<GuiViewPopupShare>();
		if (!share.FastIsNull()) {
			share.GetChild<GuiList>().Invalidate();
		}
	}
	
	#endregion Facebook
}
