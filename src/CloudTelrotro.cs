using UnityEngine;
using System.Collections;
using Cloud;

/// <summary>
/// <para> CloudTelrotro 입니다.</para>
/// <para> Config, Service 를 선언합니다.</para>
/// </summary>
public class CloudTelrotro 
{
	// properties.

	/// <summary> Cloud.Config </summary>
	public static ConfigTelrotro Config {get; private set;}

	/// <summary> Cloud.Service </summary>
	public static Service Service {get; private set;}


	// methods.

	public static void Init()
	{
		// Config and Service are created only once; later calls reuse them.
		if (null == Config)
		{
			Config = new ConfigTelrotro();
			Service = new Service(Config);
		}

		// Outside play mode only Config and Service are set up.
		if (true == Application.isPlaying)
		{
			Coroutines.Start(InitWithProxy());
		} 
	}

	private static IEnumerator InitWithProxy()
	{
		yield break;
	} 
}
