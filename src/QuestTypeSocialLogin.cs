/*
 * Quest that asks the player to connect a social login. The copy constructor makes a per-slot
 * instance and points Facebook quests at the Facebook connect screen. The quest is offered only
 * while the base check passes, the internet is reachable and the login is not yet connected.
 * IsCompleted latches once the login is connected. Only Facebook is actually queried; every other
 * login reports as connected.
 */
using UnityEngine;



public class QuestTypeSocialLogin : QuestTypeBase
{
	public enum ELogin
	{
		Facebook	= 0,
		GameCenter	,
		Twitter		
	}

	/// <summary>
	/// Indexed by (int)m_login, so entries must follow the ELogin order.
	/// </summary>
	private static string[]	m_aStringIDs = 
	{
		"STR_QUEST_SOCIALLOGIN_FB_DESC"	,
		"STR_QUEST_SOCIALLOGIN_GC_DESC"	,
		"STR_QUEST_SOCIALLOGIN_TW_DESC"
	};

	ELogin	m_login;
	
	public QuestTypeSocialLogin()
	{
		m_isQuestDef = true;
	}

	public QuestTypeSocialLogin( QuestSettings settings, ELogin login ) : base( settings )
	{
		Settings	= settings;
		m_login		= login;

		m_isQuestDef = true;
	}

	public QuestTypeSocialLogin( QuestTypeSocialLogin src, EQuestSlot slot) : base( src, slot )
	{
		m_login = src.m_login;
		if ( m_login == ELogin.Facebook )
		{
			m_screen = EScreen.FacebookConnect;
		}
	}
	
	public override QuestTypeBase Instantiate(EQuestSlot slot)
	{
		return new QuestTypeSocialLogin( this, slot );
	}

	public override bool IsQuestValid()
	{
		if ( base.IsQuestValid() )
		{
			if ( !PTInternet.IsConnected() )
			{
				return false;
			}

			if ( !IsConnectedTo( m_login ) )
			{
				return true;
			}
		}
		return false;
	}

	public override string GetFormattedDescription()
	{
		return GameText.Get( m_aStringIDs[ (int)m_login ] );
	}

	public override string GetFormattedProgress()
	{
		return GameText.Get( "STR_QUEST_SOCIALLOGIN_NOTCONNECTED" );
	}
	
	public override bool IsCompleted()
	{
		// Completion latches: later calls return true even if the login is dropped.
		if ( !m_isCompleted && IsConnectedTo( m_login ) )
		{
			m_isCompleted = true;
		}
        return m_isCompleted;
	}

	public bool IsConnectedTo( ELogin login )
	{
		return login == ELogin.Facebook? PTFacebook.IsLoggedIn() : true;
	}
	public ELogin LoginType
	{
		set { m_login = value; }
		get { return m_login; }
	}
}
