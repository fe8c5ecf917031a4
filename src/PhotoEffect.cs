/// <summary>
/// Ids of the photo effects and frames that the code asks for by id.
/// </summary>
public static class PhotoEffect
{
	public enum IDs
	{
		/// <summary>
		/// The frame drawn on every photo-studio shot: a PhotoBorderBase of the editor with this
		/// m_Id.
		/// </summary>
		PSBorder = 100
	}
}
