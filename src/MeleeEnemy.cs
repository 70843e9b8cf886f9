/*
 * Adds enemy melee data to the animator: a sequence list, a melee definition and weapon, chest and
 * custom transforms. Init must run before range, damage or selection calls. It takes the default
 * sequences, lets a definition's non-empty override replace them and makes the first sequence
 * current. Random selection skips index 0 once two or more sequences exist.
 */
using UnityEngine;

public class MeleeEnemy : MeleeAnimator
{
	public MeleeSequence				[]DefaultSequences;
	public MeleeDef						DefaultMeleeDefintion;
	[HideInInspector]
	public MeleeSequence					CurrentSequence; //current melee sequence for update functions
	
	public Transform					WeaponTransform;
	public Transform					ChestTransform;
	public Transform					[]CustomTransform;
	
	AttackInfo							m_AttackInfo = new AttackInfo ();
	/// <summary>
	/// Stays -1 until SetRequestedCameraIdx is called.
	/// </summary>
	int									m_iRequestedCameraIdx = -1;
	bool								m_bConfinedSpace = false;
	MeleeSequence				[]m_Sequences;
	MeleeDef							m_MeleeDef;

	public void Init ()
	{
		m_Sequences = DefaultSequences;
		SetMeleeDef (DefaultMeleeDefintion);
		CurrentSequence = m_Sequences.Length > 0 ? m_Sequences [0] : null; 
	}

	public override void Awake ()
	{
		base.Awake ();
	}
	
	public override void Update ()
	{
		base.Update ();		
	}

	public override void LateUpdate ()
	{
		base.LateUpdate ();
	}
	
	public float GetMeleeRange()
	{
		// Returns the largest float rather than reading a null CurrentSequence.
		if( m_Sequences.Length < 1 ) {
			return float.MaxValue;
		}
		
		// For example, charges of 3 and 2 plus a separation of 1 give a range of 6.
		float xRange = ( CurrentSequence.EnemyChargeDistance + CurrentSequence.PlayerChargeDistance + CurrentSequence.IdleSeparation );
		return xRange;
	}
	
	public float GetAttackDamage( int iEnemyLevel )
	{
		// The AttackInfo object is reused on each call and filled in place before Damage is read.
		m_MeleeDef.m_AttackDefiniton.GetAttackInfo( m_AttackInfo, iEnemyLevel );
		return m_AttackInfo.Damage;
	}
	
	//pick a sequence at random. Sequences[0] is default sequence, and will never be picked
	public MeleeSequence SelectNextSequence()
	{
		if( m_Sequences.Length < 2 ) {
			CurrentSequence = m_Sequences.Length > 0 ? m_Sequences [ 0 ] : null; 

		} else {
			// The upper bound is exclusive, so four sequences yield index 1, 2 or 3.
			CurrentSequence = m_Sequences [ Random.Range ( 1, m_Sequences.Length ) ];
		}		
		return CurrentSequence;
	}

	public int GetRequestedCameraIdx ()
	{
		return m_iRequestedCameraIdx;
	}
	
	public void SetRequestedCameraIdx ( int idx )
	{
		m_iRequestedCameraIdx = idx;
	}
	
	public bool GetConfinedSpace ()
	{
		return m_bConfinedSpace;
	}

	public void SetConfinedSpace (bool confined)
	{
		m_bConfinedSpace = confined;
	}

	public MeleeDef GetMeleeDef ()
	{
		return m_MeleeDef;
	}
	
	public void SetMeleeDef ( MeleeDef def )
	{
		// A null def keeps the current definition, and a null or empty override leaves the
		// sequences unchanged.
		if( def != null )
		{
			m_MeleeDef = def;
			if( m_MeleeDef.m_SequenceOverride != null && m_MeleeDef.m_SequenceOverride.Length > 0 )
			{
				m_Sequences = m_MeleeDef.m_SequenceOverride;
				CurrentSequence = m_Sequences[0];
			}
		}
	}

	public Transform GetChestTransform()
	{
		return ChestTransform;
	}
	
	public Transform GetWeaponTransform()
	{
		return WeaponTransform;
	}
	
	public Transform GetCustomTransform(int index)
	{
		// An index at or beyond the array length returns null.
		if( CustomTransform.Length > index )
		{
			return CustomTransform[index];
		}
		
		return null;
	}
	
	public void ResetParticlesOnCameraCut ()
	{
		AttackableLargeEnemy attak = GetComponent< AttackableLargeEnemy >();
		if( attak != null )
		{
			attak.ResetParticlesOnMeleeCameraCut();
		}
	}
}
