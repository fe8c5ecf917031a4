using System;
using System.IO;
using UnityEngine;

namespace ellelia
{
	/// <summary>
	/// While registered, every error and exception that the engine logs is appended, with its
	/// stack trace, to exceptions.log in the persistent data folder.
	/// </summary>
	public static class ExceptionLogger
	{
		private const string FILE_NAME = "exceptions.log";

		public static void Register()
		{
			Application.RegisterLogCallback(HandleLog);
		}

		public static void Unregister()
		{
			Application.RegisterLogCallback(null);
		}

		private static void HandleLog(string condition, string stackTrace, LogType type)
		{
			if (type != LogType.Error && type != LogType.Exception && type != LogType.Assert)
			{
				return;
			}

			string entry = string.Format("{0:u} {1}: {2}{3}{4}{3}", DateTime.UtcNow, type, condition, Environment.NewLine, stackTrace);
			File.AppendAllText(Path.Combine(Application.persistentDataPath, FILE_NAME), entry);
		}
	}
}
