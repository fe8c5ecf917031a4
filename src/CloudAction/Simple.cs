using System;
using System.Collections;
using LitJson;
using UnityEngine;

namespace CloudAction
{
	/// <summary>
	/// One command to the cloud. HttpData is the request, sent as JSON to the command's URL with the
	/// method it names; the JSON reply fills ResultData and then OnSuccess reads it. When no reply
	/// comes (no connection, a timeout) or the server fails (5xx), the request is sent again, up to
	/// maxSendTimes sends in all; a refusal (4xx) is final.
	/// </summary>
	public abstract class Simple : Base
	{
		const float DEFAULT_TIMEOUT = 20.0f;
		const float RESEND_DELAY = 1.0f;

		float m_Timeout;
		int m_MaxSendTimes;
		int m_SendCount;

		/// <summary> The request: an object with command, productID, appVersion, method and the command's values. </summary>
		protected abstract object HttpData { get; }

		/// <summary> The reply of the last send, or null. </summary>
		protected JsonData ResultData { get; private set; }

		/// <summary> The HTTP status of the last reply; None when no reply came. </summary>
		public Cloud.E_HttpResultCode ResultCode { get; private set; }


		/// <param name="timeout">seconds to wait for each reply; a negative value means the default</param>
		/// <param name="maxSendTimes">how many times the request may be sent</param>
		protected Simple(float timeout, int maxSendTimes)
		{
			m_Timeout = timeout < 0 ? DEFAULT_TIMEOUT : timeout;
			m_MaxSendTimes = maxSendTimes;
		}

		/// <summary> Called when a good reply is in ResultData. </summary>
		protected virtual void OnSuccess()
		{
		}

		internal override IEnumerator Process()
		{
			IsSuccess = false;
			ResultData = null;
			ResultCode = Cloud.E_HttpResultCode.None;
			m_SendCount = 0;

			string json = JsonMapper.ToJson(HttpData);
			JsonData request = JsonMapper.ToObject(json);
			string command = (string)request["command"];
			Cloud.Send.Method method = (Cloud.Send.Method)(int)request["method"];

			while (m_SendCount < m_MaxSendTimes)
			{
				if (m_SendCount > 0)
				{
					yield return new WaitForSeconds(RESEND_DELAY);
				}

				++m_SendCount;

				Cloud.Send send = new Cloud.Send(CloudActionManager.Service.GetUrl(command), method, json, m_Timeout);
				yield return Coroutines.Start(send.Run(), true);

				ResultCode = send.ResultCode;

				if (ResultCode == Cloud.E_HttpResultCode.OK)
				{
					Succeed(command, send.Text);
					yield break;
				}

				// The server answered and refused the request: sending it again gives the same answer.
				if (ResultCode != Cloud.E_HttpResultCode.None && (int)ResultCode < 500)
				{
					yield break;
				}
			}
		}

		/// <summary> A reply that can't be read, or that OnSuccess can't use, fails the action. </summary>
		void Succeed(string command, string text)
		{
			try
			{
				ResultData = JsonMapper.ToObject(text);
				OnSuccess();
				IsSuccess = true;
			}
			catch (Exception e)
			{
				Debug.LogError("Cloud command " + command + ": bad reply: " + e.Message);
			}
		}
	}
}
