using System;
using UnityEngine;
using Milenor;

/*! \brief This class represents the data the social network has of the user as public profile.
 */
public class MilenorSocialNetworkProfile
{
	//! Enum which specifies possible social network type.
	public enum SocialNetwork {
		/// <summary>
		/// Implicit numbering from 0 in declaration order. Reordering members changes their integer
		/// values.
		/// </summary>
		Unknown,			/*!< Social network unknown/unsupported. */
		FacebookNetwork,	/*!< Facebook social network. */
		SinaWeiboNetwork,	/*!< Weibo social network. */
		PlatformNetwork,	/*!< Platform network. */
		KakaoTalkNetwork,	/*!< KakaoTalk network. */
	}

	SocialNetwork m_socialNetwork;
	string m_uid;
	string m_name;
	string m_avatarUrl;
	string m_description;

	/// Properties

	//! The UID of the player.
	public string UID
	{
		// Only a setter is declared, so the value cannot be read back through this property.
		set
		{
			m_uid = value;
		}
	}

	//! The name of the player.
	public string Name
	{
		set
		{
			m_name = value;
		}
	}

	public SocialNetwork UserSocialNetwork
	{
		set
		{
			m_socialNetwork = value;
		}
	}

	//! The URL path of the user avatar.
	public string AvatarUrl
	{
		set
		{
			m_avatarUrl = value;
		}
	}

	public string Description
	{
		set
		{
			m_description = value;
		}
	}
}
