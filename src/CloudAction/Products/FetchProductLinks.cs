/*
 * Asks the cloud for download links tied to a completed in-app purchase and stores them as
 * RemoteResource entries. The constructor turns the transaction into receipt-and-signature JSON
 * plus a serialized analytics event. HttpData sends those fields, and OnSuccess fills Resources
 * from the reply.
 */
using System;
using System.Collections.Generic;
using CloudTasks;
using LitJson;
using UnityEngine;

namespace CloudAction.Products
{
	public class FetchProductLinks : CloudAction.Simple
	{
		public class RemoteResource
		{
			public string Url{ get; set; }
			public string PackageName{ get; set; }
			public DateTime ValidUntil { get; set; }

			public RemoteResource() {}
		}

		public List<RemoteResource> Resources { get; private set; }

		private string ShopId { get; set; }
		private string PurchaseData { get; set; }
		private string DeviceId { get; set; }
		private string DdnaEvent { get; set; }

		private string Password { get; set; }

		protected override object HttpData
		{
			get
			{
				return CloudRequest.Products.FetchProductLinks( ShopId, PurchaseData, DeviceId, DdnaEvent, Password);
			}
		}

		public FetchProductLinks( IAP.Transaction transaction, string deviceId, Analytics.TransactionEvent analEvent, float timeout = -1, int maxSendTimes = 5 ) : base( timeout, maxSendTimes )
		{
			ShopId = "GooglePlay";
			// The transaction is expected to be a Google Play one, and its native receipt and
			// signature are paired and serialized to JSON as the purchase data sent to the server.
			var googleTrans = transaction as IAPShopGooglePlay.GooglePlayTransaction;
			MFGooglePlayBillingTransactionV3 mfTrans = googleTrans.Native;
			var purchaseData = new mu<string, string>( mfTrans.Receipt, mfTrans.Signature );
			PurchaseData = JsonMapper.ToJson( purchaseData );
			DeviceId = deviceId;
			// The analytics event travels as a string produced by
			// Analytics.DeltaDNA.SerializeTransaction alongside the purchase data.
			DdnaEvent = Analytics.DeltaDNA.SerializeTransaction( analEvent, false );
		}

		protected override void OnSuccess()
		{
			base.OnSuccess();
			// Resources stays null, not empty, when the reply has no resources key.
			Resources = ResultData.HasValue( "resources" ) ? ResultData[ "resources" ].GetValue<List<RemoteResource>>() : null;
		}
	}
}
