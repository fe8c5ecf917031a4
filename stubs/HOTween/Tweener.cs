// Stand-in for HOTween v1's Tweener (Holoville.HOTween): one float property or field of an object eased from the value
// it has when the tween starts to the end value; written from the game's callers.
using System;
using System.Reflection;

namespace Holoville.HOTween {
	public class Tweener : ABSTweenComponent {
		readonly object m_Target;
		readonly PropertyInfo m_Property;
		readonly FieldInfo m_Field;
		readonly float m_End;
		readonly float m_Duration;
		readonly EaseType m_EaseType;
		float m_Start;
		bool m_Started;

		internal Tweener(object target, float duration, string propertyName, object endValue, EaseType easeType) {
			m_Target = target;
			m_Property = target.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
			if (m_Property == null) m_Field = target.GetType().GetField(propertyName, BindingFlags.Public | BindingFlags.Instance);
			m_End = Convert.ToSingle(endValue);
			m_Duration = duration;
			m_EaseType = easeType;
		}

		internal override float Duration { get { return m_Duration; } }

		internal override void Goto(float time) {
			if (!m_Started) {
				m_Start = Convert.ToSingle(m_Property != null ? m_Property.GetValue(m_Target) : m_Field.GetValue(m_Target));
				m_Started = true;
			}
			float value = Ease.Apply(m_EaseType, Math.Min(Math.Max(time, 0f), m_Duration), m_Start, m_End - m_Start, m_Duration);
			if (m_Property != null) m_Property.SetValue(m_Target, value);
			else m_Field.SetValue(m_Target, value);
		}
	}
}
