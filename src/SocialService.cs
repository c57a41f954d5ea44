/*! \brief The social networks a request can be shared to.
 */
public enum SocialService
{
	Facebook,		/*!< Facebook social network. */
	SinaWeibo,		/*!< Weibo social network. */
	KakaoTalk		/*!< KakaoTalk network. */
}
