/*
 * Marks listed UI Images dirty so they rebuild, either from an animation event or every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTAnimEvent_UpdateSprites : MonoBehaviour {
	
	protected Animation m_anim;

	[SerializeField]
	protected Image[] m_animatedImages;

	[SerializeField]
	protected bool m_runEveryFrame;
	
	private void Awake() {
		m_anim = GetComponent<Animation>();
	}
	
	public void AnimEvent_UpdateSprites() {
		if (m_animatedImages != null) {
			for (int i = 0; i < m_animatedImages.Length; ++i) {
				// SetAllDirty flags layout, vertices and material for rebuild.
				m_animatedImages[i].SetAllDirty();
			}
		}
	}

	
	private void Update() {
		// With this off, images refresh only on animation event calls.
		if (m_runEveryFrame == true) {
			AnimEvent_UpdateSprites();
		}
	}
}
