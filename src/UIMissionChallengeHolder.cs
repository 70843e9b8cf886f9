/*
 * Wraps one challenge row. SetUp either activates the holder and its challenge, fills it and
 * applies the selection state, or hides the holder; Init and Refresh pass straight through to the
 * challenge.
 */
using UnityEngine;

public class UIMissionChallengeHolder : MonoBehaviour
{
    [SerializeField]
    private UIMissionChallenge m_challenge;

    public void Init()
    {
        m_challenge.Init();
    }

    public void SetUp(bool visible, int challengeIndex, GameDataLevel level, bool selected)
    {
        if (visible)
        {
            gameObject.SetActive(true);
            m_challenge.gameObject.SetActive(true);

            m_challenge.SetUp(level, challengeIndex);
            Refresh(selected);

        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void Refresh(bool selected)
    {
        m_challenge.Refresh(selected);
    }
}
