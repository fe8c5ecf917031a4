public static class MiscUtils
{
	/// <summary>
	/// One shared generator, so picks made in quick succession do not repeat a seed.
	/// </summary>
	public static readonly System.Random SysRandom = new System.Random();
}
