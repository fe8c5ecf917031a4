// Stand-in for the namespace of SmoothMoves (a 2D bone animation plugin), which GuiStickerCategories.cs imports without
// using any of its types. A namespace is seen by another assembly only through a type in it, hence this one, which
// nothing uses.
namespace SmoothMoves {
	internal static class NamespaceMarker {
	}
}
