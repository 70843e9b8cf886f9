/// <summary>
/// Resets the credits scroll each time the screen is entered, after the base screen's own entry
/// logic runs.
/// </summary>
public class UIScreen_Credits : UIFrontEndScreen
{
    // Flow
    public override void Enter()
    {
        base.Enter();
        m_creditsScroll.Reset();
    }

    //----------------------------------------------
    // PRIVATE MEMBER FIELDS
    //----------------------------------------------

    [UnityEngine.SerializeField]
    private PTUICreditsScroll m_creditsScroll;

}
