/*
 * Cycles the required Image through a sprite array at a fixed interval in seconds.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class PTAnimatingSprite : MonoBehaviour {

    [SerializeField]
    private Sprite[] m_sprites;

    [SerializeField]
    private float m_intervalValue; // seconds
    private int m_currentSpriteIndex;
	private	float m_timer;	

    void Awake() {
        m_currentSpriteIndex = 0;
    }

    void Update() {
        m_timer += Time.deltaTime;

        if (m_timer >= m_intervalValue) {
            m_currentSpriteIndex++;            
            // Subtracting keeps the overshoot, e.g. interval 0.1 and timer 0.13 leaves 0.03; only
            // one step is taken per frame.
            m_timer -= m_intervalValue;

            // Wraps back to the first sprite after the last one.
            if (m_currentSpriteIndex >= m_sprites.Length) {
                m_currentSpriteIndex = 0;
            }

            GetComponent<Image>().sprite = m_sprites[m_currentSpriteIndex];

        }
    }
}
