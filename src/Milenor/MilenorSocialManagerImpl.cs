/*
 * Bridges social sharing and app requests to native code. Initialize registers three static
 * handlers with the native side once. Share and SendAppRequest pin the caller's two callbacks as
 * GCHandles and pass their addresses along with the request. Native code answers by calling one of
 * the static handlers with both addresses. That handler frees both handles and invokes the
 * caller's matching callback, so each request keeps its callbacks alive until an answer arrives.
 */
using System;
using System.Runtime.InteropServices;
using AOT;

namespace Milenor
{
	internal class MilenorSocialManagerImpl
	{
		/// <summary>
		/// Copy of AppRequest handed to native code by ref, with the user id array joined into one
		/// comma-separated string.
		/// </summary>
		private struct AppRequestInternal
		{
			public AppRequest.UserInteractionMode userInteractionMode;
			public string userIds;
			public string title;
			public string message;
		}

		/// <summary>
		/// These are the shapes of the native-facing handlers; the two IntPtr values are the
		/// GCHandle addresses that Share or SendAppRequest sent with the request.
		/// </summary>
		private delegate void ShareSuccessHandler(string sharedPostId, SocialService service, IntPtr onSuccessPtr, IntPtr onErrorPtr);
		private delegate void SendAppRequestSuccessHandler(SocialService service, IntPtr onSuccessPtr, IntPtr onErrorPtr);
		private delegate void ErrorHandler(MilenorSocialManager.RequestError error, SocialService service, IntPtr onSuccessPtr, IntPtr onErrorPtr);

		[DllImport ("__Internal")]
		private static extern void _milenor_social_manager_share(ref SharingRequest request, SocialService service, IntPtr onSuccess, IntPtr onError);
		[DllImport ("__Internal")]
		private static extern void _milenor_social_manager_send_app_request(ref AppRequestInternal request, SocialService service, IntPtr onSuccess, IntPtr onError);
		[DllImport ("__Internal")]
		private static extern void _milenor_social_manager_setCallbacks(ShareSuccessHandler shareSuccessHandler, SendAppRequestSuccessHandler sendAppRequestSuccessHandler, ErrorHandler errorHandler);

		/// <summary>
		/// Makes repeated Initialize calls, for example from several MilenorSocialManager
		/// components, register the handlers only once.
		/// </summary>
		private static bool _IsInitialized = false;

		//! Kept here, since native code holds only the thunks, which go once their delegates are collected.
		private static readonly ShareSuccessHandler _ShareSuccessHandler = onShareSuccess;
		private static readonly SendAppRequestSuccessHandler _SendAppRequestSuccessHandler = onSendAppRequestSuccess;
		private static readonly ErrorHandler _ErrorHandler = onError;

		public static void Initialize()
		{
			if (_IsInitialized)
				return;
			_milenor_social_manager_setCallbacks(_ShareSuccessHandler, _SendAppRequestSuccessHandler, _ErrorHandler);
			_IsInitialized = true;
		}

		public static void Share(SharingRequest request, SocialService service, MilenorSocialManager.ShareSuccessHandler onSuccess, MilenorSocialManager.ErrorHandler onError)
		{
			// Two handles are allocated per request and freed only when native code calls back, so
			// a request that never gets an answer keeps both callbacks alive.
			_milenor_social_manager_share(ref request, service, _AllocGCHandlePtr(onSuccess), _AllocGCHandlePtr(onError));
		}

		public static void SendAppRequest(AppRequest request, SocialService service, MilenorSocialManager.SendAppRequestSuccessHandler onSuccess, MilenorSocialManager.ErrorHandler onError)
		{
			AppRequestInternal requestInternal = new AppRequestInternal();
			requestInternal.userInteractionMode = request.userInteractionMode;
			// For userIds {"a","b"} this gives "a,b"; an empty array gives an empty string, and
			// null stays null.
			requestInternal.userIds = request.userIds == null ? null : string.Join(",", request.userIds);
			requestInternal.title = request.title;
			requestInternal.message = request.message;
			_milenor_social_manager_send_app_request(ref requestInternal, service, _AllocGCHandlePtr(onSuccess), _AllocGCHandlePtr(onError));
		}

		private static IntPtr _AllocGCHandlePtr(Delegate callback)
		{
			// A null callback is allowed: the handle then has a null Target, which the success and
			// error handlers test for before calling.
			return GCHandle.ToIntPtr(GCHandle.Alloc(callback));
		}

		//! Takes back the callback behind ptr and frees its handle.
		private static T _TakeCallback<T>(IntPtr ptr) where T : class
		{
			// Target is read before the handle is freed, since the address is invalid afterwards;
			// a Target of another type yields null through as.
			T callback = GCHandle.FromIntPtr(ptr).Target as T;
			_FreeGCHandleForPtr(ptr);
			return callback;
		}

		private static void _FreeGCHandleForPtr(IntPtr ptr)
		{
			GCHandle.FromIntPtr(ptr).Free();
		}

		[MonoPInvokeCallback(typeof(ShareSuccessHandler))]
		private static void onShareSuccess(string sharedPostId, SocialService service, IntPtr onSuccessPtr, IntPtr onErrorPtr)
		{
			// Only one handler runs per request, so it frees the handle of the callback that will
			// never be called before taking its own.
			_FreeGCHandleForPtr(onErrorPtr);
			MilenorSocialManager.ShareSuccessHandler onSuccess = _TakeCallback<MilenorSocialManager.ShareSuccessHandler>(onSuccessPtr);
			if (onSuccess != null)
				onSuccess(sharedPostId, service);
		}

		[MonoPInvokeCallback(typeof(SendAppRequestSuccessHandler))]
		private static void onSendAppRequestSuccess(SocialService service, IntPtr onSuccessPtr, IntPtr onErrorPtr)
		{
			_FreeGCHandleForPtr(onErrorPtr);
			MilenorSocialManager.SendAppRequestSuccessHandler onSuccess = _TakeCallback<MilenorSocialManager.SendAppRequestSuccessHandler>(onSuccessPtr);
			if (onSuccess != null)
				onSuccess(service);
		}

		[MonoPInvokeCallback(typeof(ErrorHandler))]
		private static void onError(MilenorSocialManager.RequestError error, SocialService service, IntPtr onSuccessPtr, IntPtr onErrorPtr)
		{
			_FreeGCHandleForPtr(onSuccessPtr);
			MilenorSocialManager.ErrorHandler onError = _TakeCallback<MilenorSocialManager.ErrorHandler>(onErrorPtr);
			if (onError != null)
				onError(error, service);
		}
	}
}
