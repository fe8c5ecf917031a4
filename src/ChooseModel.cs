/*
 * Draws a model-selection menu as a stack of immediate-mode GUI buttons, one for each cooked-in or
 * downloadable model. Start waits two frames, then sets a default anchor rect and fetches the
 * model list. SetMenuBaseRect can replace that anchor. While MenuShown is set, ShowModelMenu draws
 * each button upward and leftward from the anchor. Clicking a loaded model switches to it and
 * hides the menu after 0.2 s, while clicking a downloadable model that is not yet loaded starts
 * its download. InitGUI builds the shared button style from GUI.skin, so it must run inside a GUI
 * pass before ShowModelMenu uses btnStyle.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Common;

public class ChooseModel : MonoBehaviour
{
    private GUIStyle btnStyle = null;
    private List<ProductBase> Models = null;


    // Menu state
    public bool isShown { get { return MenuShown; } }

    private bool MenuShown;

    private float btnWidth { get { return GameGui.btnWidth; } }
    private float btnHeightSmall { get { return GameGui.ToDpi(30); } }
    private float btnHeight { get { return GameGui.btnHeight; } }
	private float btnSpacingV { get { return GameGui.btnSpacingV; } }
	private float btnSpacingH { get { return GameGui.btnSpacingH; } }

	//	Rect to put back the menu
    private Rect menuBaseRect = new Rect();

    //////////////////////////////////////
    // Monobehaviour Events
    //////////////////////////////////////
    void Awake()
    {
    }

    IEnumerator Start()
    {
        // Models stays null, and the anchor keeps its empty default, until this coroutine resumes
        // after two end-of-frame waits.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // Places the default anchor in the bottom-right corner: one button width plus horizontal
        // spacing in from the right edge, and two button heights plus vertical spacing up from the
        // bottom.
        menuBaseRect = new Rect(Screen.width - btnSpacingH - btnWidth, Screen.height - btnHeight * 2 - btnSpacingV, btnWidth, btnHeight);

        // Get the models (ascending order)
        Models = TelrotroUtils.GetAvailableModels(transform.root);
    }

    //////////////////////////////////////
    // Public interface
    //////////////////////////////////////
    public void Toggle() { Show(!isShown); }

    public void Show(bool show)
    {
        MenuShown = show;
    }

    public void DelayedShow(bool show, float delay)
    {
        StartCoroutine(_DelayedShow(show, delay));
    }

    private IEnumerator _DelayedShow(bool show, float delay)
	{
        yield return new WaitForSeconds(delay);

		Show(show);
	}

    public void SetMenuBaseRect(Rect rect)
    {
        menuBaseRect = rect;
        // Doubling the width gives labels room for two lines. It also doubles the horizontal step
        // between columns in ShowModelMenu, because that step uses the same width.
        menuBaseRect.width *= 2.0f; // to write text on two lines
    }

	//////////////////////////////////////
	// Internal methods
	//////////////////////////////////////
	private void InitGUI()
	{
		if (btnStyle == null) {
			btnStyle = new GUIStyle(GUI.skin.button);
			// Adding 0.5 before the int cast rounds positive sizes to the nearest integer; for
			// example, 11 at dpi ratio 1.5 gives 16.5 + 0.5, which becomes 17.
			btnStyle.fontSize = (int)(GameGui.ToDpi(11f) + 0.5f);
		}
	}

    private void ShowModelMenu()
    {
        if (!MenuShown) {
            return;
        }

        // Menu buttons
        for (int i = 0; i < Models.Count; i++) {
            // Null entries are skipped but keep their index, so they leave a gap in the layout.
            if (Models[i] == null) continue;

            string buttonLabel = string.Empty;
			Model model = null;
            ProductDlc modelDlc = null;

            switch (TelrotroUtils.GetModelNature(Models[i])) {
            case E_ModelNature.CookedIn:
                model = Models[i] as Model;
                buttonLabel = model.RootObject.name;

                // The currently active model is shown in yellow; other cooked-in models are shown
                // in white.
                btnStyle.normal.textColor = model == Game.Instance.Model ? Color.yellow : Color.white;
                btnStyle.hover.textColor = model == Game.Instance.Model ? Color.yellow : Color.white;
                break;

            case E_ModelNature.Downloadable:
                modelDlc = Models[i] as ProductDlc;
                model = modelDlc.model;
                // A downloadable model that is not loaded yet has no model, so its product name
                // labels the button.
                buttonLabel = model != null ? model.RootObject.name : modelDlc.name;

                if (modelDlc.dlcPackage.isLoadInProgress) {
                    buttonLabel += " (" + modelDlc.dlcPackage.progress.ToString("F2") + ")";
                }

                // Ready packages are green, cached ones half-intensity green, and all others dim
                // blue.
                Color color = (modelDlc.dlcPackage.isReady) ? Color.green :
                              (modelDlc.dlcPackage.isCached)? Color.green * 0.5f :
                                                              Color.blue * 0.7f;

                btnStyle.normal.textColor = model == Game.Instance.Model ? Color.yellow : color;
                btnStyle.hover.textColor = model == Game.Instance.Model ? Color.yellow : Color.white;
                break;


            default:
                // A model of any other nature stops the whole loop, so no later buttons are drawn
                // in this pass.
                return;
            }

            // Menu button
            int columnCount = Mathf.Min((int)(menuBaseRect.y / btnHeightSmall), Models.Count);
            // columnCount is really the number of buttons stacked in one column: as many small
            // buttons as fit above menuBaseRect.y, capped at the model count. With y = 300, button
            // height 30 and 4 models, the count is 4. Index 0 lands at y = 300 − 4·30 = 180, and
            // index 3 at 270, so buttons rise upward and the first is on top. A 5th button at
            // index 4 would start a new column one menu width to the left.
            float x = menuBaseRect.x - ((i / columnCount) * menuBaseRect.width);
            float y = menuBaseRect.y - ((columnCount - (i % columnCount)) * btnHeightSmall);

            if (GUI.Button(new Rect(x, y, menuBaseRect.width, btnHeightSmall), buttonLabel, btnStyle)) {
                // A non-null model means it is already loaded, so it is applied directly.
                // Otherwise the entry came from the downloadable branch and its package is fetched
                // unless a load is already running.
                if (model) {
                    SetNewModel(model);
                    DelayedShow(false, 0.2f);
				}
                else if (!modelDlc.dlcPackage.isLoadInProgress) {
                    modelDlc.Download(true, false);
                }
            }
        }
    }

    private void SetNewModel(Model model)
    {
        // reinit is true only when the chosen model is already the active one. In that case
        // ChangeModel receives false as its second argument.
        bool reinit = model == null ? false : model == Game.Instance.Model;
        Game.Instance.ChangeModel(model, !reinit, true);
    }
}
