using System;
using UnityEngine;
using LitJson;
using CloudTasks;

namespace CloudAction.Settings
{
    public class Fetch : CloudAction.Simple
    {
        public int CachedVersion { get; private set; }

        public int Version { get; private set; }

        public GenericSettings Generic { get; private set; }

        protected override object HttpData
        {
            get
            {
                return CloudRequest.Settings.GetSettings(CachedVersion, null);
            }
        }

        /// <summary>
        /// construct a settings fetch request
        /// </summary>
        /// <param name="cachedVersion">The caller's current settings version</param>
        /// <param name="timeout">default (-1) means use the default timeout for this request type</param>
        public Fetch(int cachedVersion, float timeout = -1, int maxSendTimes = 5) : base(timeout, maxSendTimes)
        {
            CachedVersion = cachedVersion;
        }

        /// <summary>
        /// Generic is set only when the version differs from the cached one, and is null when the
        /// response has no Settings entry.
        /// </summary>
        protected override void OnSuccess()
        {
            base.OnSuccess();

            Version = (int)ResultData["Version"];

            if (Version != CachedVersion)
            {
                Generic = ResultData.HasValue("Settings") ? ResultData["Settings"].GetValue<GenericSettings>() : null;
            }
        }
    }
}
