/*
 * Keeps a list of highlights, each an attackable reference with a highlight type. Each frame
 * outside melee mode it draws a rotating quad under every valid one, using the definition indexed
 * by its type, and drops those whose reference is no longer valid. Add ignores duplicates and
 * types without a definition, and Remove deletes the first match. GetInstance returns whichever
 * instance woke last.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class UnitHighlightDef
{
	public Material m_Material;
	public string m_Name = string.Empty;
	public float m_Scale = 3.0f;
	public float m_RotSpeed = 20.0f;
	public Vector3 m_Offset = Vector3.up * 0.1f;    
}
	
internal class UnitHighlight
{
	public UnitHighlight(AttackableObjectReference attackableRef, EUnitHighlightType highlightType)
	{
		m_AttackableRef = attackableRef;
		m_eHighlightType = highlightType;
		m_fFade = 1.0f;
		m_MtlInst = null;
	}
	
	public AttackableObjectReference m_AttackableRef;
	public EUnitHighlightType m_eHighlightType;
	public float m_fFade;
	/// <summary>
	/// Copied from the definition's material on first draw, so each highlight has its own instance.
	/// </summary>
	public Material m_MtlInst;
}


public class UnitHighlightManager : MonoBehaviour 
{
	public Mesh m_QuadMesh;
	public List<UnitHighlightDef> m_HighlightDefs = new List<UnitHighlightDef>();
	
	static UnitHighlightManager s_Instance;
	
	void Awake()
	{
		s_Instance = this;
	}
	
	public static UnitHighlightManager GetInstance()
	{
		return s_Instance;
	}
	
	public void Add(AttackableObjectReference attackableRef, EUnitHighlightType highlightType)
	{
		for(int i = 0; i < m_Highlights.Count; i ++)
		{
			if(m_Highlights[i].m_AttackableRef == attackableRef && m_Highlights[i].m_eHighlightType == highlightType)
				return;
		}
		
		int nTypeInt = (int)highlightType;
		// The type's integer value indexes m_HighlightDefs, so the list order must match the enum.
		if(m_HighlightDefs.Count <= nTypeInt || m_HighlightDefs[nTypeInt] == null)
		{
			// ERROR
			return;
		}
		
		UnitHighlight newHighlight = new UnitHighlight(attackableRef, highlightType);
		m_Highlights.Add(newHighlight);
		
		return;
	}
	
	public void Remove(AttackableObjectReference attackableRef, EUnitHighlightType highlightType)
	{
		for(int i = 0; i < m_Highlights.Count; i ++)
		{
			if(m_Highlights[i].m_AttackableRef == attackableRef && m_Highlights[i].m_eHighlightType == highlightType)
			{
				m_Highlights.RemoveAt(i);
				return;
			}
		}
	}
	
	void Update()
	{
		if(Game.GetInstance().IsInMeleeMode())
			return;
	
		// Walks backwards so RemoveAt does not skip the entry after a removed one.
		for(int i = m_Highlights.Count - 1; i >= 0; i--)
		{
			UnitHighlight curHighlight = m_Highlights[i];
			if(curHighlight.m_AttackableRef.IsValid())
			{
				AttackableObject attackable = curHighlight.m_AttackableRef.Attackable;
				var highlightDef = m_HighlightDefs[(int)curHighlight.m_eHighlightType];
				
				if(curHighlight.m_MtlInst == null)
				{
					curHighlight.m_MtlInst = new Material(highlightDef.m_Material);
				}
				
				// Scale follows the target's size, so a radius of 2 with m_Scale 3 gives a 6-unit
				// quad.
				float HLScale = attackable.ApproxRadius * highlightDef.m_Scale;
				Vector3 scale = new Vector3(HLScale, HLScale, HLScale);
				// Tilted 90 degrees about X and turned 30 degrees per second of level time about
				// Y.
				Matrix4x4 mtx = Matrix4x4.TRS(attackable.transform.position + highlightDef.m_Offset,
				                              Quaternion.Euler( 90f, Time.timeSinceLevelLoad * 30.0f, 0f), scale);
				
				Graphics.DrawMesh(m_QuadMesh, mtx, curHighlight.m_MtlInst, 0);
			}
			else    // Object has been killed off
			{
				m_Highlights.RemoveAt(i);
			}
		}
	}
	
	private List<UnitHighlight> m_Highlights = new List<UnitHighlight>();
}
