// Stand-in for the DeltaDNA Unity SDK's EventBuilder (v3.1.3): the parameters of one event; written from the game's
// callers. A parameter added again replaces the earlier value.
using System.Collections.Generic;

namespace DeltaDNA {
	public class EventBuilder {
		readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();

		public EventBuilder AddParam(string key, object value) {
			m_Params[key] = value;
			return this;
		}

		// A copy: changing it leaves the builder as it was.
		public Dictionary<string, object> ToDictionary() {
			return new Dictionary<string, object>(m_Params);
		}
	}
}
