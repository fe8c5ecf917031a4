/*
 * Fetches one kind of translation text from the cloud. The request sends the kind and the CRC held
 * locally. On success, the reply's CRC replaces the stored one and its Texts object becomes an
 * array of indexed records.
 */
using System;
using LitJson;

namespace CloudAction.Translations
{
	public class Download : Simple
	{
		// properties.

		public readonly string Kind;
		public long CRC { get; private set; }
		public TextDatabase.Record[] Records { get; private set; }


		// methods.

		public Download(string kind, long crc, float timeout = -1f, int maxSendTimes = 5)
		:	base(timeout, maxSendTimes)
		{
			Kind = kind;
			CRC = crc;
		}

		protected override object HttpData	// override.
		{
			get
			{
				return CloudRequest.Translations.GetTranslation(Kind, CRC);
			}
		}

		protected override void OnSuccess()	// override.
		{
			this.CRC = (long)ResultData.TryGet("CRC", JsonType.Long);

			// Records
			var jsonRecords = ResultData.HasValue("Texts") ? ResultData["Texts"] : null;
			// Without Texts, Records keeps whatever it held before.
			if (jsonRecords != null)
			{
				this.Records = new TextDatabase.Record[jsonRecords.Count];

				int i = 0;
				// Each key is parsed as the index and its value cast to text, so "12": "Hi"
				// becomes Index 12, Text Hi; a non-numeric key makes int.Parse throw.
				foreach(System.Collections.Generic.KeyValuePair<string, JsonData> jsonRecord in jsonRecords)
				{
					this.Records[i] = new TextDatabase.Record()
					{
						Index = int.Parse(jsonRecord.Key),
						Text = (string)jsonRecord.Value
					};

					++i;
				}
			}
		}
	}
}
