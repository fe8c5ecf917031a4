/*
 * Runs one of several game-scene commands, picked by the serialized m_Action, when the required
 * GuiButton is released. Awake subscribes the handler after base setup, and OnDestroy removes it
 * before base teardown. The handler reads the current model's state once, then calls into the
 * model, GUI or player. Screen and scene changes go through the inherited screen helpers or
 * Game.LoadScene.
 */
using UnityEngine;

[RequireComponent(typeof(GuiButton))]
public class GameButtonAction : ButtonActionBase
{
	private Model model { get { return Game.Instance.Model; } }

	private enum Action
	{
        None,
        PutBack,
		CrossSection,
        ShowActions,
        Assemble,
        Manual,
        Options,
        MainMenu,
        MyModels,
        OpenHub,
        ShowScreen,
        CloseScreen,
        OpenShelf,
        ResetZoom
    }

	[SerializeField]
    private Action m_Action;
    [SerializeField]
    private string m_Argument;

    void Awake()
    {
        base.Awake();
        m_Button.Released += OnButtonReleased;
    }

    void OnDestroy()
    {
        m_Button.Released -= OnButtonReleased;
        base.OnDestroy();
    }

    protected void OnButtonReleased(GuiButton button)
    {
		// The bool casts use Unity's object test, so a missing or destroyed model makes all three
		// flags false. hasPieces is true when there is no work group, or when the work group is
		// non-empty and the model is not completed.
		bool wasCompleted = (bool)model ? model.completed : false;
        bool hasPieces = (bool)model ? (model.WorkGroup == null || (!model.WorkGroup.empty && !wasCompleted)) : false;
        bool hasCrossSection = (bool)model ? (((bool)model.CrossSectionMgr) && model.CrossSectionMgr.isAvailable) : false;
		switch (m_Action)
        {
        // None, ShowActions, Manual, Options and MainMenu do nothing here.
        case Action.None: break;
        case Action.PutBack:
			if (hasPieces)
				model.PutWorkGroupBackToInventory();
			break;
        case Action.CrossSection:
			if (hasCrossSection)
				model.CrossSectionMgr.ShowCrossSection(!model.CrossSectionMgr.isShown);
			break;
        case Action.ShowActions: break;
        case Action.Assemble:
            if (!wasCompleted)
                model.AssembleAll(false);
            break;
        case Action.Manual: break;
        case Action.Options: break;
        case Action.MainMenu: break;
        case Action.MyModels:
            // The model chooser is placed relative to the pressed button's screen position before
            // it is toggled.
            if (GameGui.Instance.ChooseModel)
            {
                GameGui.Instance.ChooseModel.SetMenuBaseRect(button.GuiTransform.ScreenPosition);
				GameGui.Instance.ChooseModel.Toggle();
			}
			break;
        case Action.ShowScreen:
            ShowScreen(m_Argument);
            break;
        case Action.CloseScreen:
            CloseScreen(m_Argument);
            break;
        case Action.OpenShelf:
            OpenShelf();
            break;
        case Action.OpenHub:
            OpenHub();
            break;
        case Action.ResetZoom:
            // Sets the zoom and pan reset requests on the player's blackboard instead of moving
            // the camera here.
            Player.Instance.BlackBoard.Desire.ResetZoom = true;
            Player.Instance.BlackBoard.Desire.ResetPan = true;
            break;
        default: break;
        }
    }

    /// <summary>
    /// Refuses to close the workbench screen while the model says the celebration should be opened;
    /// every other screen closes through the base class.
    /// </summary>
    protected override void CloseScreen(string screenName)
    {
        if (screenName == "Screen_Workbench" && Game.Instance.Model.celebrationShouldBeOpened)
            return;
        else
            base.CloseScreen(screenName);
    }

    private void OpenShelf()
    {
        Game.Instance.LoadScene("shelf");
    }	

    private void OpenHub()
    {
        Game.Instance.LoadScene("hub");
	}	

    private void CleanupAndLoad()
    {
        StartCoroutine(_CleanupAndLoad());
    }

    /// <summary>
    /// Order matters: the model is saved before ChangeModel(null) tears it down, and that change
    /// finishes before coroutines and pending Invoke calls on the camera, player and GUI singletons
    /// are cancelled. Only then is the shelf scene loaded.
    /// </summary>
    private System.Collections.IEnumerator _CleanupAndLoad()
    {
        if (Game.Instance && Game.Instance.Model)
        {
            // Shut down the model, etc etc ...
            Game.Instance.Model.Save_Json();
            yield return Game.Instance.ChangeModel(null, false);
        }

        // Kill off any remaining co-routines to prevent crashes on tablet...
        if (GameCamera.Instance)
        {
            GameCamera.Instance.StopAllCoroutines();
            GameCamera.Instance.CancelInvoke();
        }

        if (Player.Instance)
        {
            Player.Instance.StopAllCoroutines();
            Player.Instance.CancelInvoke();
        }

        if (GameGui.Instance)
        {
            GameGui.Instance.StopAllCoroutines();
            GameGui.Instance.CancelInvoke();
        }

        PersistentInfo.LoadScene("shelf", null);
    }
}
