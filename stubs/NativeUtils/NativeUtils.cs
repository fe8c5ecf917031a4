// Stand-in for the studio's native Android utilities plugin (NativeUtils): the free space of the
// storage that holds the game's data, here the drive of the data folder.
using System.IO;
using UnityEngine;

public static class NativeUtils
{
	/// <summary> Free bytes on the storage of the game's data folder. </summary>
	public static long GetFreeDiskspace()
	{
		return new DriveInfo(Path.GetFullPath(Application.persistentDataPath)).AvailableFreeSpace;
	}
}
