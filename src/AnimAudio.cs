/*
 * Plays a named audio clip at this object's position.
 */
using UnityEngine;

public class AnimAudio : MonoBehaviour {

	public void PlayAnimAudio(string audioClip){
        PTAudio.GetInstance().Play(audioClip, transform.position, false);
	}
}
