/*
 * Achievement popup view: showing sets the caption, restarts a visibility timer, activates the
 * object and plays its animation. Each update adds the frame time and deactivates the object once
 * more than one second has passed and the animation has finished.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Gui/View/GuiViewPopUpAchievement")]
public class GuiViewPopUpAchievement : GuiViewTextBox
{
	private GuiBehaviourAnimation m_GuiBehavAnim = null;
	private float m_VisibleTime = 0.0f;
	private bool m_Initialized = false;
	
	// ---------------------------------------------------------------
	// INTERFACE
	// ---------------------------------------------------------------
	
	public void ShowPopUpAchievement(string txt)
	{
		Caption.Text = txt;
		m_VisibleTime = 0.0f;
		gameObject.SetActive(true);
		// Relies on OnInitialize having fetched the animation component.
		m_GuiBehavAnim.Play();
	}
	
	public void ShowPopUpAchievement(int txtID)
	{
		Caption.TextID = txtID;
		m_VisibleTime = 0.0f;
		gameObject.SetActive(true);
		m_GuiBehavAnim.Play();
	}
	
	public void HidePopUpAchievement()
	{
		// Before initialization, or after deinitialization, hiding is ignored.
		if( false == m_Initialized )
		{
			return;
		}
		m_GuiBehavAnim.Stop();
		gameObject.SetActive(false);
	}

	// ---------------------------------------------------------------

	protected override void OnInitialize()
	{
		base.OnInitialize();

		m_GuiBehavAnim = GetComponent<GuiBehaviourAnimation>();
		InputOpacity = E_InputOpacity.Transparent;
		ResetStates();
		
		m_Initialized = true;
	}
	
	// ---------------------------------------------------------------
	
	protected override void OnDeinitialize()
	{
		m_Initialized = false;		
		base.OnDeinitialize();
	}

	protected override void OnHidden()
	{
		ResetStates();
		base.OnHidden();
	}

	protected override void OnVisible()
	{
		base.OnVisible();
		// A text id below 1 together with empty text means there is nothing to show.
		if((Caption.TextID < 1) && string.IsNullOrEmpty(Caption.Text))
		{
			HidePopUpAchievement();
		}
	}	
	
	protected override void OnUpdate()
	{
		m_VisibleTime += Time.deltaTime;

		// Example: at 1.2 s with the animation still running, the popup stays; it closes on the
		// first update where both conditions hold.
		if( (m_VisibleTime > 1.0f) && m_GuiBehavAnim.IsComplete )
		{
			gameObject.SetActive(false);
		}
	}
	
	private void ResetStates()
	{
		m_VisibleTime = 0;
		Caption.TextID = 0;
		Caption.Text = string.Empty;
	}	
	
	private IEnumerator Hide( float time )
	{
		yield return new WaitForSeconds(time);
		Close();
    }
}
