using UnityEngine;

//=================================================================================
// Base class for the hotlinks shown for a selected slot
//=================================================================================
public class WargearHotlinksBase : MonoBehaviour
{
	//-------------------------------------------------------------
	// Public methods
	//-------------------------------------------------------------

	public virtual void				Refresh(ItemSlot selectedSlot)
	{
	}
}
