/*
 * Tracks one crate's door state while playing its door, crate and glow clips. The open, close and
 * exit calls start clips and set Opening, Closing or Selecting. Update then moves Opening to
 * Opened and Closing to Closed once the matching upper-door clips stop, so callers can poll
 * GetState.
 */
using UnityEngine;

public class SupplyDropCrate : MonoBehaviour 
{
	#region classes, enums & structs

	public enum EState
	{
		None,
		Opening,
		Closing,
		Opened,
		Closed,
		Selecting
	}		
	#endregion

	[SerializeField]
	private GameObject m_doorUpper;

	[SerializeField]
	private GameObject m_doorLower;

	[SerializeField]
	private GameObject m_crate;

	[SerializeField]
	private GameObject m_glow;

	/// <summary>
	/// Starts Closed, so SupplyDrop treats a crate that has never been touched as closed and skips
	/// closing it.
	/// </summary>
	private EState m_state = EState.Closed;

	#region unity methods

	// Update is called once per frame
	void Update () 
	{

		switch (m_state)
		{
		case EState.Opening :
			{
				// Only the upper door's clips are polled: the B_ clips for opening and the A_
				// clips for closing.
				if(m_doorUpper.animation.IsPlaying("B_Door_Upper_Move_Right") == false && m_doorUpper.animation.IsPlaying("B_Door_Upper_Move_Left") == false)
				{
					m_state = EState.Opened;
				}
			}
			break;

		case EState.Closing :
			{
				if(m_doorUpper.animation.IsPlaying("A_Door_Upper_Move_Right") == false && m_doorUpper.animation.IsPlaying("A_Door_Upper_Move_Left") == false)
				{
					m_state = EState.Closed;
				}
			}
			break;
		}
	}
	#endregion
	#region public methods
	
	/// <summary>
	/// Selecting has no case in Update, so it stays until an open, close or exit call replaces it.
	/// </summary>
	public void SelectCrate()
	{
		m_doorUpper.animation.Play("Door_Upper_Select");
		m_doorLower.animation.Play("Door_Lower_Select");
		m_crate.animation.Play("UberCrate_Select_Drop_Open");
		m_glow.animation.Play ("Uber_Loot_Crate_Glow_Opening");

		m_state = EState.Selecting;
	}

	/// <summary>
	/// Plays the same door clips as CloseDoorLeft, plus the crate's close clip.
	/// </summary>
	public void ExitCrate()
	{
		m_doorUpper.animation.Play("A_Door_Upper_Move_Left");
		m_doorLower.animation.Play("A_Door_Lower_Move_Left");
		m_crate.animation.Play("UberCrate_Select_Drop_Close");

		m_state = EState.Closing;
	}

	public void OpenDoorLeft()
	{
		m_doorUpper.animation.Play ("B_Door_Upper_Move_Left");
		m_doorLower.animation.Play ("B_Door_Lower_Move_Left");

		m_state = EState.Opening;
	}

	public void OpenDoorRight()
	{
		m_doorUpper.animation.Play ("B_Door_Upper_Move_Right");
		m_doorLower.animation.Play ("B_Door_Lower_Move_Right");
		
		m_state = EState.Opening;
	}
	public void CloseDoorLeft()
	{
		m_doorUpper.animation.Play ("A_Door_Upper_Move_Left");
		m_doorLower.animation.Play ("A_Door_Lower_Move_Left");
		
		m_state = EState.Closing;
	}
	public void CloseDoorRight()
	{
		m_doorUpper.animation.Play ("A_Door_Upper_Move_Right");
		m_doorLower.animation.Play ("A_Door_Lower_Move_Right");
		
		m_state = EState.Closing;
	}

	public EState GetState()
	{
		return m_state;
	}
	#endregion
}
