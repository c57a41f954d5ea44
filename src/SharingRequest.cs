/*! \brief The data of a post to be shared. Passed by ref to native code, so its fields are its layout.
 */
public struct SharingRequest
{
	public string title;		/*!< The title of the post. */
	public string message;		/*!< The text of the post. */
}
