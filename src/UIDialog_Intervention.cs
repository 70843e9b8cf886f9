using UnityEngine;

public class UIDialog_Intervention : PTUIDialogBase
{
	//--------------------------------------------------------------------------
	//Use this method to close from a button instead base::close.
	public void CloseAndClearIntervention()
	{
		PTInterventionSystem.ClearIntervention();
		base.Close();
	}
}
