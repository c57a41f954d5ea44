using System;

using UnityEngine;

/*! \brief This class calls the SocialManager of current target social network.
 */
public class MilenorSocialManager : MonoBehaviour
{
	//! Enum which specifies possible error codes.
	public enum RequestError {
		/// <summary>
		/// Values are passed as integers from native code through the Impl ErrorHandler, so they
		/// must stay 0 and 1.
		/// </summary>
		CANCELED = 0,					/*!< The user cancled the sharing request. */
		FAILED = 1						/*!< The sharing request failed. */
	};

	//! Called when the sharing was successful.
	/*!
	  \param sharedPostId The API-specific post id of the shared post
	  \param service The service to which the sharing request was performed
	*/
	public delegate void ShareSuccessHandler(string sharedPostId, SocialService service);

	//! Called when the app request was sent successfully.
	/*!
	  \param service The service to which the sharing request was performed
	  */
	public delegate void SendAppRequestSuccessHandler(SocialService service);

	//! Called when the sharing failed.
	/*!
	  \param error Enum which reflects the happened error.
	  \param service The service to which the sharing request was performed
	*/
	public delegate void ErrorHandler(RequestError error, SocialService service);

	//! Share a sharing request using currently selected target service.
	/*!
	  \param request The request contains the data which will be shared
	  \param service The service to be shared
	  \param onSuccess The callback which should be called when the sharing was successful
	  \param onError The callback which should be called when the sharing failed
	*/
	public static void Share(SharingRequest request, SocialService service, ShareSuccessHandler onSuccess, ErrorHandler onError)
	{
		Milenor.MilenorSocialManagerImpl.Share(request, service, onSuccess, onError);
	}

	//! Send an app request using currently selected target service.
	/*!
	  \param request The request contains the data which will be shared
	  \param service The service to be shared
	  \param onSuccess The callback which should be called when the sharing was successful
	  \param onError The callback which should be called when the sharing failed
	*/
	public static void SendAppRequest(AppRequest request, SocialService service, SendAppRequestSuccessHandler onSuccess, ErrorHandler onError)
	{
		Milenor.MilenorSocialManagerImpl.SendAppRequest(request, service, onSuccess, onError);
	}


	/// <summary>
	/// Unity invokes Awake by exact name when the component is created. Renaming it stops the call.
	/// </summary>
	void Awake()
	{
		Milenor.MilenorSocialManagerImpl.Initialize();
	}
}
