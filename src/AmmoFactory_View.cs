/*
 * Drives the ammo factory screen. Awake creates the model and hands it to initContext. show moves
 * the orbit camera onto the selected factory's apron, locks it and refreshes the model from
 * Player.player. back closes the ammo info first and only then leaves. The model is also refreshed
 * whenever the network client reports a loaded player.
 */
using UnityEngine;
using TorleVan.UI;


public class AmmoFactory_View : UIInterface
{

    WeaponFactoryBehaviour factory;
    AmmoFactory_Model model;

    GameObject flagShipModel;

    void Awake()
    {   
        model = new AmmoFactory_Model(this);
        initContext(model);
    }

    void Start()
    {
        // This is paired with the removal in OnDestroy, so the event keeps no handler for a
        // destroyed view.
        TorleVan.Net.Client.playerLoadedEvent += HandlePlayerLoaded;
    }

    void OnDestroy()
    {
        TorleVan.Net.Client.playerLoadedEvent -= HandlePlayerLoaded;
    }

    void HandlePlayerLoaded (Player player)
    {
        model.refreshAll(Player.player);
    }

    public override void show()
    {
        SoundKit.playSound("ad_weaponfactory");
        // If the target is missing or is the apron itself, factory keeps its earlier value, and
        // changeFlagShip still uses that value.
        if (TBOrbit.mainOrbit.Target != null && TBOrbit.mainOrbit.Target.name.Equals("apron") == false)
        {
            factory = TBOrbit.mainOrbit.Target.GetComponent<WeaponFactoryBehaviour>();

            if (factory != null)
            {
                TBOrbit.mainOrbit.Target = factory.apron;
                TBOrbit.mainOrbit.IsLockCamera = true;
            }

        }
        Debug.Log("model is null?" + (model == null) + ",Player.player is null?" + (Player.player==null)); 
        model.refreshAll(Player.player);
        base.show();
        StartCoroutine(model.refreshUseFlagship());
    }

    public override void hide()
    {
        base.hide();
    }

    public override void back()
    {
        // The first back press only closes the ammo info. The next press unlocks the camera and
        // switches to the main screen.
        if (AmmoFactory_Model.ShowAmmoInfo)
        {
            AmmoFactory_Model.ShowAmmoInfo = false;
        }
        else
        {
            TBOrbit.mainOrbit.IsLockCamera = false;
            UIManager.switchTo(UiTag.MainScreen);
        }
    }

    public void changeFlagShip(Ship ship)
    {
        if (factory != null)
        {
            factory.refreshFlagShipModel(ship);
        }
    }
}
