using UnityEngine;

/// <summary>
/// One paint as an entry of the paints list. The catalogue entry of a paint has no use mask; a
/// "used" copy of the same paint (listed under Recent) carries the mask of what uses it, so the two
/// are different entries.
/// </summary>
public class ItemPaint
{
	[System.Flags]
	public enum UseMask
	{
		None = 0,
		Paint = 1,
		Sticker = 2
	}

	private Paint m_Paint;

	public ItemPaint(Paint paint)
	{
		m_Paint = paint;
		useMask = UseMask.None;
		showSeparator = false;
	}

	public Paint paint { get { return m_Paint; } }

	public Color color { get { return m_Paint.color; } }

	public string name { get { return m_Paint.name; } }

	/// <summary>
	/// Set on the first paint of a category, to draw a separator above it.
	/// </summary>
	public bool showSeparator { get; set; }

	public UseMask useMask { get; set; }

	/// <summary>
	/// The entry holds no resource of its own (the renderer only tints its image with the colour),
	/// so there is nothing to free; the paint itself belongs to the scene.
	/// </summary>
	public void Destroy()
	{
	}

	/// <summary>
	/// Equal entries show the same paint for the same use, so ContainersUtils.AddUnique refuses a
	/// second catalogue entry of a paint while its used copy stays apart.
	/// </summary>
	public override bool Equals(object obj)
	{
		ItemPaint other = obj as ItemPaint;
		if (other == null)
		{
			return false;
		}
		return other.m_Paint == m_Paint && other.useMask == useMask;
	}

	public override int GetHashCode()
	{
		return (m_Paint != null ? m_Paint.GetHashCode() : 0) ^ (int)useMask;
	}
}
