/*
 * Hosts the command center screen: Awake builds the model and binding context, show plays a sound
 * and refreshes the caps before displaying, and back returns to the main screen.
 */
using UnityEngine;

public class CommandCenter_View : TorleVan.UI.UIInterface
{
    CommandCenter_Model model;
    void Awake()
    {
        model = new CommandCenter_Model(this);
        initContext(model);
    }

    public override void show()
    {
        SoundKit.playSound("ad_centerBuilding");
        model.refreshCap();
        base.show();
    }

    public override void hide()
    {
        base.hide();
    }

    public override void back()
    {
        TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.MainScreen);
    }
}
