// Stand-in for the Android in-app billing plug-in. Connecting succeeds; product details list the
// owned purchases; a purchase is unpaid unless a test sets testApproves; consuming an owned
// product removes it. Every result arrives on a later frame.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public class GooglePurchaseTemplate
{
	public string SKU;
}

public class BillingResult
{
	public bool IsSuccess { get; private set; }

	public GooglePurchaseTemplate purchase { get; private set; }

	internal BillingResult(bool success, GooglePurchaseTemplate purchase)
	{
		IsSuccess = success;
		this.purchase = purchase;
	}
}

public class AndroidInventory
{
	public List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();
}

public class AndroidInAppPurchaseManager : Singleton<AndroidInAppPurchaseManager>
{
	// The store account: what was bought outlives a restart of the game.
	static AndroidInventory account = new AndroidInventory();

	List<string> products = new List<string>();

	/// <summary>Set only by a test's own call: purchases are then paid.</summary>
	public bool testApproves;

	public static event Action<BillingResult> ActionProductPurchased;
	public static event Action<BillingResult> ActionProductConsumed;
	public static event Action<BillingResult> ActionBillingSetupFinished;
	public static event Action<BillingResult> ActionRetrieveProducsFinished;

	public static AndroidInAppPurchaseManager Client { get { return Instance; } }

	public AndroidInventory Inventory { get { return account; } }

	// A new start of the game: the listeners of the one before are gone.
	void Awake()
	{
		ActionProductPurchased = null;
		ActionProductConsumed = null;
		ActionBillingSetupFinished = null;
		ActionRetrieveProducsFinished = null;
	}

	public void AddProduct(string SKU)
	{
		products.Add(SKU);
	}

	public void Connect()
	{
		Engine.Later(() => Raise(ActionBillingSetupFinished, new BillingResult(true, null)));
	}

	public void RetrieveProducDetails()
	{
		Engine.Later(() => Raise(ActionRetrieveProducsFinished, new BillingResult(true, null)));
	}

	public void Purchase(string SKU)
	{
		GooglePurchaseTemplate p = new GooglePurchaseTemplate { SKU = SKU };
		bool paid = testApproves && products.Contains(SKU);
		if (paid)
			account.Purchases.Add(p);
		Engine.Later(() => Raise(ActionProductPurchased, new BillingResult(paid, p)));
	}

	public void Consume(string SKU)
	{
		GooglePurchaseTemplate owned = account.Purchases.Find(p => p.SKU == SKU);
		if (owned != null)
			account.Purchases.Remove(owned);
		Engine.Later(() => Raise(ActionProductConsumed, new BillingResult(owned != null, owned ?? new GooglePurchaseTemplate { SKU = SKU })));
	}

	static void Raise(Action<BillingResult> handlers, BillingResult result)
	{
		if (handlers != null)
			handlers(result);
	}
}
