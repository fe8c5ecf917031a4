using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Sends events to the Upsight (Kontagent) REST API: one GET request per message,
/// SERVER/API_KEY/MESSAGE_TYPE/?s=USER&amp;..., to the live or (with Test) the test server. The
/// requests are not waited for and their answers are not read: a failed one is lost.
/// </summary>
public abstract class Analytics_UpsightBase
{
	/// <summary>
	/// KeepMeAlive is called every fixed step; a page request goes out at most this often.
	/// </summary>
	private const float KEEP_ALIVE_INTERVAL = 30.0f;

	private string m_ServerUrl;
	private string m_TestServerUrl;
	private string m_ApiKey;

	private float m_NextKeepAliveTime = 0.0f;
	private string m_SentCountryCode;

	public bool Test { get; set; }

	protected Analytics_UpsightBase(string serverUrl, string testServerUrl, string apiKey)
	{
		m_ServerUrl = serverUrl;
		m_TestServerUrl = testServerUrl;
		m_ApiKey = apiKey;
	}

	/// <summary>
	/// A custom event ("evt"): name, three subtype labels, a value and a level. Null labels are
	/// left out.
	/// </summary>
	public void SendEvent(string name, ulong userId, string st1, string st2, string st3, int value, int level)
	{
		Send("evt", userId, "n", name, "st1", st1, "st2", st2, "st3", st3, "v", value.ToString(), "l", level.ToString());
	}

	/// <summary>
	/// The install ("apa") and the user's country ("cpu"). The push registration id (Analytics
	/// passes an empty one) is not sent.
	/// </summary>
	public void SendInit(ulong userId, string registrationId, string countryCode)
	{
		Send("apa", userId);
		SendCountry(userId, countryCode);
	}

	/// <summary>
	/// A page request ("pgr") that keeps the session alive, at most once per KEEP_ALIVE_INTERVAL
	/// seconds; a country that changed since it was last sent goes along.
	/// </summary>
	public void KeepMeAlive(ulong userId, string countryCode)
	{
		if (Time.realtimeSinceStartup < m_NextKeepAliveTime)
			return;
		m_NextKeepAliveTime = Time.realtimeSinceStartup + KEEP_ALIVE_INTERVAL;

		Send("pgr", userId, "ts", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
		if (countryCode != m_SentCountryCode)
			SendCountry(userId, countryCode);
	}

	private void SendCountry(ulong userId, string countryCode)
	{
		m_SentCountryCode = countryCode;
		Send("cpu", userId, "lc", countryCode);
	}

	/// <summary>
	/// Builds the request from pairs of parameter names and values.
	/// </summary>
	private void Send(string messageType, ulong userId, params string[] parameters)
	{
		StringBuilder url = new StringBuilder(Test ? m_TestServerUrl : m_ServerUrl);
		url.Append(m_ApiKey).Append('/').Append(messageType).Append("/?s=").Append(userId);
		for (int i = 0; i + 1 < parameters.Length; i += 2)
		{
			if (parameters[i + 1] == null)
				continue;
			url.Append('&').Append(parameters[i]).Append('=').Append(Uri.EscapeDataString(parameters[i + 1]));
		}

		new WWW(url.ToString());
	}
}
