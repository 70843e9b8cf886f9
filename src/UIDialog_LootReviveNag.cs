/*
 * Dialog that lists the loot the player is about to lose, with two localised messages chosen by
 * where it opened and what the player is doing. The pause screen uses the quit-early texts, and
 * any other location uses the failure texts. More than one item picks the "many" recovery text,
 * and the restart function picks the restart text, otherwise quit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class UIDialog_LootReviveNag : PTUIDefaultDialog
{
    [SerializeField] private TextMeshProUGUI m_textMessage1;
    [SerializeField] private TextMeshProUGUI m_textMessage2;
    [SerializeField] private LostLootDisplay m_lostLootDisplay;
    
    ELootNagLocation m_location;
    ELootNagFunction m_function;

    public void SetUp(System.Collections.Generic.List<InventoryItem> loot, ELootNagLocation location, ELootNagFunction function )
    {
        // m_message is cleared and UpdateMessage below is overridden to do nothing, so the two
        // labels set here carry all the text.
        m_message   = null;
        m_location  = location;
        m_function  = function;

        m_lostLootDisplay.Show(loot);

        // A single item, or an empty list, picks the singular recovery text.
        bool multiple = loot.Count > 1;
        string message1 = string.Empty;
        string message2 = string.Empty;
        if( location == ELootNagLocation.PauseScreen )
        {
            if( multiple == true )
                message1 = "STR_SAVELOOT_QUITEARLY_RECOVER_MANY";
            else
                message1 = "STR_SAVELOOT_QUITEARLY_RECOVER_1";

            if( function == ELootNagFunction.Restart )
                message2 = "STR_SAVELOOT_QUITEARLY_RESTART";
            else
                message2 = "STR_SAVELOOT_QUITEARLY_QUIT";
        }
        else
        {
            if( multiple == true )
                message1 = "STR_SAVELOOT_FAILURE_RECOVER_MANY";
            else
                message1 = "STR_SAVELOOT_FAILURE_RECOVER_1";

            if( function == ELootNagFunction.Restart )
                message2 = "STR_SAVELOOT_FAILURE_RESTART";
            else
                message2 = "STR_SAVELOOT_FAILURE_QUIT";
        }

        m_textMessage1.text = GameText.Get( message1 );
        m_textMessage2.text = GameText.Get( message2 );
    }

    public override void UpdateMessage()
    {
        return;
    }
}
