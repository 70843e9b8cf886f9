/*
 * Keeps a tree of codex entries loaded from XML and, after loading, flattens it into one
 * depth-first list. Counts, unlocking and save handling all work on that flat list. Seen flags are
 * stored as bits keyed by list position, so the tree's order decides which bit each entry uses.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Node of the codex tree: CodexEntryList holds its children, and UnlockAt is the level name passed
/// to GetLevelCompleted.
/// </summary>
public class CodexEntry
{
	public List<CodexEntry> CodexEntryList = null;

	[XmlAttribute("StringID")]
	public string StringID;

	[XmlAttribute("TextContent")]
	public string TextContent;

	[XmlAttribute("ImageContent")]
	public string ImageContent;

	[XmlAttribute("UnlockAt")]
	public string UnlockAt;

	[NonSerialized]
	public bool Seen = false;

	[NonSerialized]
	public bool Unlocked = false;

	[NonSerialized]
	public bool Open = false;

	[NonSerialized]
	public int UIEntryIndex;
}

public class CodexData : PTXmlResource
{
	public List<CodexEntry> CodexEntryList = null;
	List<CodexEntry> m_linearList = null;

	/// <summary>
	/// Registers Load and Save with the save system. Both read m_linearList, so PostLoad must have
	/// built it before either runs.
	/// </summary>
	public CodexData()
	{
		GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
	}

	/// <summary>
	/// Flattens the codex tables for easier iteration.
	/// </summary>
	public void BuildLinearCodexEntryList()
	{
		m_linearList = new List<CodexEntry>();
		Add(CodexEntryList, m_linearList);
	}

	/// <summary>
	/// Pre-order walk: each entry is added before its children, so A with children B and C gives A,
	/// B, C.
	/// </summary>
	void Add(List<CodexEntry> sourceEntries, List<CodexEntry> targetList)
	{
		for (int index = 0; index < sourceEntries.Count; index++)
		{
			targetList.Add(sourceEntries[index]);

			Add(sourceEntries[index].CodexEntryList, targetList);
		}
	}

	public override void PostLoad()
	{
		base.PostLoad();
		BuildLinearCodexEntryList();
	}

	public int GetNumUnlocked()
	{
		int unlockedCount = 0;

		for (int index = 0; index < m_linearList.Count; index++)
		{
			if (m_linearList[index].Unlocked)
			{
				unlockedCount++;
			}
		}

		return unlockedCount;
	}

	public int GetNumEntries()
	{
		return m_linearList.Count;
	}

	public List<CodexEntry> GetLinearList()
	{
		return m_linearList;
	}

	public void Load(PTKeyValueStore kvs)
	{
		for (int index = 0; index < m_linearList.Count; index++)
		{
			m_linearList[index].Seen = kvs.GetBitFlag("Codex.Seen.Flags", index);
		}
	}

	/// <summary>
	/// A null UnlockAt means always unlocked, and every Open flag is reset. Entry 0 is then forced
	/// unlocked, so the list must not be empty.
	/// </summary>
	public void UpdateUnlocking()
	{
		for (int index = 0; index < m_linearList.Count; index++)
		{
			if (m_linearList[index].UnlockAt == null)
			{
				m_linearList[index].Unlocked = true;
			}
			else
			{
				m_linearList[index].Unlocked = GameDataUnlocking.GetLevelCompleted(m_linearList[index].UnlockAt);
			}
			m_linearList[index].Open = false;
		}

		// Always unlock Codex Entry 0
		m_linearList[0].Unlocked = true;
	}

	public void Save(PTKeyValueStore kvs)
	{
		for (int index = 0; index < m_linearList.Count; index++)
		{
			kvs.SetBitFlag("Codex.Seen.Flags", index, m_linearList[index].Seen);
		}
	}
	
	[XmlAttribute("Type")]
	public string Type
	{
		get { return "CodexData"; }
		set { }
	}
}
