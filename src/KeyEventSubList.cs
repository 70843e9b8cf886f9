/*
 * Keeps a polymorphic list of subscriptions through Unity serialization, which stores list
 * elements by their declared field type and would drop subclass data. Before saving, each
 * subscription is copied into the list for its exact type, and its type name is appended to
 * m_Types. After loading, m_Types is walked in order to rebuild the mixed list. The per-type lists
 * and m_Types are only staging and are emptied after loading, so the runtime list is the single
 * source.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

//---------------------------------------------------------
[Serializable]
public class KeyEventSubList : ISerializationCallbackReceiver
{
	public List<string>	m_Types = new List<string>(); //string is type name, list index is the index in order, of the particular type within this list of types
    
    //---------------------------------------------------------
    // Serialized KeyEvents
    private const int k_iNumTypes = 8;
    private List<KeyEventSub> m_KeyEventSubs = new List<KeyEventSub>();                                                    //important that this is not serialized directly - inherited class doesn't work
    [SerializeField] public List<KeyEventSub_Cue>           m_KeyEventSubs_Cue              = new List<KeyEventSub_Cue>();
    [SerializeField] public List<KeyEventSub_Split>         m_KeyEventSubs_Split            = new List<KeyEventSub_Split>();
    [SerializeField] public List<KeyEventSub_Command>       m_KeyEventSubs_Command          = new List<KeyEventSub_Command>();
    [SerializeField] public List<KeyEventSub_Player>        m_KeyEventSubs_Player           = new List<KeyEventSub_Player>();
    [SerializeField] public List<KeyEventSub_KillUnit>      m_KeyEventSubs_KillUnit         = new List<KeyEventSub_KillUnit>();
    [SerializeField] public List<KeyEventSub_GameFeatures>  m_KeyEventSubs_GameFeatures     = new List<KeyEventSub_GameFeatures>();

    //---------------------------------------------------------
    // KEY EVENTS

    void ISerializationCallbackReceiver.OnBeforeSerialize()
    {
        // The staging lists are emptied first so each save writes only the current contents.
        ClearSerialisedLists();
		foreach(KeyEventSub KE in m_KeyEventSubs)
	    {
	        Type t = KE.GetType();
            // Matches exact types only. A new subclass needs its own list here, a branch in
            // OnAfterDeserialize and a Clear in ClearSerialisedLists; otherwise it is written to
            // m_Types with no data and skipped on load.
            if (t == typeof(KeyEventSub_Cue)) { m_KeyEventSubs_Cue.Add((KeyEventSub_Cue)KE); }
            if (t == typeof(KeyEventSub_Split)) { m_KeyEventSubs_Split.Add((KeyEventSub_Split)KE); }
            if (t == typeof(KeyEventSub_Command)) { m_KeyEventSubs_Command.Add((KeyEventSub_Command)KE); }
            if (t == typeof(KeyEventSub_Player)) { m_KeyEventSubs_Player.Add((KeyEventSub_Player)KE); }
            if (t == typeof(KeyEventSub_KillUnit)) { m_KeyEventSubs_KillUnit.Add((KeyEventSub_KillUnit)KE); }
            if (t == typeof(KeyEventSub_GameFeatures)) { m_KeyEventSubs_GameFeatures.Add((KeyEventSub_GameFeatures)KE); }

	        // Type.ToString gives the namespace-qualified name, which equals the plain class names
	        // compared on load because these classes have no namespace.
	        m_Types.Add(t.ToString());
        }
    }

    void ISerializationCallbackReceiver.OnAfterDeserialize()
    {

        // One read cursor per type list, with the six used slots following the order of the
        // branches below. Example: m_Types [Cue, Command, Cue] yields Cue[0], Command[0], Cue[1].
        int[] numOfType = new int[k_iNumTypes];
        for (int i = 0; i < k_iNumTypes; i++) { numOfType[i] = 0; }

        m_KeyEventSubs.Clear();
        foreach (string t in m_Types)
        {
            if (t == "KeyEventSub_Cue") { m_KeyEventSubs.Add(m_KeyEventSubs_Cue[numOfType[0]++]); }
            if (t == "KeyEventSub_Split") { m_KeyEventSubs.Add(m_KeyEventSubs_Split[numOfType[1]++]); }
            if (t == "KeyEventSub_Command") { m_KeyEventSubs.Add(m_KeyEventSubs_Command[numOfType[2]++]); }
            if (t == "KeyEventSub_Player") { m_KeyEventSubs.Add(m_KeyEventSubs_Player[numOfType[3]++]); }
            if (t == "KeyEventSub_KillUnit") { m_KeyEventSubs.Add(m_KeyEventSubs_KillUnit[numOfType[4]++]); }
            if (t == "KeyEventSub_GameFeatures") { m_KeyEventSubs.Add(m_KeyEventSubs_GameFeatures[numOfType[5]++]); }
	    }

	    ClearSerialisedLists();
    }

	//Ensures we don't accidentally re-log the serialised components after loading.
	private void ClearSerialisedLists()
	{
        m_Types.Clear();
        m_KeyEventSubs_Cue.Clear();
		m_KeyEventSubs_Split.Clear();
		m_KeyEventSubs_Command.Clear();
		m_KeyEventSubs_Player.Clear();
		m_KeyEventSubs_KillUnit.Clear();
		m_KeyEventSubs_GameFeatures.Clear();
	}

    public List<KeyEventSub> GetKeyEventSubs()
    {
        return m_KeyEventSubs;
    }
}
