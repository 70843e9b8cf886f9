/*
 * Animates a reward entry on the level-up screen. Init shows the entry with a name and resets its
 * tweener, and Play runs the tweener forward and plays the entry's sound. LevelUpRewardTweener
 * extends the base tweener so that Play also starts its particle systems. At each value it fades
 * and pulses an image and fades a text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LevelUpRewardItem : MonoBehaviour
{
    public GameObject m_root;
    public PTTweener m_tweener;
    public PTTextMeshPro m_nameLabel;
    public string m_audioID;

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Init(string name)
    {
        gameObject.SetActive(true);
        m_root.SetActive(true);
        m_nameLabel.text = name;
        // Resetting here makes every Init start the animation from its beginning.
        m_tweener.Reset();
    }

    public void Play()
    {
        m_tweener.Play(true);
        PTAudio.GetInstance().Play2D(m_audioID, 1f);
    }
}

public class LevelUpRewardTweener : PTTweener
{
    public Image m_image;
    public PTTextMeshPro m_text;
    public PTPauseFriendlyParticleSystem[] m_particles;

    override public void Play(bool bForward)
    {
        // The base call comes first, so the tween state is set before the particles start.
        base.Play(bForward);

        foreach (var particleSystem in m_particles)
            particleSystem.Play();
    }

    public override void ApplyValue()
    {
        Color c = m_image.color;
        // The image alpha follows an eased curve, while the text alpha below follows the value
        // linearly.
        c.a = PTMath.EaseIn(m_fValue);
        m_image.color = c;
        // The scale pulses along a sine: at value 0 or 1 it is 1.0, and at 0.5 it peaks at 1.3.
        float scale = 1.0f + Mathf.Sin(m_fValue * 3.1415927f) * 0.3f;
        Vector3 vScale = new Vector3(scale, scale, scale);
        m_image.transform.localScale = vScale;
        c = m_text.color;
        float a = m_fValue;
        c.a = a;
        m_text.color = c;
    }
}
