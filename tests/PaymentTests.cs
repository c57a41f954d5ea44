/*
 * Exercises MilenorPayment's static API through its events. Each test subscribes handlers with On,
 * makes calls, then asserts on what the events reported and what the calls returned. xUnit builds
 * a new PaymentTests for each test, so the payment instance and the unsubscribe list belong to one
 * test. Dispose undoes everything afterwards: it removes the handlers, sends the instance
 * OnApplicationQuit and turns paid off. InitializeWithCatalog and Buy are the shared setup: one
 * sets the paid switch and loads Catalog, the other buys a product and returns its single purchase
 * report.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;
using static MilenorPayment;

public class PaymentTests : IDisposable
{
	/// <summary>
	/// One product whose clientData maps amount to "100"; ListsTheLocalCatalog reads that value
	/// back through product.clientData["amount"].
	/// </summary>
	const string Catalog = "[{\"productId\":\"gems\",\"name\":\"100 Gems\",\"price\":\"$0.99\",\"clientData\":{\"amount\":\"100\"}}]";

	// The payment stand-in's switch to paid: a test's own call alone sets it.
	[DllImport("__Internal")]
	static extern void _milenor_stub_payment_set_paid(bool paid);

	readonly MilenorPayment payment = new MilenorPayment();
	readonly List<Action> unsubscribe = new List<Action>();

	/// <summary>
	/// The events are static, so null is passed as the target. The handler's delegate type must
	/// match the event's exactly, or AddEventHandler throws. This is why every caller casts its
	/// lambda, for example to Action&lt;string&gt;.
	/// </summary>
	void On(string name, Delegate handler)
	{
		EventInfo paymentEvent = typeof(MilenorPayment).GetEvent(name);
		paymentEvent.AddEventHandler(null, handler);
		// The removal closes over this exact handler, so Dispose detaches only what this test
		// attached.
		unsubscribe.Add(() => paymentEvent.RemoveEventHandler(null, handler));
	}

	public void Dispose()
	{
		// Handlers are removed before the quit message, so no event raised during teardown reaches
		// this test's lists or variables.
		unsubscribe.ForEach(action => action());
		Unity.Send(payment, "OnApplicationQuit");
		// Turning paid off again means the next test starts unpaid unless it calls
		// InitializeWithCatalog(true).
		_milenor_stub_payment_set_paid(false);
	}

	void InitializeWithCatalog(bool paid)
	{
		// The paid switch is set before initializing, so every purchase the test makes afterwards
		// sees it.
		_milenor_stub_payment_set_paid(paid);
		Assert.True(InitializeLocal(Catalog, "com.example.game"));
	}

	Purchase Buy(string productId)
	{
		List<Purchase> purchases = new List<Purchase>();
		// The handler is attached only for this purchase. Assert.Single then requires exactly one
		// progress report to arrive before PurchaseProduct returns; zero reports or two reports
		// both fail the test.
		On(nameof(ProcessPurchaseProgress), (Action<Purchase>)purchases.Add);
		Assert.True(PurchaseProduct(productId));
		return Assert.Single(purchases);
	}

	[Fact]
	public void InitializeAnswersWithItsProvider()
	{
		string message = null;
		On(nameof(ProcessInitializeSuccess), (Action<string>)(answer => message = answer));
		Assert.True(Initialize("com.example.game"));
		Assert.True(IsInitialized());
		// The success message has to mention the provider name that GetCurrentProvider returns.
		Assert.Contains(GetCurrentProvider(), message);
		// Plain Initialize loads no catalog, so the product list stays empty.
		Assert.Empty(GetProducts(false));
	}

	[Fact]
	public void InitializeWithoutBundleIdFails()
	{
		int? error = null;
		On(nameof(ProcessInitializeError), (Action<int, string>)((code, message) => error = code));
		// An empty bundle id makes Initialize return false and raise ERROR_NULL_PARAMETER; payment
		// stays uninitialized.
		Assert.False(Initialize(""));
		Assert.Equal((int)PaymentError.ERROR_NULL_PARAMETER, error);
		Assert.False(IsInitialized());
	}

	[Fact]
	public void ListsTheLocalCatalog()
	{
		InitializeWithCatalog(false);
		Product product = Assert.Single(GetProducts(false));
		Assert.Equal("gems", product.productId);
		Assert.Equal("100", product.clientData["amount"]);
	}

	[Fact]
	public void UnpaidPurchaseFails()
	{
		InitializeWithCatalog(false);
		Purchase purchase = Buy("gems");
		// With paid off, the purchase is still reported, but as PURCHASE_FAILED, and it carries
		// the product id.
		Assert.Equal(PurchaseStatus.PURCHASE_FAILED, purchase.status);
		Assert.Equal("gems", purchase.productID);
	}

	[Fact]
	public void PaidPurchaseAddsAVoucher()
	{
		InitializeWithCatalog(true);
		Purchase purchase = Buy("gems");
		Assert.Equal(PurchaseStatus.PURCHASE_SUCCEEDED, purchase.status);
		// A paid purchase leaves a voucher whose sourceId is the purchase's transactionID and
		// whose sourceType is SOURCE_PURCHASE.
		Assert.Contains(GetVouchers(), voucher => voucher.sourceId == purchase.transactionID && voucher.productId == "gems" && voucher.sourceType == SourceType.SOURCE_PURCHASE);
	}

	[Fact]
	public void RestoreReportsPaidPurchases()
	{
		InitializeWithCatalog(true);
		string transaction = Buy("gems").transactionID;
		List<Purchase> restored = new List<Purchase>();
		bool? completed = null;
		On(nameof(ProcessRestorePurchaseProgress), (Action<Purchase>)restored.Add);
		On(nameof(ProcessRestorePurchaseCompletion), (Action<bool>)(result => completed = result));
		RestorePurchases();
		// Restore reports the earlier transaction again, now with status PURCHASE_RESTORED, and
		// then completes with true.
		Assert.Contains(restored, purchase => purchase.transactionID == transaction && purchase.status == PurchaseStatus.PURCHASE_RESTORED);
		Assert.True(completed);
	}

	[Fact]
	public void WalletHoldsPurchasedVouchers()
	{
		InitializeWithCatalog(true);
		string transaction = Buy("gems").transactionID;
		string wallet = null;
		On(nameof(ProcessFetchWalletSuccess), (Action<string>)(answer => wallet = answer));
		Assert.True(FetchWallet());
		// The wallet arrives as one string; the test only checks that the transaction id appears
		// in it.
		Assert.Contains(transaction, wallet);
	}

	[Fact]
	public void ConsumeRemovesTheVoucher()
	{
		InitializeWithCatalog(true);
		string transaction = Buy("gems").transactionID;
		// Find returns null when no voucher matches, so reading .voucherId would throw and fail
		// the test at this line.
		string voucherId = GetVouchers().Find(voucher => voucher.sourceId == transaction).voucherId;
		string consumed = null;
		On(nameof(ProcessConsumeVoucherSuccess), (Action<string>)(answer => consumed = answer));
		Assert.True(ConsumeVoucher(voucherId));
		Assert.Equal(voucherId, consumed);
		Assert.DoesNotContain(GetVouchers(), voucher => voucher.voucherId == voucherId);
	}

	[Fact]
	public void RedeemedCodeGivesAVoucher()
	{
		InitializeWithCatalog(true);
		List<string> answers = new List<string>();
		On(nameof(ProcessRedeemCode), (Action<CodeStatus, string, string>)((status, code, voucherId) => answers.Add($"{status} {code} {voucherId}")));
		Assert.True(RedeemCode("SPRING"));
		string voucherId = GetVouchers().Find(voucher => voucher.sourceType == SourceType.SOURCE_CODES && voucher.sourceId == "SPRING").voucherId;
		// Exactly one answer is expected, in the form "status code voucherId", for example
		// "CODE_OK SPRING " followed by the new voucher's id.
		Assert.Equal(new[] { "CODE_OK SPRING " + voucherId }, answers);
	}

	[Fact]
	public void VerifiesACode()
	{
		InitializeWithCatalog(true);
		string verified = null;
		On(nameof(ProcessCodeVerificationSuccess), (Action<string>)(code => verified = code));
		Assert.True(VerifyCode("SPRING"));
		Assert.Equal("SPRING", verified);
	}

	[Fact]
	public void SendsAGift()
	{
		InitializeWithCatalog(true);
		string sent = null;
		On(nameof(ProcessSendGiftSuccess), (Action<string>)(productId => sent = productId));
		Assert.True(SendGift("gems", "friend-1"));
		Assert.Equal("gems", sent);
	}

	[Fact]
	public void VerifiesAReward()
	{
		InitializeWithCatalog(true);
		string rule = null;
		int timeout = 0;
		On(nameof(ProcessRewardVerificationSuccess), (Action<string, int>)((ruleId, seconds) => { rule = ruleId; timeout = seconds; }));
		Assert.True(VerifyReward("daily-login"));
		Assert.Equal("daily-login", rule);
		Assert.True(timeout > 0);
	}

	[Fact]
	public void SelectsOnlyAListedProvider()
	{
		string selected = null;
		On(nameof(ProcessSelectProviderSuccess), (Action<string>)(provider => selected = provider));
		string current = GetCurrentProvider();
		// The provider list holds exactly the current provider. That provider can be selected; any
		// name outside the list is refused.
		Assert.Equal(new List<string> { current }, GetProviders());
		Assert.True(SelectProvider(current));
		Assert.Equal(current, selected);
		Assert.False(SelectProvider("unknown-store"));
	}

	[Fact]
	public void CallsBeforeInitializeFail()
	{
		int? fetchError = null;
		bool restored = false;
		On(nameof(ProcessFetchWalletError), (Action<int, string>)((code, message) => fetchError = code));
		On(nameof(ProcessRestorePurchaseCompletion), (Action<bool>)(result => restored = true));
		Assert.False(PurchaseProduct("gems"));
		Assert.False(FetchWallet());
		Assert.Equal((int)PaymentError.ERROR_NOT_INITIALIZED, fetchError);
		Assert.False(ConsumeVoucher("V1"));
		RestorePurchases();
		Assert.False(restored);
	}
}
