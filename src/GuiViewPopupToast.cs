/*
 * A transient message popup. ShowToast sets the text and plays the animation, and OnUpdate hides
 * the toast once more than one second has passed and the animation has completed. m_Initialized
 * makes every call a no-op outside the initialize–deinitialize span. The timer is reset only when
 * the toast hides, so showing again while visible keeps the elapsed time.
 */
using UnityEngine;

public class GuiViewPopupToast : GuiViewTextBox
{
	private GuiBehaviourAnimation m_GuiBehavAnim;
	private float m_VisibleTime;
	private bool m_Initialized;

	public void ShowToast(string txt)
	{
		if(!m_Initialized) return;
		
		this.Text.Text = txt;
		gameObject.SetActive(true);
		m_GuiBehavAnim.Play();
	}

	public void ShowToast(int txtID)
	{
		if(!m_Initialized) return;

		this.Text.TextID = txtID;
		gameObject.SetActive(true);
		m_GuiBehavAnim.Play();
	}

	public void HideToast()
	{
		if(!m_Initialized) return;

		m_GuiBehavAnim.Stop();
		ResetStates();
		this.gameObject.SetActive(false);
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();

		m_GuiBehavAnim = gameObject.GetComponent<GuiBehaviourAnimation>();
		InputOpacity = E_InputOpacity.Transparent;

		ResetStates();
		m_Initialized = true;
	}

	protected override void OnDeinitialize()
	{
		m_Initialized = false;
		base.OnDeinitialize();
	}
	
	protected override void OnVisible()
	{
		base.OnVisible();
		// A toast made visible with neither a text ID nor text hides itself at once.
		if(Text.TextID < 1 && string.IsNullOrEmpty(Text.Text)) {
			this.HideToast();
		}
	}

	protected override void OnUpdate()
	{
		m_VisibleTime += Time.deltaTime;
		if(m_VisibleTime > 1f && m_GuiBehavAnim.IsComplete) {
			this.HideToast();
		}
	}

	private void ResetStates() {
		m_VisibleTime = 0.0f;
		this.Text.TextID = 0;
		this.Text.Text = string.Empty;
	}
}
