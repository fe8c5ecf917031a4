/*
 * Hooks five buttons to Facebook test actions, each run as a Unity coroutine on this menu. Each
 * action that needs the user first checks the login state and, where needed, a permission. If
 * either is missing, it runs Login_Coroutine asking for that permission and gives up when the
 * check still fails afterwards. Login_Coroutine sets up the plugin before logging in and keeps
 * InputManager off for the whole exchange, as the invite dialog also does.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GuiMenuFbTest : GuiMenu
{
    private GuiButton m_ButtonFriendList;
    private GuiButton m_ButtonPlayerInfo;
    private GuiButton m_ButtonPostText;
    private GuiButton m_ButtonPostPicture;
    private GuiButton m_ButtonShowFriends;

    private Model model { get { return Game.Instance.Model; } }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        m_ButtonFriendList = GetChild<GuiButton>("button_FriendList");
        m_ButtonPlayerInfo = GetChild<GuiButton>("button_PlayerInfo");
        m_ButtonPostText = GetChild<GuiButton>("button_PostText");
        m_ButtonPostPicture = GetChild<GuiButton>("button_PostPicture");
        m_ButtonShowFriends = GetChild<GuiButton>("button_ShowFriends");

        // Each handler only starts a coroutine and returns at once, so pressing a button twice
        // starts two independent runs.
        m_ButtonFriendList.Released = delegate (GuiButton button)
        {
            FriendList();
        };

        m_ButtonPlayerInfo.Released = delegate(GuiButton button)
        {
            PlayerInfo();
        };

        m_ButtonPostText.Released = delegate(GuiButton button)
        {
            PostText();
        };

        m_ButtonPostPicture.Released = delegate(GuiButton button)
        {
            PostPicture();
        };

        m_ButtonShowFriends.Released = delegate(GuiButton button)
        {
            ShowFriends();
        };
    }

    private void FriendList()
    {
        StartCoroutine(LoadFriends_Coroutine());
    }

    private void PlayerInfo()
    {
        // Passes no scopes, so this performs a plain login and asks for no extra permission.
        StartCoroutine(Login_Coroutine(null));
    }

    private void PostText()
    {
        StartCoroutine(PostText_Coroutine("Telrotro Facebook post text"));
    }

    private void PostPicture()
    {
        StartCoroutine(PostImage_Coroutine("Telrotro Facebook post image"));
    }

    private void ShowFriends()
    {
        StartCoroutine(AppRequest_Coroutine("Telrotro Facebook app request"));
    }

    /// <summary>
    /// Init is yielded before Login so the plugin is ready before the login request; input comes
    /// back only after both yields finish.
    /// </summary>
    private IEnumerator Login_Coroutine(string scopes = null)
    {
        InputManager.Enabled = false;

        // initialize the SDK
        yield return FacebookPlugin.Instance.Init();

        // log in the user
        yield return FacebookPlugin.Instance.Login(scopes);

        InputManager.Enabled = true;
    }

    private IEnumerator LoadFriends_Coroutine()
    {
        // log in the user if he isn't logged in
        if (FacebookPlugin.Instance.IsLoggedIn == false || FacebookPlugin.Instance.HasPermission("user_friends") == false)
        {
            // Asks for user_friends during login, then checks again, since the user may cancel or
            // refuse; in that case the friend list is never loaded.
            yield return StartCoroutine(Login_Coroutine("user_friends"));

            if (FacebookPlugin.Instance.IsLoggedIn == false || FacebookPlugin.Instance.HasPermission("user_friends") == false)
                yield break;
        }

        // obtain friends list
        yield return FacebookPlugin.Instance.LoadFriends();
    }

    private IEnumerator PostText_Coroutine(string text)
    {
        // log in the user if he isn't logged in
        if (FacebookPlugin.Instance.IsLoggedIn == false || FacebookPlugin.Instance.HasPermission("publish_actions") == false)
        {
            // Posting text needs publish_actions; if it is still missing after the login attempt,
            // the coroutine ends with nothing posted.
            yield return StartCoroutine(Login_Coroutine("publish_actions"));

            if (FacebookPlugin.Instance.IsLoggedIn == false || FacebookPlugin.Instance.HasPermission("publish_actions") == false)
                yield break;
        }

        yield return FacebookPlugin.Instance.PostStatus(text);
    }

    /// <summary>
    /// The screenshot texture is destroyed right after PNG encoding, because the byte array already
    /// holds the image and only those bytes go to PostImage.
    /// </summary>
    private System.Collections.IEnumerator PostImage_Coroutine(string text)
    {
        // log in the user if he isn't logged in
        if (FacebookPlugin.Instance.IsLoggedIn == false || FacebookPlugin.Instance.HasPermission("publish_actions") == false)
        {
            yield return StartCoroutine(Login_Coroutine("publish_actions"));

            if (FacebookPlugin.Instance.IsLoggedIn == false || FacebookPlugin.Instance.HasPermission("publish_actions") == false)
                yield break;
        }

        // obtain texture
        yield return new WaitForEndOfFrame();
        // The capture comes after WaitForEndOfFrame so ReadPixels copies the finished frame; the
        // RGB24 texture without mipmaps covers the full Screen.width by Screen.height area and
        // keeps no alpha.
        Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture.Apply();

        // encode it into PNG
        byte[] screenshot = texture.EncodeToPNG();

        // destroy the texture
        UnityEngine.Object.Destroy(texture);

        // pass it to the plugin
        yield return FacebookPlugin.Instance.PostImage(text, screenshot);
    }

    private System.Collections.IEnumerator AppRequest_Coroutine(string text)
    {
        // log in the user if he isn't logged in
        if (!FacebookPlugin.Instance.IsLoggedIn)
        {
            // An invite needs only a logged-in user, not a specific permission, so the default
            // null scopes are used.
            yield return StartCoroutine(Login_Coroutine());

            if (!FacebookPlugin.Instance.IsLoggedIn)
                yield break;
        }

        // ensure that we can't click on anything
        InputManager.Enabled = false;

        // show the invite dialog
        yield return FacebookPlugin.Instance.AppRequest(text, 10);

        // and we're back...
        InputManager.Enabled = true;
    }
}
