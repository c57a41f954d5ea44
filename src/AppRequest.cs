/*! \brief An app request sent to users of a social network.
 */
public class AppRequest
{
	//! Enum which specifies how the request reaches its users.
	public enum UserInteractionMode {
		Interactive,	/*!< The user confirms the request in the network's dialog. */
		Silent			/*!< The request goes straight to userIds. */
	}

	public UserInteractionMode userInteractionMode;
	public string[] userIds;	/*!< The ids of the users the request goes to. */
	public string title;
	public string message;
}
