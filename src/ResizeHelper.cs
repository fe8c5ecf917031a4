using UnityEngine;

/// <summary>
/// The book's resize button: the same square mesh as the close button, at the book's top right
/// corner, built to the book's size. The book moves it and draws it with its own matrices.
/// </summary>
public class ResizeHelper : CloseBook
{
	public void InitResizeHelper(Bounds inBookBounds)
	{
		InitCloseBook(inBookBounds);
	}
}
