/*
 * Spawns and tracks pooled effects on a character by string ID. Spawn looks up an entry in
 * Effects, takes an instance of its prefab from PTPoolManager, places it on the entry's attach
 * point with the chosen orientation, and records it. Update returns each tracked effect to the
 * pool once its IsFinished reports true. CleanUp returns all tracked effects at once.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Chooses which axis the effect's local up axis is turned onto when it spawns; Y adds no extra
/// rotation.
/// </summary>
public enum CharacterEffectOrientation
{
    X,
    Y,
    Z,
    NegativeX,
    NegativeY,
    NegativeZ
}

[System.Serializable]
public class CharacterEffectListEntry
{
    public string ID = string.Empty;
    public GameObject Prefab;
    public GameObject AttachPoint;
    public Vector3 AttachPos = Vector3.zero;
    public Quaternion AttachRot = Quaternion.identity;
    public CharacterEffectOrientation Orient = CharacterEffectOrientation.Y;
    public bool WorldSpace = false;

    /// <summary>
    /// When this is non-empty and the player has a power fist, FindByID uses the entry with this ID
    /// instead.
    /// </summary>
    public string SwapIDForPowerFist = string.Empty;
}

public class CharacterEffects : MonoBehaviour
{
    public List<CharacterEffectListEntry> Effects = new List<CharacterEffectListEntry>();

    private List<CharacterEffect> m_ActiveEffects = new List<CharacterEffect>();
    
	public void Init ()
    {

	}

    public void CleanUp()
    {
        // Every tracked effect is returned, finished or not, and the list is emptied after the
        // loop.
        for(int i = m_ActiveEffects.Count - 1; i >= 0; --i)
        {
            PTPoolManager.ReturnToPool(m_ActiveEffects[i].gameObject);
        }
        m_ActiveEffects.Clear();
    }
	
	void Update ()
    {
        // The loop walks backwards so RemoveAt does not shift an unvisited entry into the current
        // index.
        for (int i = m_ActiveEffects.Count - 1; i >= 0; --i)
        {
            if (m_ActiveEffects[i].IsFinished())
            {
                PTPoolManager.ReturnToPool(m_ActiveEffects[i].gameObject);
                m_ActiveEffects.RemoveAt(i);
            }
        }
    }

    public void Spawn(string strID)
    {
        CharacterEffectListEntry Entry = FindByID(strID);
        if(Entry != null)
        {
            GameObject spawnRef = Entry.Prefab;
            CharacterEffect FX = PTPoolManager.AllocFromPool(spawnRef, PTPoolManager.EObjectType.FX).GetComponent<CharacterEffect>();
            // Parenting without keeping world position makes AttachPos and the rotation below
            // local to the attach point, so every entry needs an AttachPoint.
            FX.transform.SetParent(Entry.AttachPoint.transform, false);
            FX.transform.localPosition = Entry.AttachPos;
            Quaternion NewRot = Entry.AttachRot;
            Quaternion DirRot = Quaternion.identity;
            if(Entry.Orient == CharacterEffectOrientation.X)
            {
                // For X, a -90° roll about Z turns the effect's local up axis onto +X.
                DirRot = Quaternion.Euler(0.0f, 0.0f, -90.0f);
            }
            if (Entry.Orient == CharacterEffectOrientation.Z)
            {
                DirRot = Quaternion.Euler(-90.0f, 0.0f, 0.0f);
            }
            if (Entry.Orient == CharacterEffectOrientation.NegativeX)
            {
                DirRot = Quaternion.Euler(0.0f, 0.0f, 90.0f);
            }
            if (Entry.Orient == CharacterEffectOrientation.NegativeY)
            {
                DirRot = Quaternion.Euler(0.0f, 0.0f, 180.0f);
            }
            if (Entry.Orient == CharacterEffectOrientation.NegativeZ)
            {
                DirRot = Quaternion.Euler(90.0f, 0.0f, 0.0f);
            }
            // AttachRot is applied first, and the orientation rotation is applied on top of it.
            FX.transform.localRotation = DirRot * NewRot;
            if(Entry.WorldSpace)
            {
                // World-space effects keep the pose just computed but stop following the attach
                // point.
                FX.transform.SetParent(null, true);
            }
            m_ActiveEffects.Add(FX);
        }
    }

    private CharacterEffectListEntry FindByID(string strID)
    {
        for (int i = 0; i < Effects.Count; i++)
        {
            if (Effects[i].ID == strID)
            {
                // The swap applies only when the swap ID is non-empty. The replacement is found by
                // recursion, which returns null if no entry has that ID, and Spawn then does
                // nothing.
                if(Effects[i].SwapIDForPowerFist != null && 
                    Effects[i].SwapIDForPowerFist != string.Empty)
                {
                    //Only do this on specific effects
                    bool hasPowerFist = Game.GetInstance().GetPlayer().HasPowerFist();
                    if(hasPowerFist)
                    {
                        return FindByID(Effects[i].SwapIDForPowerFist);
                    }
                }
                // With duplicate IDs, the first matching entry wins.
                return Effects[i];
            }
        }
        return null;
    }
}
