/*
 * Fills a profile header with knight name, account name, social name, level, gear score and an
 * optional avatar. Show takes the values from another player's profile; ShowPlayer uses the local
 * player's data and back-end friends entry. In both, the three name labels and the avatar are
 * optional and checked for null, while the level and gear score texts are always written.
 */
using UnityEngine;
using GameSparks.Core;
using TMPro;

public class KnightProfileBasicInfo : MonoBehaviour
{
    private const float k_detailsOffsetForProfilePic = 62f;

    [SerializeField]
    private UnityEngine.UI.Text m_knightName;

    [SerializeField]
    private UnityEngine.UI.Text m_accountName;

    [SerializeField]
    private UnityEngine.UI.Text m_socialName;

    [SerializeField]
    private PTTextMeshPro m_levelText;

    [SerializeField]
    private PTTextMeshPro m_gearScoreText;

    [SerializeField] private UnityEngine.UI.RawImage m_profilePic;

    public void Show(KnightProfile profile)
    {
        if (m_knightName != null)
        {
            m_knightName.text = profile.GetKnightState().KnightName;
        }

        if (m_accountName != null)
        {
            m_accountName.text = profile.GetAccountName();
        }

        if (m_socialName != null)
        {
            m_socialName.text = profile.GetSocialName();
        }

        m_levelText.text = profile.GetKnightState().Level.ToString();
        m_gearScoreText.text = GameText.GetGearScoreString(profile.GetKnightState().CalcTotalGearScore());

        if (m_profilePic != null)
        {
            var friend = profile.GetFriend();

            // The x position of this object is set, not added to: 62 with an avatar so the details
            // sit beside the picture, 0 without it.
            float offset = 0f;
            if (friend != null && friend.texAvatar != null)
            {
                offset = k_detailsOffsetForProfilePic;
                m_profilePic.texture = friend.texAvatar;
                m_profilePic.gameObject.SetActive(true);
            }
            else
            {
                m_profilePic.gameObject.SetActive(false);
            }

            Vector3 pos = transform.localPosition;
            pos.x = offset;
            transform.localPosition = pos;
        }
    }

    public void ShowPlayer(string knightName, string socialName)
    {
        if (m_knightName != null)
        {
            m_knightName.text = knightName;
        }

        if (m_accountName != null)
        {
            // For the local player the account name label also shows the knight name; the social
            // name comes from the caller.
            m_accountName.text = knightName;
        }

        if (m_socialName != null)
        {
            m_socialName.text = socialName;
        }

        m_levelText.text = GameData.GetInstance().GetPlayerData().GetCurrentLevel().ToString();
        m_gearScoreText.text = GameText.GetGearScoreString(GameData.GetInstance().GetMainKnightState().CalcTotalGearScore());

        if (m_profilePic != null)
        {
            var friend = BackEnd.GetInstance().GetPlayerFriendsEntry();

            float offset = 0f;
            if (friend != null && friend.texAvatar != null)
            {
                offset = k_detailsOffsetForProfilePic;
                m_profilePic.texture = friend.texAvatar;
                m_profilePic.gameObject.SetActive(true);
            }
            else
            {
                m_profilePic.gameObject.SetActive(false);
            }

            Vector3 pos = transform.localPosition;
            pos.x = offset;
            transform.localPosition = pos;
        }
    }
}
