using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace Cloud
{
	/// <summary>
	/// One HTTP exchange with the service. The request is JSON: a Get sends it in the query as
	/// data=..., a Post sends it as the body.
	/// </summary>
	public class Send
	{
		public enum Method
		{
			Get,
			Post,
		}

		string m_Url;
		Method m_Method;
		string m_Json;
		float m_Timeout;

		/// <summary> None until a reply came; then the reply's HTTP status. </summary>
		public E_HttpResultCode ResultCode { get; private set; }

		/// <summary> The reply's body when ResultCode is OK, else null. </summary>
		public string Text { get; private set; }

		/// <summary> Why the exchange failed, or null. </summary>
		public string Error { get; private set; }

		public Send(string url, Method method, string json, float timeout)
		{
			m_Url = url;
			m_Method = method;
			m_Json = json;
			m_Timeout = timeout;
			ResultCode = E_HttpResultCode.None;
		}

		public IEnumerator Run()
		{
			WWW www;
			if (m_Method == Method.Post)
			{
				www = new WWW(m_Url, Encoding.UTF8.GetBytes(m_Json));
			}
			else
			{
				www = new WWW(m_Url + "?data=" + Uri.EscapeDataString(m_Json));
			}

			float start = Time.realtimeSinceStartup;
			while (!www.isDone)
			{
				// A request that takes longer than the timeout is dropped; ResultCode stays None.
				if (Time.realtimeSinceStartup - start > m_Timeout)
				{
					Error = "timeout";
					www.Dispose();
					yield break;
				}

				yield return null;
			}

			ResultCode = ReadResultCode(www);
			Error = string.IsNullOrEmpty(www.error) ? null : www.error;
			if (ResultCode == E_HttpResultCode.OK)
			{
				Text = www.text;
			}

			www.Dispose();
		}

		/// <summary>
		/// The status comes from the STATUS header ("HTTP/1.1 403 Forbidden") or else from an error
		/// that starts with a status number ("403 Forbidden"). An error without a number means that no
		/// reply came.
		/// </summary>
		static E_HttpResultCode ReadResultCode(WWW www)
		{
			int code;
			string status;
			if (www.responseHeaders != null && www.responseHeaders.TryGetValue("STATUS", out status))
			{
				string[] parts = status.Split(' ');
				if (parts.Length > 1 && int.TryParse(parts[1], out code))
				{
					return (E_HttpResultCode)code;
				}
			}

			if (string.IsNullOrEmpty(www.error))
			{
				return E_HttpResultCode.OK;
			}

			if (int.TryParse(www.error.Split(' ')[0], out code))
			{
				return (E_HttpResultCode)code;
			}

			return E_HttpResultCode.None;
		}
	}
}
