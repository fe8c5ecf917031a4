using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// In-app purchases through the device's store (Google Play, IAPShopGooglePlay). Init lists the
/// game's products in the store and hands every purchase the store reports to the game's
/// Verifier, which checks it with the backend; a purchase counts only once the Verifier accepts
/// it. Buy runs the store's purchase flow, Restore hands the owned purchases to the Verifier again.
/// </summary>
public static class IAP
{
	public enum E_Init
	{
		SUCCESS,
		FAIL
	}

	public enum E_Buy
	{
		SUCCESS,
		FAIL,
		CANCEL,
		DEFERRED
	}

	/// <summary>
	/// The Verifier's answer: FAIL means the check could not be made (try again later), FAILED that
	/// the backend refused the purchase.
	/// </summary>
	public enum E_ProcessingState
	{
		SUCCESS,
		FAIL,
		FAILED
	}

	public interface Verifier
	{
		void Process(Transaction txn, Action<E_ProcessingState> callback);
	}

	/// <summary>
	/// A product of the store. The game sets Id and Type; the store fills in the price.
	/// </summary>
	public class Product
	{
		public enum E_Type
		{
			CONSUMABLE,
			NON_CONSUMABLE
		}

		public string Id { get; set; }
		public E_Type Type { get; set; }
		public float Price { get; internal set; }
		public string FormattedPrice { get; internal set; }
	}

	/// <summary>
	/// One purchase: the store's order id and the product bought. Kept in the save as JSON.
	/// </summary>
	public class Transaction
	{
		public string Id;
		public string ProductId;
	}

	private static IAPShopGooglePlay m_Shop = new IAPShopGooglePlay();
	private static Verifier m_Verifier;
	private static Product[] m_AvailableProducts = new Product[0];

	public static bool IsReady { get; private set; }

	/// <summary>
	/// The game's products that the store sells, with their prices; empty until Init succeeds.
	/// </summary>
	public static IEnumerable<Product> AvailableProducts
	{
		get { return m_AvailableProducts; }
	}

	public static void Init(Product[] products, Verifier verifier, Action<E_Init> callback)
	{
		m_Verifier = verifier;
		IsReady = false;

		m_Shop.Init(products, delegate(bool success, Product[] available, Transaction[] owned) {

			if (!success)
			{
				callback(E_Init.FAIL);
				return;
			}

			m_AvailableProducts = available;
			IsReady = true;

			// Purchases the store already holds (made earlier or on another device) are
			// verified as they come.
			ProcessTransactions(owned, null);

			callback(E_Init.SUCCESS);
		});
	}

	public static void Buy(Product product, Action<E_Buy> callback)
	{
		if (!IsReady || product == null)
		{
			callback(E_Buy.FAIL);
			return;
		}

		m_Shop.Buy(product, delegate(E_Buy result, Transaction txn) {

			if (E_Buy.SUCCESS != result)
			{
				callback(result);
				return;
			}

			// Paid for, but bought only once the backend has accepted it.
			m_Verifier.Process(txn, delegate(E_ProcessingState state) {
				callback(E_ProcessingState.SUCCESS == state ? E_Buy.SUCCESS : E_Buy.FAIL);
			});
		});
	}

	/// <summary>
	/// Hands every purchase the store holds to the Verifier again; the callback tells whether the
	/// store could be asked.
	/// </summary>
	public static void Restore(Action<bool> callback)
	{
		if (!IsReady)
		{
			callback(false);
			return;
		}

		m_Shop.Restore(delegate(bool success, Transaction[] owned) {

			if (!success)
			{
				callback(false);
				return;
			}

			ProcessTransactions(owned, callback);
		});
	}

	private static void ProcessTransactions(Transaction[] transactions, Action<bool> done)
	{
		int pending = transactions.Length;
		if (0 == pending)
		{
			if (null != done)
				done(true);
			return;
		}

		foreach (var txn in transactions)
		{
			m_Verifier.Process(txn, delegate(E_ProcessingState state) {
				if (0 == --pending && null != done)
					done(true);
			});
		}
	}
}
