/*
 * Requests the product index from the cloud, sending the version the caller already holds, and
 * exposes the reply as typed properties. HttpData builds the request from CachedVersion. OnSuccess
 * reads the reply from ResultData into the properties, so they stay at their defaults until
 * OnSuccess has run. When the server's Version equals CachedVersion, only Version is filled and
 * the content properties keep their defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using CloudTasks;

namespace CloudAction.ProductIndex
{
	public class Fetch : CloudAction.Simple
	{
        public int CachedVersion { get; private set; }

        public int Version { get; private set; }

		public int CompatibleRevMin { get; private set; }

        public int CompatibleRevMax { get; private set; }

		public List<BargainInfo> BargainInfo { get; private set; }

		public List<ModelInfo> ModelInfo { get; private set; }

		public List<StickerInfo> StickerInfo { get; private set; }

        public List<PaintInfo> PaintInfo { get; private set; }

		protected override object HttpData
        {
            get
            {
                return CloudRequest.ProductIndex.GetProductIndex(CachedVersion, null);
            }
        }

        /// <summary>
        /// construct a product index fetch request
        /// </summary>
        /// <param name="cachedVersion">The caller's current product index version</param>
        /// <param name="timeout">default (-1) means use the default timeout for this request type</param>
        public Fetch(int cachedVersion, float timeout = -1, int maxSendTimes = 5) : base(timeout, maxSendTimes)
        {
            CachedVersion = cachedVersion;
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();

            // Version is read before anything else because it decides whether the rest of the
            // reply is parsed at all.
            Version = (int)ResultData["Version"];

            // Example: CachedVersion 7 with a reply Version of 7 leaves the revision range at 0
            // and all four lists null, while a reply Version of 8 fills them from the reply.
            if (Version != CachedVersion)
            {
                CompatibleRevMin = (int)ResultData["CompatibleRevMin"];
                CompatibleRevMax = (int)ResultData["CompatibleRevMax"];
                // Each list is optional in the reply, and a missing key gives null rather than an
                // empty list, so consumers must handle null.
                BargainInfo = ResultData.HasValue("BargainInfo") ? ResultData["BargainInfo"].GetValue<List<BargainInfo>>() : null;
                ModelInfo = ResultData.HasValue("ModelInfo") ? ResultData["ModelInfo"].GetValue<List<ModelInfo>>() : null;
                StickerInfo = ResultData.HasValue("StickerInfo") ? ResultData["StickerInfo"].GetValue<List<StickerInfo>>() : null;
                PaintInfo = ResultData.HasValue("PaintInfo") ? ResultData["PaintInfo"].GetValue<List<PaintInfo>>() : null;
            }
        }
	}
}
