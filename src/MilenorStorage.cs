using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using AOT;

/*! \brief SDK封装与用户和应用相关的数据存储功能。
 *
 *  应用提供了数据存储功能，游戏存档、用户偏好等类型的数据，服务器可以长期保存并且支持跨平台访问。 SDK提供了三种Bucket以存储数据，分别为 **ClientBucket** 、 **UserBucket** 、 **DistributionChannelBucket ( 分发渠道独有 )** 。ClientBucket并非用户相关；UserBucket与登陆账户绑定；DistributionChannelBucket是分发渠道专属，这个Bucket允许开发者向特定分发渠道上的用户发送任意数据，不会对其他分发渠道产生影响。SDK提供了两个方法Get/Set用于读取和保存数据。 **其中Get有两个重载 分别为 Get(string key) 和 Get(string[] accountIds, string key)  用于对已登录用户提供服务。**
 * 注意：所有请求都可能由于网络原因或服务器临时不可用返回NetworkingError错误
*/
public class MilenorStorage : MonoBehaviour {
	//! 错误码
	public enum Error {
		/// <summary>
		/// NoError is 0 and failures count up from 1. These numbers reach callbacks as Error
		/// values.
		/// </summary>
		NoError = 0, 					/*!< 请求正确执行 */
		MalformedRequestError = 1, 			/*!< 格式错误指定的值是无效的。可能的原因是二进制值不是正确的Base64字符串指定 */
		NoSuchKeyError = 2, 				/*!< 该请求的目的是要修改一个key,但它在Bucket中不存在 */
		ConflictError = 3, 					/*!< 服务器拒绝接受客户端发送的数据。可能的原因是超过了数据大小的限制，或者绑定账号的数量已经达到上限，或者服务器中数据与客户端发送的数据相同 */
		ServiceNotAvailableError = 4,		/*!< 服务器暂时不可用。稍后再试*/
		NetworkingError = 5					/*!< 网络错误, */
	};

	//! A callback which is invoked when a get operation from a per-user Bucket returns successfully.
	public delegate void GetSuccessHandler(string key, string value);

	//! Called when there is a problem with get operation from a per-user Bucket.
	public delegate void GetErrorHandler(string key, Error errorCode);


	//! A callback which is invoked when a get operation from a per-user Bucket returns successfully.
	public delegate void GetByAccountIdHandler(string key, Dictionary<string, string> accountToValueDictionary);

	//! Called when there is a problem with get operation from a per-user Bucket.
	public delegate void GetByAccountIdErrorHandler(string key, Error errorCode);

	//! Call back function directly called by Bucket#set
	public delegate void SetSuccessHandler(string key);

	//! Called when there is a problem with a set operation, with the local and remote values.
	public delegate void SetErrorHandler(string key, Error errorCode, string localValue, string remoteValue);

	//! The bucket a request means, as the integer native code gets.
	private enum BucketType {
		Client = 0,
		User = 1,
		DistributionChannel = 2
	};

	/// <summary>
	/// Native code is given these handlers once, in Awake. Each answer brings back the two IntPtr
	/// values of its request, the GCHandles of the caller's onSuccess and onError.
	/// </summary>
	private delegate void NativeGetSuccessHandler(string key, string value, IntPtr onSuccessPtr, IntPtr onErrorPtr);
	private delegate void NativeGetByAccountIdHandler(string key, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] string[] accountIds, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] string[] values, int count, IntPtr onSuccessPtr, IntPtr onErrorPtr);
	private delegate void NativeSetSuccessHandler(string key, IntPtr onSuccessPtr, IntPtr onErrorPtr);
	private delegate void NativeErrorHandler(string key, Error errorCode, string localValue, string remoteValue, IntPtr onSuccessPtr, IntPtr onErrorPtr);

	[DllImport ("__Internal")]
	private static extern void _milenor_storage_setCallbacks(NativeGetSuccessHandler getSuccessHandler, NativeGetByAccountIdHandler getByAccountIdHandler, NativeSetSuccessHandler setSuccessHandler, NativeErrorHandler errorHandler);
	[DllImport ("__Internal")]
	private static extern void _milenor_storage_releaseCallbacks();
	[DllImport ("__Internal")]
	private static extern void _milenor_storage_get(BucketType bucket, string key, IntPtr onSuccess, IntPtr onError);
	[DllImport ("__Internal")]
	private static extern void _milenor_storage_get_by_account_ids(BucketType bucket, string[] accountIds, int count, string key, IntPtr onSuccess, IntPtr onError);
	[DllImport ("__Internal")]
	private static extern void _milenor_storage_set(BucketType bucket, string key, string value, IntPtr onSuccess, IntPtr onError);

	//! Kept here, since native code holds only the thunks, which go once their delegates are collected.
	private static readonly NativeGetSuccessHandler _GetSuccessHandler = onGetSuccess;
	private static readonly NativeGetByAccountIdHandler _GetByAccountIdHandler = onGetByAccountIdSuccess;
	private static readonly NativeSetSuccessHandler _SetSuccessHandler = onSetSuccess;
	private static readonly NativeErrorHandler _ErrorHandler = onError;

	/// <summary>
	/// Unity calls Awake and OnApplicationQuit by exact name. Renaming either stops the call.
	/// </summary>
	void Awake()
	{
		_milenor_storage_setCallbacks(_GetSuccessHandler, _GetByAccountIdHandler, _SetSuccessHandler, _ErrorHandler);
	}

	void OnApplicationQuit()
	{
		_milenor_storage_releaseCallbacks();
	}

	private static void _Get(BucketType bucket, string key, GetSuccessHandler onSuccess, GetErrorHandler onError)
	{
		_milenor_storage_get(bucket, key, _AllocGCHandlePtr(onSuccess), _AllocGCHandlePtr(onError));
	}

	private static void _Get(BucketType bucket, string[] accountIds, string key, GetByAccountIdHandler onSuccess, GetByAccountIdErrorHandler onError)
	{
		_milenor_storage_get_by_account_ids(bucket, accountIds, accountIds.Length, key, _AllocGCHandlePtr(onSuccess), _AllocGCHandlePtr(onError));
	}

	private static void _Set(BucketType bucket, string key, string value, SetSuccessHandler onSuccess, SetErrorHandler onError)
	{
		_milenor_storage_set(bucket, key, value, _AllocGCHandlePtr(onSuccess), _AllocGCHandlePtr(onError));
	}

	private static IntPtr _AllocGCHandlePtr(Delegate callback)
	{
		return GCHandle.ToIntPtr(GCHandle.Alloc(callback));
	}

	//! Takes back the callback behind ptr, or null where none was set, and frees its handle.
	private static object _TakeCallback(IntPtr ptr)
	{
		GCHandle handle = GCHandle.FromIntPtr(ptr);
		object callback = handle.Target;
		handle.Free();
		return callback;
	}

	[MonoPInvokeCallback(typeof(NativeGetSuccessHandler))]
	private static void onGetSuccess(string key, string value, IntPtr onSuccessPtr, IntPtr onErrorPtr)
	{
		_TakeCallback(onErrorPtr);
		GetSuccessHandler onSuccess = _TakeCallback(onSuccessPtr) as GetSuccessHandler;
		if (onSuccess != null)
			onSuccess(key, value);
	}

	[MonoPInvokeCallback(typeof(NativeGetByAccountIdHandler))]
	private static void onGetByAccountIdSuccess(string key, string[] accountIds, string[] values, int count, IntPtr onSuccessPtr, IntPtr onErrorPtr)
	{
		_TakeCallback(onErrorPtr);
		GetByAccountIdHandler onSuccess = _TakeCallback(onSuccessPtr) as GetByAccountIdHandler;
		if (onSuccess == null)
			return;
		Dictionary<string, string> accountToValueDictionary = new Dictionary<string, string>();
		for (int i = 0; i < count; i++)
			accountToValueDictionary[accountIds[i]] = values[i];
		onSuccess(key, accountToValueDictionary);
	}

	[MonoPInvokeCallback(typeof(NativeSetSuccessHandler))]
	private static void onSetSuccess(string key, IntPtr onSuccessPtr, IntPtr onErrorPtr)
	{
		_TakeCallback(onErrorPtr);
		SetSuccessHandler onSuccess = _TakeCallback(onSuccessPtr) as SetSuccessHandler;
		if (onSuccess != null)
			onSuccess(key);
	}

	//! One error handler for all requests: the type of the caller's onError tells which request failed.
	[MonoPInvokeCallback(typeof(NativeErrorHandler))]
	private static void onError(string key, Error errorCode, string localValue, string remoteValue, IntPtr onSuccessPtr, IntPtr onErrorPtr)
	{
		_TakeCallback(onSuccessPtr);
		object onError = _TakeCallback(onErrorPtr);
		if (onError is GetErrorHandler getError)
			getError(key, errorCode);
		else if (onError is GetByAccountIdErrorHandler getByAccountIdError)
			getByAccountIdError(key, errorCode);
		else if (onError is SetErrorHandler setError)
			setError(key, errorCode, localValue, remoteValue);
	}

	/*! \class ClientBucket
	 * \brief ClientBucket开发者应用和服务器同步数据用的。
	 *  以开发者本身的账号ID创建一个用于标记为唯一的远程数据存储bucket，存储数据到一个指定的路径里. 
	*/
	public class ClientBucket {

		//! 访问存储的ClientBucket中指定的key来获得数据内容。
		/*!
		 * @param key 获取数据内容的key
		 * @param onSuccess 成功调用的回调函数
		 * @param onError 失败时回调函数
		 * 注意: 当一个key不存在时, get请求会失败且返回NoSuchKey
		*/
		public static void Get(string key, GetSuccessHandler onSuccess, GetErrorHandler onError)
		{
			_Get(BucketType.Client, key, onSuccess, onError);
		}

		//! 访问存储的ClientBucket中指定的key来获得数据内容。
		/*!
		 * @param accountIds 获取数据内容的账户ID
		 * @param key 获取数据内容的key
		 * @param onSuccess 成功调用的回调函数
		 * @param onError 失败时回调函数
		 * 注意: 当一个key不存在时, get请求会失败且返回NoSuchKey
		 */
		public static void Get(string[] accountIds, string key, GetByAccountIdHandler onSuccess, GetByAccountIdErrorHandler onError)
		{
			_Get(BucketType.Client, accountIds, key, onSuccess, onError);
		}

		//! 使用ClientBucket下定义的key修改存储的ClientBucket内容。
		/*!
		 * @param key 数据内容的key
		 * @param value 要修改的数据内容
		 * @param onSuccess 成功调用的回调函数.这只意味着请求发送到服务器
		 * @param onError 发生错误时的回调函数
		*/
		public static void Set(string key, string value, SetSuccessHandler onSuccess, SetErrorHandler onError)
		{
			_Set(BucketType.Client, key, value, onSuccess, onError);
		}
	}




	/*! \class UserBucket
	 * \brief UserBucket是一个远程数据储存服务，基于个人用户账号的数据读取传输。
	*/
	public class UserBucket {
		//! 访问该应用服务器下用户账号下的存储的UserBucket已设置key的数据内容
		/*
		 * @param key 获取数据内容的key
		 * @param onSuccess 成功调用的回调函数
		 * @param onError  发生错误时的回调函数
		 * 注意: 当一个key不存在时, 会返回NoSuchKey
		*/
		public static void Get(string key, GetSuccessHandler onSuccess, GetErrorHandler onError)
		{
			_Get(BucketType.User, key, onSuccess, onError);
		}

		//! 访问该应用服务器下用UserBucket中存储的业务参数数据value内容
		/*!
		 * @param accountIds 此应用下的多个账号ID
		 * @param key 获取数据内容的variable name
		 * @param onSuccess the value得到数据成功时
		 * @param onError 发生错误时的回调函数
		 * 注意: 当一个key不存在时, 会返回NoSuchKey
		*/
		public static void Get(string[] accountIds, string key, GetByAccountIdHandler onSuccess, GetByAccountIdErrorHandler onError)
		{
			_Get(BucketType.User, accountIds, key, onSuccess, onError);
		}

		//! 修改该应用服务器用户账号下的存储的UserBucket已设置key的数据内容
		/*!
		 * @param key 数据内容的key
		 * @param value 要修改的数据内容
		 * @param onSuccess 成功调用的回调函数.数据请求成功到服务器的情况下
		 * @param onError  发生错误时的回调函数
		*/
		public static void Set(string key, string value, SetSuccessHandler onSuccess, SetErrorHandler onError)
		{
			_Set(BucketType.User, key, value, onSuccess, onError);
		}
	}


	/*! \class DistributionChannelBucket
	 * \brief DistributionChannelBucket用于同一个分发渠道中的用户的数据存储。
	*/
	public class DistributionChannelBucket {
		//! 访问该应用服务器下用户账号下的存储的DistributionChannelBucket已设置key的数据内容
		/*
		 * @param key 获取数据内容的key
		 * @param onSuccess 成功调用的回调函数
		 * @param onError  发生错误时的回调函数
		 * 注意: 当一个key不存在时, 会返回NoSuchKey
		*/
		public static void Get(string key, GetSuccessHandler onSuccess, GetErrorHandler onError)
		{
			_Get(BucketType.DistributionChannel, key, onSuccess, onError);
		}

		//! 访问该应用服务器下用DistributionChannelBucket中存储的业务参数数据value内容
		/*!
		 * @param accountIds 此应用下的多个账号ID
		 * @param key 应用服务器中数据的key值
		 * @param onSuccess 成功调用的回调函数
		 * @param onError 发生错误时的回调函数
		 * 注意: 当一个key不存在时, 会返回NoSuchKey
		*/
		public static void Get(string[] accountIds, string key, GetByAccountIdHandler onSuccess, GetByAccountIdErrorHandler onError)
		{
			_Get(BucketType.DistributionChannel, accountIds, key, onSuccess, onError);
		}

		//! 修改该应用服务器用户账号下的存储的DistributionChannelBucket已设置key的数据内容
		/*!
		 * @param key 数据内容的key
		 * @param value 要修改的数据内容
		 * @param onSuccess 成功调用的回调函数.数据请求成功到服务器的情况下
		 * @param onError  发生错误时的回调函数
		*/
		public static void Set(string key, string value, SetSuccessHandler onSuccess, SetErrorHandler onError)
		{
			_Set(BucketType.DistributionChannel, key, value, onSuccess, onError);
		}
	}
}
