/*
 * Wraps a native payment library for Unity behind static methods and static events. Each public
 * method forwards to an extern function and passes static callback methods. Those callbacks turn
 * the native int addresses they receive into strings or Purchase values and raise the matching
 * Process event. Callers therefore subscribe to events before starting an operation and read
 * outcomes there, not from the returned bool. The provider, product and voucher getters instead
 * fill a fresh StringBuilder synchronously and parse its JSON with Json.NET, and OnApplicationQuit
 * tears the native side down.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Text;
using AOT;
using Newtonsoft.Json;

/// <summary>
/// Every member but OnApplicationQuit is static, so an instance is needed in a scene only for the
/// native destroy call at quit.
/// </summary>
public class MilenorPayment : MonoBehaviour {
	/// <summary>
	/// The initialize, fetch-wallet and consume-voucher error events hand on the native error as a
	/// plain int; nothing in this class casts it to PaymentError.
	/// </summary>
	public enum PaymentError {
		ERROR_FAILED_TO_INITIALIZE_PROVIDER = -1, /*!< 模块初始化失败 */
		ERROR_NO_AVAILABLE_PROVIDER = -2, /*!< 无可用支付模块 */
		ERROR_PURCHASE_LIMIT_EXCEEDED = -3, /*!< 超过购买上限 */
		ERROR_FAILED_TO_SELECT_PROVIDER = -4, /*!< 设置付费模块失败 */
		ERROR_FAILED_TO_RELOAD_CATALOG = -5, /*!< 重新获取商品目录失败 */
		ERROR_FAILED_TO_FETCH_WALLET = -6, /*!< 重新获取钱包信息失败 */
		ERROR_CALLBACK_NOT_SPECIFIED = -7, /*!< 未指定回调函数 */
		ERROR_PRODUCT_NOT_FOUND = -8, /*!< 该商品不存在 */
		ERROR_PAYMENTS_DISABLED = -9, /*!< 用户账户禁止购买 */
		ERROR_UNSPECIFIED_FAILURE = -10, /*!< 发生了未知错误 */
		ERROR_INVALID_CALLBACK = -11, /*!< 非法回调函数 */
		ERROR_CATALOG_FETCH = -12, /*!< 获取商品目录失败 */
		ERROR_CATALOG_PARSE = -13, /*!< 解析商品目录失败 */
		ERROR_METHOD_NOT_AVAILABLE = -14, /*!< 当前操作不支持 */
		ERROR_FAILED_CODE_REDEEM = -15, /*!< 赠送码激活失败 */
		ERROR_NOT_INITIALIZED = -16, /*!< 还没有初始化 */
		ERROR_NULL_PARAMETER = -20 /*!< 错误的参数 */
	};
	
	/// <summary>
	/// Purchase.status is read straight from native memory, so these values must equal the integers
	/// the native struct stores.
	/// </summary>
	public enum PurchaseStatus {
		PURCHASE_SUCCEEDED = 0, /*!< 支付成功 */
		PURCHASE_FAILED = 1, /*!< 支付失败 */
		PURCHASE_CANCELED = 2, /*!< 取消支付 */
		PURCHASE_PENDING = 3, /*!< 等待用户完成支付 */
		PURCHASE_REFUNDED = 4, /*!< 订单退款 */
		PURCHASE_RESTORED = 5, /*!< 已支付订单 */
		PURCHASE_WAITING = 6 /*!< 等待 */
	};

	/// <summary>
	/// GetRestoreType casts the native int directly; a value outside 0 to 2 yields an unnamed
	/// RestoreType rather than an error.
	/// </summary>
	public enum RestoreType {
		AUTOMATIC_RESTORE = 0, /*!< 自动检索订单 */
		USER_INITIATED_RESTORE = 1, /*!< 用户点击检索订单 */
		UNKNOWN_TYPE_RESTORE = 2 /*!< 未知类型 */
	};

	/// <summary>
	/// In these native-facing shapes, each int named ptr, code or voucher is the address of native
	/// data, a C string or a Purchase struct. _PtrToString or _PtrToPurchase turns it back into an
	/// IntPtr.
	/// </summary>
	public delegate void PaymentSuccessHandler(int ptr);
	public delegate void PaymentProgressHandler(int ptr);
	public delegate void PaymentCompleteHandler(bool result);
	/// <summary>
	/// The error code comes first, then the address of its message string.
	/// </summary>
	public delegate void PaymentErrorHandler(int error, int ptr);
	/// <summary>
	/// response is read as a CodeStatus; code and voucher are string addresses.
	/// </summary>
	public delegate void PaymentCodeRedeemHandler(int response, int code, int voucher);
	/// <summary>
	/// The second int is not an address; OnRewardVerifySuccess hands it on unchanged as the int of
	/// ProcessRewardVerificationSuccess.
	/// </summary>
	public delegate void PaymentVerifySuccessHandler(int ptr, int timeout);

	/// <summary>
	/// Without explicit values these run from 0 to 4 in order; Json.NET fills Voucher.sourceType
	/// from either such a number or the member name.
	/// </summary>
	public enum SourceType {
		SOURCE_PURCHASE,	/*!< 赠送类型 - 购买产生 */
		SOURCE_REWARD,		/*!< 赠送类型 - 转化点赠送 */
		SOURCE_DONATION,	/*!< 赠送类型 - 好友赠送 */
		SOURCE_CODES,		/*!< 赠送类型 - 赠送码赠送 */
		SOURCE_OTHER		/*!< 赠送类型 - 其他 */
	};

	//扩展类型参数
	public struct Product {
		public string productId; /*!< 内部商品ID */
		public string providerId; /*!< 平台商品ID */
		public string type; /*!< 商品类型（consumable：消耗品 非消耗品：nonconsumable 自动续费订阅：subscription） */
		public string token; /*!< 开发者自定义信息，订单回调时原样返回 */
		public string name; /*!< 本地化格式的商品名称 */
		public string price; /*!< 本地化格式的商品价格 */
		public string referencePrice; /*!< 本地化格式的参考价格 */
		public string description; /*!< 本地化格式的商品描述 */
		/// <summary>
		/// Json.NET fills these from nested JSON objects; a key absent from the JSON leaves the
		/// field null.
		/// </summary>
		public Dictionary<string, string> providerData; /*!< 扩展信息 */
		public Dictionary<string, string> clientData; /*!< 开发者自定义信息 */
	};

	//扩展类型参数
	public struct Purchase {
		/// <summary>
		/// Purchase is copied out of native memory by _PtrToPurchase, not parsed from JSON. The
		/// order and types of these five fields must match the native struct, and reordering or
		/// adding a field shifts every later read.
		/// </summary>
		public PurchaseStatus status; /*!< 订单状态 */
		public string transactionID; /*!< 订单ID */
		public string productID; /*!< 商品ID */
		public string receiptID; /*!< 交易凭证 */
		public string statusString; /*!< 本地化格式的状态信息 */
	};

	//扩展类型参数
	public struct Voucher {
		public string voucherId; /*!< 赠送 ID */
		public string productId; /*!< 商品 STORE ID */
		public bool isConsumable; /*!< 是否为消耗品 */
		public SourceType sourceType; /*!< 赠送来源 */
		public string sourceId;	/*!< 赠送来源 ID */
		public Dictionary<string, string> clientData; /*!< 开发者自定义信息 */
	};

	/// <summary>
	/// Reached only through casts of the native error int in OnGiftSendErrorMsg and
	/// OnRewardVerifyError; an unlisted value passes through as an unnamed RewardStatus.
	/// </summary>
	public enum RewardStatus {
		REWARD_OK = 0, /*!< 获取成功 */
		REWARD_PRODUCT_NOT_FOUND = -1, /*!< 转化点规则未绑定商品 */
		REWARD_RATE_LIMIT_EXCEEDED = -2, /*!< 调用频率限制 */
		REWARD_RULE_NOT_FOUND = -3, /*!< 未找到转换规则 */
		REWARD_OTHER_ERROR = -10, /*!< 未知错误 */
	};
	
	/// <summary>
	/// OnCodeRedeemMsg casts the redeem response to this enum, and OnCodeVerifyError casts the
	/// verify-code error int to it.
	/// </summary>
	public enum CodeStatus {
		CODE_OK = 0, /*!< 激活成功 */
		CODE_NOT_FOUND = -1, /*!< 未找到该激活码 */
		CODE_EXPIRED = -2, /*!< 激活码已过期 */
		CODE_MAX_REDEEMS_EXCEEDED = -3, /*!< 激活码兑换次数达到上限 */
		CODE_MAX_ACCOUNTS_EXCEEDED = -4, /*!< 激活码都使用达到上限 */
		CODE_NOT_YET_VALID = -5, /*!< 激活码开启时间未到 */
		CODE_RATE_LIMIT_EXCEEDED = -6, /*!< 调用频率超过限制 */
		CODE_PRODUCT_NOT_FOUND = -7, /*!< 商品未找到 */
		CODE_OTHER_ERROR = -10, /*!< 未知错误 */
	};

	/// <summary>
	/// "__Internal" binds these to functions linked into the app binary itself rather than to a
	/// separately loaded library.
	/// </summary>
	[DllImport ("__Internal")]
	private static extern bool _milenor_payment_initialize (PaymentSuccessHandler successCallback, PaymentProgressHandler progressCallback, PaymentErrorHandler errorCallback, string bundleId);
	[DllImport ("__Internal")]
	private static extern bool _milenor_payment_initialize_local (PaymentSuccessHandler successCallback, PaymentProgressHandler progressCallback, PaymentErrorHandler errorCallback, string jsonCatalog, string bundleId);
	[DllImport ("__Internal")]
	private static extern void _milenor_payment_destroy ();
	[DllImport ("__Internal")]
	private static extern bool _milenor_payment_restore (PaymentCompleteHandler completeCallback, PaymentProgressHandler progressCallback);
	[DllImport ("__Internal")]
	private static extern bool _milenor_payment_fetch (PaymentSuccessHandler successCallback, PaymentErrorHandler errorCallback);
	/// <summary>
	/// The buffer getters hand native code a StringBuilder and its capacity; native code writes a
	/// string of at most that many characters into it.
	/// </summary>
	[DllImport ("__Internal")]
	private static extern void _milenor_payment_get_current_provider (StringBuilder buf, int bufLength);
	[DllImport ("__Internal")]
	private static extern void _milenor_payment_get_providers (StringBuilder buf, int length);
	[DllImport ("__Internal")]
	private static extern bool _milenor_payment_select_provider (string provider, PaymentSuccessHandler onSuccessCallback);
	[DllImport ("__Internal")]
	private static extern bool _milenor_payment_is_supported ();
	[DllImport ("__Internal")]
	private static extern bool _milenor_payment_is_enabled ();
	[DllImport ("__Internal")]
	private static extern bool _milenor_payment_is_initialized ();
	[DllImport ("__Internal")]
	private static extern int _milenor_payment_get_restore_type ();
	/// <summary>
	/// rewards is passed straight through, and GetProducts ignores the int result.
	/// </summary>
	[DllImport ("__Internal")]
	private static extern int _milenor_payment_get_products (StringBuilder buf, int bufLength, bool rewards);
	[DllImport("__Internal")]
	private static extern int _milenor_payment_get_vouchers (StringBuilder buf, int bufLength);
	[DllImport ("__Internal")]
	private static extern bool _milenor_payment_purchase_product (string productId, PaymentProgressHandler progressCallback);
	[DllImport ("__Internal")]
	private static extern bool _milenor_payment_consume_voucher (string voucherId, PaymentSuccessHandler successCallback, PaymentErrorHandler errorCallback);
	[DllImport ("__Internal")]
	private static extern bool _milenor_payment_redeem_code (string code, PaymentCodeRedeemHandler onCodeRedeem);
	[DllImport ("__Internal")]
	private static extern bool _milenor_payment_verify_code (string code, PaymentSuccessHandler onSuccess, PaymentErrorHandler onError);
	[DllImport ("__Internal")]
	private static extern float _milenor_payment_purchase_limit ();
	[DllImport ("__Internal")]
	private static extern bool _milenor_payment_send_gift (string productId, string targetAccountId, PaymentSuccessHandler successCallback, PaymentErrorHandler errorCallback);
	[DllImport ("__Internal")]
	private static extern bool _milenor_payment_verify_reward (string ruleId, PaymentVerifySuccessHandler onSuccess, PaymentErrorHandler onError);

	/// <summary>
	/// This is the capacity of each StringBuilder the getters allocate and the length they report
	/// to native code; a new buffer of this size is created on every getter call.
	/// </summary>
	private static readonly int g_bufLength = 65536;

	//! Called when the initialization is successful. 
	public static event Action<string> ProcessInitializeSuccess;
	//! get the progress of initialization
	public static event Action<Purchase> ProcessInitializeProgress;
	//! Called when initialization fails.
	public static event Action<int, string> ProcessInitializeError;
	//! Called when the provider is successful.
	public static event Action<string> ProcessSelectProviderSuccess;
	//! get the progress of purchase
	public static event Action<Purchase> ProcessPurchaseProgress;
	//! Called when the restoration of purchases completes.
	public static event Action<bool> ProcessRestorePurchaseCompletion;
	//! Called when the restoration purchase progress.
	public static event Action<Purchase> ProcessRestorePurchaseProgress;
	//! Call when retrive the purchase history
	public static event Action<List<string>> ProcessPurchaseHistoryRetrive;

	//! Called when the wallet is fetched successfully.
	public static event Action<string> ProcessFetchWalletSuccess;
	//! Called when the wallet fetch fails.
	public static event Action<int, string> ProcessFetchWalletError;
	//! Called when the move wallet is done successfully.
	public static event Action<string> ProcessMoveWalletSuccess;
	//! Called when the move wallet fails.
	public static event Action<int, string> ProcessMoveWalletError;

	//! Called when the voucher is consumed successfully.
	public static event Action<string> ProcessConsumeVoucherSuccess;
	//! Called when the consume voucher fails.
	public static event Action<int, string> ProcessConsumeVoucherError;

	//! Called when the code is redeemed. redeemCallback处理结果
	public static event Action<CodeStatus, string, string> ProcessRedeemCode;

	//! Called when the gift is send successfully.
	public static event Action<string> ProcessSendGiftSuccess;

	//! Called when the code is verified successfully.
	public static event Action<string> ProcessCodeVerificationSuccess;
	//! Called when the code is verified fails. 
	public static event Action<CodeStatus, string> ProcessCodeVerificationError;

	//! Called when the gift is send fails. 
	public static event Action<RewardStatus, string> ProcessSendGiftError;

	//! Called when the reward is verified successfully.
	public static event Action<string, int> ProcessRewardVerificationSuccess;
	//! Called when the reward is verified fails. 
	public static event Action<RewardStatus, string> ProcessRewardVerificationError;

	private static Action<string> mProcessInitializeSuccess;
	private static Action<Purchase> mProcessInitializeProgress;
	private static Action<int, string> mProcessInitializeError;
	private static Action<string> mProcessSelectProviderSuccess;
	private static Action<Purchase> mProcessPurchaseProgress;
	private static Action<bool> mProcessRestorePurchaseCompletion;
	private static Action<Purchase> mProcessRestorePurchaseProgress;
	private static Action<List<string>> mProcessPurchaseHistoryRetrive;

	private static Action<string> mProcessFetchWalletSuccess;
	private static Action<int, string> mProcessFetchWalletError;
	private static Action<string> mProcessMoveWalletSuccess;
	private static Action<int, string> mProcessMoveWalletError;

	private static Action<string> mProcessConsumeVoucherSuccess;
	private static Action<int, string> mProcessConsumeVoucherError;

	private static Action<CodeStatus, string, string> mProcessRedeemCode;

	private static Action<string> mProcessSendGiftSuccess;

	private static Action<string> mProcessCodeVerificationSuccess;
	private static Action<CodeStatus, string> mProcessCodeVerificationError;

	private static Action<RewardStatus, string> mProcessSendGiftError;

	private static Action<string, int> mProcessRewardVerificationSuccess;
	private static Action<RewardStatus, string> mProcessRewardVerificationError;

	/// <summary>
	/// Holds the same name-to-value pairs as PaymentError, keyed by the member name as a string.
	/// </summary>
	private static Dictionary<string, int> mErrorCodeMap = new Dictionary<string, int>() {
		{ "ERROR_FAILED_TO_INITIALIZE_PROVIDER", -1 },
		{ "ERROR_NO_AVAILABLE_PROVIDER", -2 },
		{ "ERROR_PURCHASE_LIMIT_EXCEEDED", -3 },
		{ "ERROR_FAILED_TO_SELECT_PROVIDER", -4 },
		{ "ERROR_FAILED_TO_RELOAD_CATALOG", -5 },
		{ "ERROR_FAILED_TO_FETCH_WALLET", -6 },
		{ "ERROR_CALLBACK_NOT_SPECIFIED", -7 },
		{ "ERROR_PRODUCT_NOT_FOUND", -8 },
		{ "ERROR_PAYMENTS_DISABLED", -9 },
		{ "ERROR_UNSPECIFIED_FAILURE", -10 },
		{ "ERROR_INVALID_CALLBACK", -11 },
		{ "ERROR_CATALOG_FETCH", -12 },
		{ "ERROR_CATALOG_PARSE", -13 },
		{ "ERROR_METHOD_NOT_AVAILABLE", -14 },
		{ "ERROR_FAILED_CODE_REDEEM", -15 },
		{ "ERROR_NOT_INITIALIZED", -16 },
		{ "ERROR_NULL_PARAMETER", -20 }
	};

	void OnApplicationQuit() {
		// Unity calls OnApplicationQuit on this component as the app exits, and the native payment
		// state is released here.
		_milenor_payment_destroy();
	}
	
	public static void RestorePurchases() {
		// The native bool is dropped; the overall result arrives through
		// ProcessRestorePurchaseCompletion and progress through ProcessRestorePurchaseProgress.
		_milenor_payment_restore(OnRestoreCompleteMsg, OnRestoreProgressMsg);
	}

	//! Initializes the payment with the store's catalog for bundleId.
	public static bool Initialize(string bundleId) {
		// The returned bool is only the native call's own result; success, progress and failure
		// reach callers through the three ProcessInitialize events.
		return _milenor_payment_initialize(OnInitSuccessfulMsg, OnInitProgressMsg, OnInitErrorMsg, bundleId);
	}

	//! Initializes the payment with the catalog given as JSON.
	public static bool InitializeLocal(string jsonCatalog, string bundleId) {
		// Uses the same three handlers as Initialize, so subscribers receive both kinds of
		// initialization through the same events and cannot tell them apart.
		return _milenor_payment_initialize_local(OnInitSuccessfulMsg, OnInitProgressMsg, OnInitErrorMsg, jsonCatalog, bundleId);
	}

	public static bool FetchWallet() {
		// Success raises ProcessFetchWalletSuccess with a string, and failure raises
		// ProcessFetchWalletError with the raw error int and a message.
		return _milenor_payment_fetch(OnFetchSuccessMsg, OnFetchErrorMsg);
	}

	public static string GetCurrentProvider() {
		// A new buffer is made on each call; if native code writes nothing, ToString gives an
		// empty string.
		StringBuilder buf = new StringBuilder(g_bufLength);
		_milenor_payment_get_current_provider(buf, g_bufLength);
		return buf.ToString();
	}

	public static List<string> GetProviders() {
		StringBuilder buf = new StringBuilder(g_bufLength);
		_milenor_payment_get_providers(buf, g_bufLength);
		// The buffer must hold a JSON array of strings; for example, ["a","b"] gives a two-element
		// list. Text that is not valid JSON makes Json.NET throw out of this method.
		return JsonConvert.DeserializeObject<List<string>>(buf.ToString());
	}

	public static bool SelectProvider(string provider) {
		// Only a success callback is passed, so ProcessSelectProviderSuccess is the only event
		// this call can raise.
		return _milenor_payment_select_provider(provider, OnProviderSelectedSuccessMsg);
	}

	public static bool IsSupported() {
		return _milenor_payment_is_supported();
	}

	public static bool IsEnabled() {
		return _milenor_payment_is_enabled();
	}

	public static bool IsInitialized() {
		return _milenor_payment_is_initialized();
	}

	public static RestoreType GetRestoreType() {
		return (RestoreType)_milenor_payment_get_restore_type();
	}

	public static List<Product> GetProducts(bool rewards) {
		StringBuilder buf = new StringBuilder(g_bufLength);
		_milenor_payment_get_products(buf, g_bufLength, rewards);
		// The buffer must hold a JSON array of objects. Json.NET matches their keys to Product
		// field names without regard to case and leaves missing fields at their defaults.
		return JsonConvert.DeserializeObject<List<Product>>(buf.ToString());
	}

	public static List<Voucher> GetVouchers() {
		StringBuilder buf = new StringBuilder(g_bufLength);
		_milenor_payment_get_vouchers(buf, g_bufLength);
		// Parsed the same way as in GetProducts, one Voucher per array element.
		return JsonConvert.DeserializeObject<List<Voucher>>(buf.ToString());
	}

	public static bool PurchaseProduct(string productId) {
		// Only a progress callback is registered; each update arrives as a Purchase through
		// ProcessPurchaseProgress, and its status field tells the stage.
		return _milenor_payment_purchase_product(productId, OnPurchaseProgressMsg);
	}

	public static bool ConsumeVoucher(string voucherId) {
		// Success and failure go to the two ConsumeVoucher events, and the error arrives as a raw
		// int.
		return _milenor_payment_consume_voucher(voucherId, onConsumeSuccessMsg, onConsumeErrorMsg);
	}

	public static bool RedeemCode(string code) {
		// The single callback carries every outcome: ProcessRedeemCode gets the CodeStatus, then
		// the code and voucher strings.
		return _milenor_payment_redeem_code(code, onCodeRedeemMsg);
	}

	public static bool VerifyCode(string code) {
		// Errors are cast to CodeStatus before ProcessCodeVerificationError is raised.
		return _milenor_payment_verify_code(code, OnCodeVerifySuccess, OnCodeVerifyError);
	}

	public static float PurchaseLimit() {
		// The native float is returned as is.
		return _milenor_payment_purchase_limit();
	}

	public static bool SendGift(string productId, string targetAccountId) {
		// Errors from this call are cast to RewardStatus, the same enum the reward verification
		// error uses.
		return _milenor_payment_send_gift(productId, targetAccountId, OnGiftSendSuccessMsg, OnGiftSendErrorMsg);
	}

	public static bool VerifyReward(string ruleId) {
		// Success passes a string and an int, and failure passes a RewardStatus and a string.
		return _milenor_payment_verify_reward(ruleId, OnRewardVerifySuccess, OnRewardVerifyError);
	}

	//! An int ptr from native code is the address of a C string; 0 is none.
	private static string _PtrToString(int ptr) {
		// PtrToStringAnsi reads bytes up to the first zero byte and returns null for address 0, so
		// event handlers may receive null strings.
		return Marshal.PtrToStringAnsi(new IntPtr(ptr));
	}

	//! The Purchase events get the address of a C struct laid out like Purchase.
	private static Purchase _PtrToPurchase(int ptr) {
		// The result is a managed copy; the native struct stays owned by native code and is not
		// freed here.
		return Marshal.PtrToStructure<Purchase>(new IntPtr(ptr));
	}
		
	/// <summary>
	/// The static callbacks below are marked MonoPInvokeCallback so AOT builds can hand them to
	/// native code. Each raises its event through ?. and so does nothing when nobody is subscribed.
	/// </summary>
	[MonoPInvokeCallback(typeof(PaymentSuccessHandler))]
	public static void OnInitSuccessfulMsg(int ptr) {
		ProcessInitializeSuccess?.Invoke(_PtrToString(ptr));
	}

	[MonoPInvokeCallback(typeof(PaymentProgressHandler))]
	public static void OnInitProgressMsg(int ptr) {
		ProcessInitializeProgress?.Invoke(_PtrToPurchase(ptr));
	}

	[MonoPInvokeCallback(typeof(PaymentErrorHandler))]
	public static void OnInitErrorMsg(int error, int ptr) {
		ProcessInitializeError?.Invoke(error, _PtrToString(ptr));
	}

	[MonoPInvokeCallback(typeof(PaymentSuccessHandler))]
	public static void OnProviderSelectedSuccessMsg(int ptr) {
		ProcessSelectProviderSuccess?.Invoke(_PtrToString(ptr));
	}

	[MonoPInvokeCallback(typeof(PaymentProgressHandler))]
	public static void OnRestoreProgressMsg(int ptr) {
		ProcessRestorePurchaseProgress?.Invoke(_PtrToPurchase(ptr));
	}
	
	[MonoPInvokeCallback(typeof(PaymentCompleteHandler))]
	public static void OnRestoreCompleteMsg(bool result) {
		ProcessRestorePurchaseCompletion?.Invoke(result);
	}

	[MonoPInvokeCallback(typeof(PaymentSuccessHandler))]
	public static void OnFetchSuccessMsg(int ptr) {
		ProcessFetchWalletSuccess?.Invoke(_PtrToString(ptr));
	}

	[MonoPInvokeCallback(typeof(PaymentErrorHandler))]
	public static void OnFetchErrorMsg(int error, int ptr) {
		ProcessFetchWalletError?.Invoke(error, _PtrToString(ptr));
	}
	
	[MonoPInvokeCallback(typeof(PaymentProgressHandler))]
	public static void OnPurchaseProgressMsg(int ptr) {
		ProcessPurchaseProgress?.Invoke(_PtrToPurchase(ptr));
	}

	[MonoPInvokeCallback(typeof(PaymentSuccessHandler))]
	public static void onConsumeSuccessMsg(int ptr) {
		ProcessConsumeVoucherSuccess?.Invoke(_PtrToString(ptr));
	}
	
	[MonoPInvokeCallback(typeof(PaymentErrorHandler))]
	public static void onConsumeErrorMsg(int error, int ptr) {
		ProcessConsumeVoucherError?.Invoke(error, _PtrToString(ptr));
	}

	[MonoPInvokeCallback(typeof(PaymentCodeRedeemHandler))]
	public static void onCodeRedeemMsg(int response, int code, int voucher)
	{
		// response is cast to CodeStatus directly, and code and voucher are each converted from
		// their own address.
		ProcessRedeemCode?.Invoke((CodeStatus)response, _PtrToString(code), _PtrToString(voucher));
	}

	[MonoPInvokeCallback(typeof(PaymentSuccessHandler))]
	public static void OnGiftSendSuccessMsg(int ptr) {
		ProcessSendGiftSuccess?.Invoke(_PtrToString(ptr));
	}

	[MonoPInvokeCallback(typeof(PaymentErrorHandler))]
	public static void OnGiftSendErrorMsg(int error, int ptr) {
		// The error int is cast to RewardStatus here, unlike the fetch and consume errors, which
		// stay plain ints.
		ProcessSendGiftError?.Invoke((RewardStatus)error, _PtrToString(ptr));
	}

	[MonoPInvokeCallback(typeof(PaymentSuccessHandler))]
	public static void OnCodeVerifySuccess(int ptr) {
		ProcessCodeVerificationSuccess?.Invoke(_PtrToString(ptr));
	}

	[MonoPInvokeCallback(typeof(PaymentErrorHandler))]
	public static void OnCodeVerifyError(int error, int ptr) {
		// The error becomes a CodeStatus here, whereas the gift and reward errors become
		// RewardStatus.
		ProcessCodeVerificationError?.Invoke((CodeStatus)error, _PtrToString(ptr));
	}

	[MonoPInvokeCallback(typeof(PaymentVerifySuccessHandler))]
	public static void OnRewardVerifySuccess(int ptr, int timeout) {
		// timeout is handed on unchanged as the event's second argument.
		ProcessRewardVerificationSuccess?.Invoke(_PtrToString(ptr), timeout);
	}

	[MonoPInvokeCallback(typeof(PaymentErrorHandler))]
	public static void OnRewardVerifyError(int error, int ptr) {
		ProcessRewardVerificationError?.Invoke((RewardStatus)error, _PtrToString(ptr));
	}
}
