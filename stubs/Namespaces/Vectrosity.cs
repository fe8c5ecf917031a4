// Stand-in for the namespace of Vectrosity (a line-drawing plugin), which DragGroup.cs imports without using any of its
// types. A namespace is seen by another assembly only through a type in it, hence this one, which nothing uses.
namespace Vectrosity {
	internal static class NamespaceMarker {
	}
}
