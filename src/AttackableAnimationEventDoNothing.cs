using UnityEngine;

//be used when an animation event is requested default value can be used to subscribe
public class AttackableAnimationEventDoNothing : MonoBehaviour {
	/// <summary>
	/// Empty receiver so an animation event calling OnAttackAnimFinished on this object finds a
	/// method to call.
	/// </summary>
	void OnAttackAnimFinished(){
		
	}
}
