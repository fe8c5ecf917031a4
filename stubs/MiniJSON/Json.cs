// Stand-in for MiniJSON (MiniJSON.Json, the small JSON serializer shipped with the DeltaDNA SDK): written from the
// game's callers. Serialize hands on to LitJson.
using LitJson;

namespace MiniJSON {
	public static class Json {
		public static string Serialize(object obj) {
			return JsonMapper.ToJson(obj);
		}
	}
}
