/*
 * Keeps a mixed list of KeyEvent subclasses through Unity serialization. Before serializing, it
 * splits the list into one list per concrete type plus an ordered list of type names; after
 * deserializing, it rebuilds the mixed list in its original order. Between the two callbacks only
 * m_KeyEvents holds the events, because the typed lists and m_Types are emptied once it is
 * rebuilt.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class KeyEventList : ISerializationCallbackReceiver
{
	/// <summary>
	/// One counter slot per typed list, indexed 0 to 3 in the order OnAfterDeserialize uses.
	/// </summary>
	private	const int k_iNumTypes = 4;
	
	private	List<KeyEvent>						m_KeyEvents						= new List<KeyEvent>();
	
	[UnityEngine.SerializeField]
	public	List<KeyEvent_UnitDestroyed>		m_KeyEvents_UnitDestroyed		= new List<KeyEvent_UnitDestroyed>();
	public	List<KeyEvent_ObjectiveCompleted>	m_KeyEvents_ObjectiveCompleted	= new List<KeyEvent_ObjectiveCompleted>();
	public	List<KeyEvent_PlayerReachedPoint>	m_KeyEvents_PlayerReachedPoint	= new List<KeyEvent_PlayerReachedPoint>();
	public 	List<KeyEvent_UnitHealthUnder>		m_KeyEvents_UnitHealthUnder		= new List<KeyEvent_UnitHealthUnder>();
	
	public List<string>								m_Types							= new List<string>();

	// CTORS
	public KeyEventList()
	{
		
	}

	// Function comes from interface ISerializationCallbackReceiver
	void ISerializationCallbackReceiver.OnBeforeSerialize()
	{
		// Clearing first keeps repeated serializations from appending duplicates.
		ClearSerialisedLists();
		foreach (KeyEvent ev in m_KeyEvents)
		{
			System.Type type = ev.GetType();
			// Types are compared exactly, so a subclass of one of these types goes into no list,
			// yet its name is still recorded below.
			if (type == typeof(KeyEvent_UnitDestroyed)) m_KeyEvents_UnitDestroyed.Add((KeyEvent_UnitDestroyed)ev);
			if (type == typeof(KeyEvent_ObjectiveCompleted)) m_KeyEvents_ObjectiveCompleted.Add((KeyEvent_ObjectiveCompleted)ev);
			if (type == typeof(KeyEvent_PlayerReachedPoint)) m_KeyEvents_PlayerReachedPoint.Add((KeyEvent_PlayerReachedPoint)ev);
			if (type == typeof(KeyEvent_UnitHealthUnder)) m_KeyEvents_UnitHealthUnder.Add((KeyEvent_UnitHealthUnder)ev); 
			m_Types.Add(type.ToString());
		}
	}

	// Function comes from interface ISerializationCallbackReceiver
	void ISerializationCallbackReceiver.OnAfterDeserialize()
	{
		int[] aiListCount = new int[k_iNumTypes];
		for (int iType = 0; iType < k_iNumTypes; ++iType)
			aiListCount[iType] = 0;

		m_KeyEvents.Clear();

		foreach (string type in m_Types)
		{
			int i;
			// Each counter picks the next unused entry of its list. For example, names
			// KeyEvent_UnitDestroyed, KeyEvent_PlayerReachedPoint, KeyEvent_UnitDestroyed with
			// lists [A, C] and [B] give A, B, C.
			if (type == "KeyEvent_UnitDestroyed") m_KeyEvents.Add(m_KeyEvents_UnitDestroyed[i = aiListCount[0]++]);
			if (type == "KeyEvent_ObjectiveCompleted") m_KeyEvents.Add(m_KeyEvents_ObjectiveCompleted[i = aiListCount[1]++]);
			if (type == "KeyEvent_PlayerReachedPoint") m_KeyEvents.Add(m_KeyEvents_PlayerReachedPoint[i = aiListCount[2]++]);
			if (type == "KeyEvent_UnitHealthUnder") m_KeyEvents.Add(m_KeyEvents_UnitHealthUnder[i = aiListCount[3]++]);
		}

		ClearSerialisedLists();
	}
	
	private void ClearSerialisedLists()
	{
		m_Types.Clear();
		m_KeyEvents_UnitDestroyed.Clear();
		m_KeyEvents_ObjectiveCompleted.Clear();
		m_KeyEvents_PlayerReachedPoint.Clear();
		m_KeyEvents_UnitHealthUnder.Clear();
	}
	
	public List<KeyEvent> GetKeyEvents()
	{
		return m_KeyEvents;
	}
}
