using System;
using System.IO;
using System.Reflection;

/// <summary>
/// The version and the build date of the game, read from the game's assembly: its version and
/// the time its file was written.
/// </summary>
public class BuildInfo
{
	public sealed class BuildVersion
	{
		private readonly string m_Version;

		public BuildVersion(string version)
		{
			m_Version = version;
		}

		public string Version()
		{
			return m_Version;
		}

		public override string ToString()
		{
			return m_Version;
		}
	}

	public sealed class BuildDate
	{
		private readonly DateTime m_Date;

		public BuildDate(DateTime date)
		{
			m_Date = date;
		}

		public DateTime ToDateTime()
		{
			return m_Date;
		}
	}

	private static BuildInfo m_Instance;

	private readonly BuildVersion m_Version;
	private readonly BuildDate m_Date;

	private BuildInfo()
	{
		Assembly assembly = typeof(BuildInfo).Assembly;
		m_Version = new BuildVersion(assembly.GetName().Version.ToString());
		m_Date = new BuildDate(File.GetLastWriteTimeUtc(assembly.Location));
	}

	public static BuildInfo Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new BuildInfo();
			}
			return m_Instance;
		}
	}

	public static BuildVersion Version
	{
		get { return Instance.m_Version; }
	}

	public static BuildDate Date
	{
		get { return Instance.m_Date; }
	}
}
