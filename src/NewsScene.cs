/// <summary>
/// One news entry whose DoAction runs the response chosen by Action, with ActionData as its
/// argument. That argument is a screen name, an in-app purchase ID looked up in PTIAPs, or a web
/// address to open. None, or any unlisted value, does nothing.
/// </summary>
public class NewsScene
{
    public int Index;
    public NewsAction Action;
    public string ActionData;
    public float ButtonWidth;
    public PTUICustomLayoutScene CustomScene;

    public NewsScene()
    {
    }

    public void DoAction()
    {
        switch (Action)
        {
            case NewsAction.GoToScreen:
                {
                    UIActions.GetInstance().GoToScreen(ActionData);
                    break;
                }

            case NewsAction.Purchase:
                {
                    FB_IAPItem iapItem = (FB_IAPItem)PTIAPs.GetInstance().GetItem(ActionData);
                    UIActions.GetInstance().ShopPurchase(iapItem);
                    break;
                }

            case NewsAction.OpenWebsite:
                {
                    UIActions.GetInstance().LinkOutToWebpage(ActionData);
                    break;
                }
            case NewsAction.None:
                default:
                break;
        }
    }
}
