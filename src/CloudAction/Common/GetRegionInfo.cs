using UnityEngine;
using LitJson;
using CloudTasks;

namespace CloudAction.Common
{
    public class GetRegionInfo : CloudAction.Simple
    {
        public string CoutryCode { get; private set; }

        protected override object HttpData
        {
            get
            {
                return CloudRequest.Common.RegionInfo();
            }
        }

        /// <summary>
        /// construct a region info fetch request
        /// </summary>
        /// <param name="timeout">default (-1) means use the default timeout for this request type</param>
        public GetRegionInfo(float timeout = -1) : base(timeout, 5)
        {
            // Stays "ZZ" when the request fails or the response has no country.
            CoutryCode = "ZZ";
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();

            if (ResultData.HasValue("country"))
            {
                CoutryCode = (string)ResultData["country"];
            }
        }
    }
}
