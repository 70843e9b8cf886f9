/*
 * Intervention dialog that asks the player to rate the game. Open loads three knight images from
 * Resources, and Close clears them. Each button passes the choice to PTRating and closes the
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDialog_ReviewGame : UIDialog_Intervention
{
    public override void Open()
    {
        base.Open();

        // Load from resources
        m_leftKnightImg.texture = Resources.Load<Texture2D>("Offer_Assets/Rate_game_knightL") as Texture;
        m_middleKnightImg.texture = Resources.Load<Texture2D>("Offer_Assets/Rate_game_knightMid") as Texture;
        m_righttKnightImg.texture = Resources.Load<Texture2D>("Offer_Assets/Rate_game_knightR") as Texture;
        
        // The "never" option appears only after the player has declined at least the configured
        // number of times; below that it is hidden.
        if (GameData.GetInstance().GetSettings().PlayerDeclinedToRateGameCount >= CoreValues.Get().ReviewGame.MaxShowCountWithoutNeverOption)
        {
            m_rateNeverButton.SetActive(true);
        }
        else
        {
            m_rateNeverButton.SetActive(false);
        }

    }

    public override void Close()
    {
        base.Close();
        // Clears the texture references so the loaded images are not kept alive by the closed
        // dialog.
        m_leftKnightImg.texture = null;
        m_middleKnightImg.texture = null;
        m_righttKnightImg.texture = null;
    }

    public void OnPressedNo()
    {
        PTRating.GetInstance().OnUserDeclinedToRate();
        Close();
    }

    public void OnPressedNever()
    {
        PTRating.GetInstance().OnUserDeclinedToRateForever();
        Close();
    }

    public void OnPressedYes()
    {
        PTRating.GetInstance().GoToAppStorePage();
        Close();
    }

    [SerializeField] private RawImage m_leftKnightImg;
    [SerializeField] private RawImage m_middleKnightImg;
    [SerializeField] private RawImage m_righttKnightImg;

    [SerializeField] private GameObject m_rateNeverButton;
}
