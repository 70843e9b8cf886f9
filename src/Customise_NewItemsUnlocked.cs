using UnityEngine;

/// <summary>
/// Badge on the customise button with the count of customisation unlocks not yet seen.
/// </summary>
public class Customise_NewItemsUnlocked : MonoBehaviour
{
	[SerializeField]
	private UINavButtonNotifier m_customiseNotification;

	public void Refresh()
	{
		UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
		int numUnseen = ( unlockDefs != null ) ? unlockDefs.GetNumUnlocksUnseen() : 0;
		if ( numUnseen > 0 )
		{
			m_customiseNotification.SetState( true, numUnseen, false );
		}
		else
		{
			m_customiseNotification.SetState( false, 1, false );
		}
	}
}
