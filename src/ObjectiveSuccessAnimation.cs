/*
 * Plays a timed fade-in, pulse, hold and fade-out on one GUI widget. The constructor turns four
 * durations into cumulative phase boundaries, and Start makes the widget visible at alpha 0 and
 * starts the timer at 0. Update must be called every frame with the elapsed time and picks the
 * phase from the timer. A timer of -1 means idle, which IsActive reports, and the last phase hides
 * the widget and returns the timer to -1.
 */
using UnityEngine;

public class ObjectiveSuccessAnimation
{
	GuiDisplayObject m_Widget;
	float m_Timer;
	
	private ObjectiveSuccessAnimation() {}
	
	public ObjectiveSuccessAnimation( GuiDisplayObject widget, float fadeInDuration, float pulseDuration, float holdDuration, float fadeOutDuration, float fadeInScale, float pulseScale )
	{
		FADE_IN_DURATION	= fadeInDuration;
		PULSE_DURATION		= pulseDuration;
		HOLD_DURATION		= holdDuration;
		FADE_OUT_DURATION	= fadeOutDuration;
		
		FADE_IN_SCALE		= fadeInScale;
		PULSE_SCALE			= pulseScale;
		
		// Boundaries add up the durations; for example 0.2, 0.4, 1 and 0.3 give a pulse start of
		// 0.2, a hold start of 0.6, a fade-out start of 1.6 and an end of 1.9.
		PULSE_START			= FADE_IN_DURATION;
		HOLD_START			= PULSE_START + PULSE_DURATION;
		FADE_OUT_START		= HOLD_START + HOLD_DURATION;
		FADE_OUT_END		= FADE_OUT_START + FADE_OUT_DURATION;
		
		m_Timer = -1.0f;
		m_Widget = widget;
		
		m_Widget.FadeAlpha = 0.0f;
		m_Widget.IsVisible = false;
	}

	float FADE_IN_SCALE;
	float PULSE_SCALE;
	float FADE_IN_DURATION;
	float PULSE_START;
	float PULSE_DURATION;
	float HOLD_START;
	float HOLD_DURATION;
	float FADE_OUT_START;
	float FADE_OUT_DURATION;
	float FADE_OUT_END;

	public void Start()
	{
		m_Widget.FadeAlpha = 0.0f;
		m_Widget.IsVisible = true;
		m_Widget.GuiTransform.LocalScale = new Vector2(FADE_IN_SCALE, FADE_IN_SCALE);
		m_Timer = 0.0f;
	}
	
	public bool IsActive()
	{
		return m_Timer >= 0.0f;
	}
	
	public void Update(float deltaTime)
	{
		if( m_Timer >= 0.0f )
		{
			m_Timer += deltaTime;
			
			if( m_Timer < PULSE_START )
			{
				float alpha	= Sinerp(m_Timer / FADE_IN_DURATION);
				m_Widget.FadeAlpha	= alpha;
				
				// Scale blends from FADE_IN_SCALE toward 1 as alpha rises; an alpha of 0.5 with
				// FADE_IN_SCALE 2 gives 1.5.
				float scale = alpha + FADE_IN_SCALE * (1.0f - alpha);
				m_Widget.GuiTransform.LocalScale = new Vector2(scale, scale);
			}
			else if( m_Timer < HOLD_START )
			{
				m_Widget.FadeAlpha = 1.0f;
				
				float val 	= m_Timer - PULSE_START;
				val 		/= PULSE_DURATION;
				
				// Builds a triangle wave: val goes 0 to 1 over the first half and back to 0, so
				// the scale peaks at 1 + PULSE_SCALE at the midpoint; for example 0.75 becomes
				// 0.5, then about 0.707.
				if(val > 0.5f)
					val = 2.0f - 2 * val;
				else
					val *= 2;
				
				val = Sinerp(val);
				
				float scale = 1 + val * PULSE_SCALE;
				m_Widget.GuiTransform.LocalScale = new Vector2(scale, scale);
			}
			else if( m_Timer < FADE_OUT_START )
			{
				m_Widget.GuiTransform.LocalScale = Vector2.one;
			}
			else if( m_Timer < FADE_OUT_END )
			{
				float val	= m_Timer - FADE_OUT_START;
				float alpha	= Sinerp(val / FADE_OUT_DURATION);
				m_Widget.FadeAlpha	= 1.0f - alpha;
			}
			else
			{
				m_Widget.FadeAlpha 	= 0.0f;
				m_Widget.IsVisible 	= false;
				m_Timer 			= -1.0f;
			}
		}
	}

	/// <summary>
	/// Maps 0..1 onto a quarter sine wave, so the easing starts fast and ends slowly; an input of 1
	/// gives 1.
	/// </summary>
	private float Sinerp(float val01)
	{
		return Mathf.Sin( 0.5f * Mathf.PI * val01);
	}
}
