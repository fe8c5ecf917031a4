/// <summary>
/// Takes over the touch events of a drag scroller (GuiDragScroller) to drag items out of its list.
/// It reads GuiEvent.Current and marks it Used while it drags.
/// </summary>
public interface IDragController
{
	void HandleEvent();
}
