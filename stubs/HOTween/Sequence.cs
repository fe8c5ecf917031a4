// Stand-in for HOTween v1's Sequence (Holoville.HOTween): tweens played one after another once Play is called; written
// from the game's callers. Append takes a running tween over and returns the sequence's new duration; the OnComplete
// callback runs when the last one ends. Kill stops it for good, without the callback.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween {
	public class Sequence : ABSTweenComponent {
		class Item {
			public float Start;
			public ABSTweenComponent Component;
			public bool Done;
		}

		readonly List<Item> m_Items = new List<Item>();
		float m_Duration;
		bool m_Killed;
		TweenDelegate.TweenCallback m_OnComplete;

		public bool autoKillOnComplete { get; set; }

		internal override float Duration { get { return m_Duration; } }

		public float Append(IHOTweenComponent component) {
			ABSTweenComponent tween = (ABSTweenComponent)component;
			HOTween.Stop(tween);
			m_Items.Add(new Item { Start = m_Duration, Component = tween });
			m_Duration += tween.Duration;
			return m_Duration;
		}

		public void ApplyCallback(CallbackType callbackType, TweenDelegate.TweenCallback callback) {
			if (callbackType == CallbackType.OnComplete) m_OnComplete = callback;
		}

		public void Play() {
			if (!m_Killed) HOTween.Run(this);
		}

		public void Kill() {
			m_Killed = true;
			HOTween.Stop(this);
		}

		// A tween is first touched when its turn comes, so it starts from the value left by the ones before it.
		internal override void Goto(float time) {
			foreach (Item item in m_Items) {
				if (item.Done || time < item.Start) continue;
				item.Component.Goto(time - item.Start);
				item.Done = time >= item.Start + item.Component.Duration;
			}
		}

		internal override void OnComplete() {
			if (autoKillOnComplete) m_Killed = true;
			if (m_OnComplete != null) m_OnComplete();
		}
	}
}
