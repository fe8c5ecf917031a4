// Stand-in for the namespace of SimpleJSON (a JSON parser), which TelrotroUtils.cs imports without using any of its
// types. A namespace is seen by another assembly only through a type in it, hence this one, which nothing uses.
namespace SimpleJSON {
	internal static class NamespaceMarker {
	}
}
