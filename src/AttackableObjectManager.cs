/*
 * A static registry of every live attackable with per-tag and per-type counts, plus area blast
 * damage, lookup queries and choice of the enemy health bar. AddObject and RemoveObject keep
 * s_AllObjects, both count dictionaries and each object's Ref in step, and pass type counts to the
 * procedural map manager when one is set. Between two Process calls, AttackableHealthbarCandidate
 * keeps the highest-damage target; Process promotes it into the displayed bar under timing rules,
 * then clears it. AttackableObjectReference lets holders detect that an object has been removed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AttackableObjectManager
{
	/// <summary>
	/// Kept in insertion order, so GetFirstActiveObjectRefWithID returns the earliest added match.
	/// </summary>
	private static List<AttackableObject> s_AllObjects = new List<AttackableObject> ();

	/// <summary>
	/// Counts drop to zero on removal but their keys are kept.
	/// </summary>
	private static Dictionary<string, int> s_ObjectCountsByTag = new Dictionary<string, int>();
	
	private static Dictionary<Type, int> s_ObjectCountsByType = new Dictionary<Type, int>();
	
	private static AttackableObjectReference s_CurrentEnemyHealthBar = null;
	/// <summary>
	/// Best target seen since the last Process; the current field is what the bar shows.
	/// </summary>
	private static AttackableObjectReference s_CandidateEnemyHealthBar = null;
	
	private static float s_fCandidateEnemyHealthBarDamage = 0.0f;
	/// <summary>
	/// Seconds since the displayed bar was last chosen; set to 100 in melee mode.
	/// </summary>
	private static float s_fCurrentHealthBarTimer = 0.0f;

	private static ProceduralMapEnemyManager s_ProceduralMapEnemyManager = null;

	/// <summary>
	/// Timers, candidate damage and the procedural map manager are left as they are.
	/// </summary>
	public static void Reset()
	{
		s_AllObjects.Clear ();
		s_ObjectCountsByTag.Clear();
		s_ObjectCountsByType.Clear();
		s_CurrentEnemyHealthBar = null;
		s_CandidateEnemyHealthBar = null;
	}// Reset()

	public static void Init()
	{
	}

	public static void Process()
	{
		if ( Game.GetInstance().IsInMeleeMode() )
		{
			s_CurrentEnemyHealthBar = Game.GetInstance().GetPlayer().GetMeleeOpponent().Ref;
			// A timer of 100 makes the bar clear on the first Process after melee ends, because it
			// is already past 2 s.
			s_fCurrentHealthBarTimer = 100.0f;
		}
		else if ( s_CurrentEnemyHealthBar != null )
		{
			s_fCurrentHealthBarTimer += Time.deltaTime;

			// Candidates are ignored for the first 0.35 s so the bar cannot switch faster than
			// that. Between 0.35 s and 2 s any candidate, including the same object, takes over
			// and restarts the timer. With none for over 2 s the bar clears.
			if ( s_fCurrentHealthBarTimer > 0.35f )
			{
				if ( s_fCurrentHealthBarTimer > 2.0f )
				{
					s_CurrentEnemyHealthBar = null;
				}
				else if ( s_CandidateEnemyHealthBar != null )
				{
					s_CurrentEnemyHealthBar = s_CandidateEnemyHealthBar;
					s_fCurrentHealthBarTimer = 0.0f;
				}
			}
		}
		else if ( s_CandidateEnemyHealthBar != null )
		{
			s_CurrentEnemyHealthBar = s_CandidateEnemyHealthBar;
			s_fCurrentHealthBarTimer = 0.0f;
		}
		
		// Candidates last one Process cycle only.
		s_fCandidateEnemyHealthBarDamage = 0.0f;
		s_CandidateEnemyHealthBar = null;

		if ( s_ProceduralMapEnemyManager != null )
		{
			s_ProceduralMapEnemyManager.Update( Time.deltaTime );
		}
	}

	public static AttackableObjectReference GetCurrentEnemyForHealthBar()
	{
		return s_CurrentEnemyHealthBar;
	}

	public static void AddObject( AttackableObject obj )
	{
		// Adding an object already in the registry does nothing, so counts are not inflated.
		if ( false == s_AllObjects.Contains( obj ) )
		{
			s_AllObjects.Add( obj );
			obj.Ref.OnObjectAdd( obj );

			// count
			int iCountForTag = 0;
			// A missing key leaves 0, so the first object with a tag stores 1.
			s_ObjectCountsByTag.TryGetValue( obj.AttackableTag, out iCountForTag );
			s_ObjectCountsByTag[ obj.AttackableTag ] = ++iCountForTag;

			int iCountForType = 0;
			s_ObjectCountsByType.TryGetValue( obj.GetType(), out iCountForType );
			s_ObjectCountsByType[ obj.GetType() ] = ++iCountForType;
			
			if ( s_ProceduralMapEnemyManager != null )
			{
				s_ProceduralMapEnemyManager.UpdateObjectTypeCount( obj.GetType(), iCountForType );
			}
		}
	}

	public static void RemoveObject( AttackableObject obj )
	{
		if ( s_AllObjects.Contains( obj ) )
		{
			// The reference is invalidated first, so holders see IsValid false from now on.
			obj.Ref.OnObjectRemoved();

			s_AllObjects.Remove( obj );

			// count
			int iCountForTag = 1;
			s_ObjectCountsByTag.TryGetValue( obj.AttackableTag, out iCountForTag );
			s_ObjectCountsByTag[ obj.AttackableTag ] = --iCountForTag;
			
			int iCountForType = 1;
			s_ObjectCountsByType.TryGetValue( obj.GetType(), out iCountForType );
			s_ObjectCountsByType[ obj.GetType() ] = --iCountForType;

			if ( s_ProceduralMapEnemyManager != null )
			{
				s_ProceduralMapEnemyManager.UpdateObjectTypeCount( obj.GetType(), iCountForType );
			}
		}
	}

	// helper struct for blast damage
	private struct BlastDamage
	{
		public AttackableObject m_Attackable;
		public float m_fDmgScale;
	};

	private static List<BlastDamage> s_ObjectsHitByBlast = new List<BlastDamage>();

	public static void ApplyDamage( AttackInfo atk, AttackableObject directHit )
	{
		if ( directHit != null )
		{
			// The direct target takes the full hit first and is excluded from the blast below.
			atk.DirectHit = true;
			directHit.OnAttacked( atk );
		}
		
		if ( atk.DamageType == AttackDamageType.AOE && atk.AoEPercentage > 0.0f )
		{
			int iNumAttackables = s_AllObjects.Count;

			// Squared distances avoid a square root for every object outside the radius.
			float fRadiusSqr = atk.BlastRadius*atk.BlastRadius;
			// The blast pool, e.g. 100 damage at AoEPercentage 0.5 gives 50.
			float fRemainingDmg = atk.Damage * atk.AoEPercentage;

			// search all the attackables for things near the blast
			for ( int i=0; i < iNumAttackables; ++i )
			{
				AttackableObject attackable = s_AllObjects[ i ];
				if ( attackable != directHit ) // skip the direct hit someone
				{
					Vector3 vPos = attackable.gameObject.transform.position;
					// Distance is measured to the object's mid-height, not its pivot.
					vPos.y += attackable.ApproxHeight * 0.5f;

					// is it within the blast radius?
					Vector3 vPosDelta = atk.HitPos - vPos;
					if ( vPosDelta.sqrMagnitude < fRadiusSqr )
					{
						float fDist = vPosDelta.magnitude;

						float fDmgScale = 1.0f;
						// With FalloffPercentage 1 nothing inside the strict radius test passes
						// the start distance, so every hit takes full scale.
						float fFalloffStartDist = atk.BlastRadius * atk.FalloffPercentage;
						if ( fDist > fFalloffStartDist )
						{
							// Example: radius 10 with FalloffPercentage 0.5 starts falloff at 5; a
							// unit at 8 gets 1 - (8 - 5) / (10 - 5) = 0.4.
							float fFalloffT = 1.0f - ( ( fDist - fFalloffStartDist ) / ( atk.BlastRadius - fFalloffStartDist ) );
							fDmgScale *= fFalloffT;// use a falloff index
						}

						BlastDamage blast;
						blast.m_Attackable = attackable;
						blast.m_fDmgScale = fDmgScale;
						// Hits are gathered first, so the scan over s_AllObjects finishes before
						// any OnAttacked runs.
						s_ObjectsHitByBlast.Add(blast);
					}
				}
			}

			// how many kills are due to the blast? if enough, an achievement is awarded
			int iBlastKills = 0;

			// hit all those near by attackables
			for ( int i=0; i < s_ObjectsHitByBlast.Count; ++i )
			{
				BlastDamage blast = s_ObjectsHitByBlast[i];

				// The same atk is rewritten per target: scale times pool, e.g. 0.4 × 50 = 20,
				// aimed at mid-height with an upward normal.
				atk.Damage = blast.m_fDmgScale * fRemainingDmg;
				atk.DirectHit = false;
				atk.HitPos = blast.m_Attackable.gameObject.transform.position + Vector3.up*(blast.m_Attackable.ApproxHeight * 0.5f);
				atk.HitNormal = Vector3.up;

				blast.m_Attackable.OnAttacked( atk );

				// if died we increase the count
				if( atk.Source == AttackSource.Player && blast.m_Attackable.IsDead() )
				{
					iBlastKills++;
				}
			}

			s_ObjectsHitByBlast.Clear();

			// Reported for player battle-cannon blasts even when the kill count is 0.
			if( atk.Source == AttackSource.Player && atk.Type == AttackType.BattleCannon )
			{
				AchievementManager.GetInstance().OnBattleCannonBlastKills( iBlastKills );
			}
		}
	}

	/// <summary>
	/// Reads from the dictionary; an unknown tag returns 0.
	/// </summary>
	public static int GetActiveObjectCount( string strAttackableObjectTag )
	{
		int iCountForTag = 0;
		s_ObjectCountsByTag.TryGetValue( strAttackableObjectTag, out iCountForTag );
		
		return iCountForTag;
	}

	public static int GetActiveObjectCount( System.Type objectType )
	{
		int iCountForType = 0;
		s_ObjectCountsByType.TryGetValue( objectType, out iCountForType );

		return iCountForType;
	}

	public static int GetTotalActiveObjectCount( bool bHostileOnly )
	{
		if( bHostileOnly == false )
		{
			return s_AllObjects.Count;
		}
		else
		{
			int iNumObjHostile = 0;

			for( int i = 0; i < s_AllObjects.Count; ++i )
			{
				if( s_AllObjects[i].IsFriendly() == false )
				{
					iNumObjHostile++;
				}
			}

			return iNumObjHostile;
		}
	}

	/// <summary>
	/// Matches T or, when allowed, a subclass. hostile true keeps non-friendly objects and false
	/// keeps friendly ones. Returns null when nothing matches.
	/// </summary>
	public static AttackableObjectReference GetRandomAttackableOfType<T>( bool hostile, bool allowSubtypes = true )
	{
		List<AttackableObject> options = new List<AttackableObject>();
		foreach( var attackable in s_AllObjects )
		{
			if( attackable.GetType() == typeof( T ) || ( allowSubtypes && attackable.GetType().IsSubclassOf( typeof( T ) ) ) )
			{
				if( hostile )
				{
					if( !attackable.IsFriendly() )
						options.Add( attackable );
				} else if( attackable.IsFriendly() )
					options.Add( attackable );
			}
		}

		if( options.Count > 0 )
		{
			int idx = UnityEngine.Random.Range( 0, options.Count );
			return options[idx].Ref;
		}

		return null;
	}

	public static int GetActiveObjectCountWithFlags( bool bHostileOnly, int iSpawnerFlags )
	{
		int iNumObjMatchingTagAndFlags = 0;
		for( int i = 0; i < s_AllObjects.Count; ++i )
		{
			// if we only care about hostiles, and the obj is not a hostile, then skip
			if( s_AllObjects[i].IsFriendly() && bHostileOnly )
			{
				continue;
			}
			
			// check if all the requested flags are set on the object's spawner flags.
			if( ( s_AllObjects[i].GetSpawnerFlags() & iSpawnerFlags ) == iSpawnerFlags )
			{
				iNumObjMatchingTagAndFlags++;
			}
		}
		
		return iNumObjMatchingTagAndFlags;
	}

	public static int GetActiveObjectCountWithID( string unitID )
	{
		int iNumObjWithID = 0;

		if( unitID == string.Empty )
			return 0;

		for( int i = 0; i<s_AllObjects.Count; ++i )
		{
			if( s_AllObjects[i].UnitID == unitID )
				iNumObjWithID++;
		}

		return iNumObjWithID;
	}

	public static List<AttackableObject> GetActiveObjectsWithID( string unitID )
	{
		List<AttackableObject> attackables = new List<AttackableObject>();

		// Empty ID returns null, while an ID with no matches returns an empty list.
		if( unitID == string.Empty )
			return null;

		for( int i = 0; i<s_AllObjects.Count; ++i )
		{
			if( s_AllObjects[i].UnitID == unitID )
				attackables.Add( s_AllObjects[i] );
		}

		return attackables;
	}

	public static AttackableObjectReference GetRandomObjectRefWithID( string unitID )
	{
		List<AttackableObjectReference> refs = new List<AttackableObjectReference>();

		if( unitID == string.Empty )
			return null;

		for( int i = 0; i<s_AllObjects.Count; ++i )
		{
			if( s_AllObjects[i].UnitID == unitID )
			{
				refs.Add( s_AllObjects[i].Ref );
			}
		}

		if( refs.Count == 0 )
			return null;

		int idx = UnityEngine.Random.Range( 0, refs.Count );
		var matches = refs.ToArray();
		return matches[idx];
	}

	public static AttackableObjectReference GetFirstActiveObjectRefWithID( string unitID )
	{
		if( unitID == string.Empty )
			return null;
		
		for( int i = 0; i < s_AllObjects.Count; ++i )
		{
			if( s_AllObjects[i].UnitID == unitID )
			{
				return s_AllObjects[i].Ref;
			}
		}
		
		return null;
	}

	public static void KillAllAttackableObjectsWithID( string unitID, AttackSource source )
	{
		// This guard keeps the null result for an empty ID out of the loop below.
		if( unitID == string.Empty )
			return;
		
		List<AttackableObject> attackables = GetActiveObjectsWithID( unitID );

		foreach( var attackable in attackables )
		{
			// Iterates a separate list, so any removal done by Kill does not disturb the loop.
			attackable.Kill( AttackType.Large, source );
		}
	}

	public static List<AttackableObject> GetActiveObjectsByType( System.Type attackableType, bool includeDerivedTypes = false )
	{
		List<AttackableObject> attackables = new List<AttackableObject>();

		for( int i = 0; i<s_AllObjects.Count; ++i )
		{
			// Without includeDerivedTypes only the exact type matches.
			if( s_AllObjects[i].GetType() == attackableType || ( includeDerivedTypes && s_AllObjects[i].GetType().IsSubclassOf( attackableType ) ) )
				attackables.Add( s_AllObjects[i] );
		}

		return attackables;
	}

	public static void GetHostileObjectPositions( List<Vector3> points, out float fMinY, out float fMaxY )
	{
		// These bounds stay at their extremes when no hostile is added; points is appended to, not
		// cleared.
		fMinY = float.MaxValue;
		fMaxY = float.MinValue;

		for( int i = 0; i < s_AllObjects.Count; ++i )
		{
			AttackableObject obj = s_AllObjects[i];

			if( obj.IsFriendly() )
				continue;

			// if the hostile is behind us, then skip it as we don't want to look at it
			if( !obj.IsLookedAt() )
				continue;

			Vector3 vPos = s_AllObjects[i].gameObject.transform.position;
			points.Add( vPos );

			// The top bound includes the object's height, the bottom bound uses only its pivot.
			if( vPos.y + obj.ApproxHeight * 1.0f > fMaxY )
			{
				fMaxY = vPos.y + obj.ApproxHeight * 1.0f;
			}
			
			if( vPos.y < fMinY )
			{
				fMinY = vPos.y;
			}
		}
	}

	public static void GetHostileObjects( List<AttackableObject> objs )
	{
		for( int i = 0; i < s_AllObjects.Count; ++i )
		{
			AttackableObject obj = s_AllObjects[i];
			
			if( obj.IsFriendly() )
				continue;
			
			// if the hostile is behind us, then skip it as we don't want to look at it
			if( !obj.IsLookedAt() )
				continue;

			objs.Add( obj );
		}
	}

	public static void GetEnemyObjects( List<AttackableObject> objs )
	{
		for( int i = 0; i < s_AllObjects.Count; ++i )
		{
			AttackableObject obj = s_AllObjects[i];
			
			if( obj.IsFriendly() )
				continue;
			
			objs.Add( obj );
		}
	}

	public static void GetFriendlyObjects( List<AttackableObject> objs )
	{
		for( int i = 0; i < s_AllObjects.Count; ++i )
		{
			AttackableObject obj = s_AllObjects[i];

			if( obj.IsFriendly() == false )
				continue;

			objs.Add( obj );
		}
	}

	public static List<AttackableObject> GetAllObjects()
	{
		// This is the live registry list, not a copy.
		return s_AllObjects;
	}

	public static void MarkAllHostilesAsDespawnable()
	{
		for( int i = 0; i < s_AllObjects.Count; ++i )
		{
			AttackableObject obj = s_AllObjects[i];
			
			if( !obj.IsFriendly() )
			{
				obj.MarkForDespawn();
			}
		}
	}

	public static void OnLevelFinished()
	{
		// meant for any characters left on the other side of a level wall
		for( int i = 0; i < s_AllObjects.Count; ++i )
		{
			AttackableObject obj = s_AllObjects[i];
			
			// Every object still registered with a score id when the level finishes counts as
			// missed.
			if( obj.ScoreDefID != string.Empty )
			{
				ScoreData.GetInstance().OnAttackableMissed( obj.ScoreDefID );
			}
		}
	}

	public static void AttackableHealthbarCandidate( float damage, AttackableObject atk )
	{
		// With no bar shown and a candidate already pending, the timer restarts.
		if( s_CurrentEnemyHealthBar == null && s_CandidateEnemyHealthBar != s_CurrentEnemyHealthBar )
		{
			s_fCurrentHealthBarTimer = 0.0f;
		}

		// A strict comparison means that on equal damage the first reported object stays the
		// candidate.
		if ( damage > s_fCandidateEnemyHealthBarDamage )
		{
			s_CandidateEnemyHealthBar = atk.Ref;
			s_fCandidateEnemyHealthBarDamage = damage;
		}
	}

	public static ProceduralMapEnemyManager GetProceduralMapEnemyManager()
	{
		return s_ProceduralMapEnemyManager;
	}
}// class AttackableObjectManager

/// <summary>
/// One per attackable (obj.Ref), filled by AddObject and emptied by RemoveObject, so holders test
/// IsValid instead of using a stale object.
/// </summary>
public class AttackableObjectReference // this class allows us to keep referance to attackable objects that die/get removed, so we can OnDestroy behaviours nicely
{
	private AttackableObject m_attackable = null; ///< The attackable object.
	private bool m_bValid = false; ///< Is this reference valid?
	
	/// <summary>
	/// Gets the attackable object.
	/// </summary>
	/// <value>The attackable object.</value>
	public AttackableObject Attackable 
	{
		get
		{ 
			return m_attackable; 
		}
	}
	
	/// <summary>
	/// Determines whether this instance is valid.
	/// </summary>
	/// <returns><c>true</c> if this instance is valid; otherwise, <c>false</c>.</returns>
	public bool IsValid()
	{
		return m_bValid;
	}
	
	/// <summary>
	/// On the attackable object added.
	/// </summary>
	/// <param name="atk">Atk.</param>
	public void OnObjectAdd( AttackableObject atk )
	{
		m_attackable = atk;
		m_bValid = true;
	}
	
	/// <summary>
	/// Clears the reference when the attackable object is removed.
	/// </summary>
	public void OnObjectRemoved() // to call from AttackableObjectManager
	{	
		m_attackable = null;
		m_bValid = false;
	}
}// class AttackableObjectReference
