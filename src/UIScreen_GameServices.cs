using UnityEngine;
using GameSparks.Api;

#pragma warning disable 0618

/// <summary>
/// Game services screen; pays the one-time reward for the first social login.
/// </summary>
public class UIScreen_GameServices : UIFrontEndScreen
{
    [SerializeField] PTUIDialogDefinition m_networkServiceErrorDialogDef;
    [SerializeField] private PTUIDialogDefinition m_facebookRewardDialogDef;

    public void LoginCallback( bool bSuccess, bool isFirstLogin )
    {
         // Pays only once; the flag is set and saved in the same step so a later login does not
         // pay again. Nothing is paid unless the login succeeded.
         if ( bSuccess && !GameData.GetInstance().GetSettings().FacebookLoginRewarded )
        {           
            // Need +ve Max() fallback to S in case server hydra not modified to add H setting
            int hardAmount = 0;
            // Falls back to the S value when H is zero or negative, e.g. H = 0 and S = 50 pays 50.
            if(CoreValues.Get().FBR.H <= 0)
                hardAmount = CoreValues.Get().FBR.S;
            else
                hardAmount = CoreValues.Get().FBR.H;
 
            PTUIDialogBase dBase = PTUIDialogManager.GetListedDialog("UIDialog_CurrencyMessage");
            UIDialog_CurrencyMessage messageDialog = dBase as UIDialog_CurrencyMessage;
            m_facebookRewardDialogDef.SetDialog( messageDialog );
            m_facebookRewardDialogDef.SetExtendedMessage( GameText.GetCurrencyString( "STRDLG_FACEBOOK_REWARD_MSG", ECurrencyType.Hard, hardAmount ) );

            PTUIDialogManager.QueueDialog( m_facebookRewardDialogDef,
                                            PTUIDialogManager.BackgroundMode.Blur,
                                            0.0f );

            GameData.GetInstance().GetSettings().FacebookLoginRewarded = true;
            GameData.GetInstance().GetPlayerData().AddCurrency( hardAmount, ECurrencyType.Hard );

            // Saving immediately keeps the rewarded flag and currency from being lost if the app
            // closes.
            GameData.GetInstance().RequestSaveGame();

        }
    }

    public override void Enter()
    {
        // Registered before base.Enter so a login completing during entry reaches this screen.
        PTFacebookInterface.GetInstance().LoginCallback = LoginCallback;
        base.Enter();
    }

    public void TriggerNetworkServicesErrorDialog()
    {
        if ( m_networkServiceErrorDialogDef != null )
        {
            PTUIDialogManager.QueueDialog( m_networkServiceErrorDialogDef, PTUIDialogManager.BackgroundMode.Blur, 0.0f );
        }
    }
}
