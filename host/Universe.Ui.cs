// The "universe" scene, UI part (what the scene file holds): the UI root with UIManager, each screen a
// child named after its UiTag member carrying its *_View, the pop-ups, the status bar and the help
// overlay; DUIManager (3D-anchored panels, children named after DUIManager.UiTag) and TDUIManager
// (info panels, children named after TDUIManager.UiTag); SUIManager (floating scene labels); and the
// references the screens' inspectors hold to objects of the space part.
using System;
using UnityEngine;
using TorleVan.UI;

namespace Host
{
    public static partial class Universe
    {
        static GameObject uiRoot;

        static readonly (string, Type)[] screens = {
            ("Login", typeof(Login_View)), ("MainScreen", typeof(MainScreen_View)), ("Shipyard", typeof(ShipFactory_View)),
            ("AmmoFactory", typeof(AmmoFactory_View)), ("Formation", typeof(Formation_View)), ("GameSetting", typeof(GameSetting_View)),
            ("Base", typeof(Base_View)), ("Tech", typeof(Evolve_View)), ("Building", typeof(Building_View)),
            ("ColonizeShip", typeof(ColonizeShip_View)), ("TurretFactory", typeof(TurretFactory_View)), ("SideBar", typeof(SideBar_View)),
            ("DefendEdit", typeof(DefendEdit_View)), ("Store", typeof(Store_View)), ("BattleMode", typeof(BattleMode_View)),
            ("Mission", typeof(Mission_View)),
            ("Battle", typeof(BattleScreen_View)), ("StarMap", typeof(StarMap_View)), ("RefineBuilding", typeof(RefineBuilding_View)),
            ("BattleResult", typeof(BattleEnd_View)), ("ShipEdit", typeof(ShipEdit_View)), ("CommandCenter", typeof(CommandCenter_View)),
            ("Storage", typeof(Storage_View)), ("Corps", typeof(Corps_View)), ("BattleReplay", typeof(BattleReplay_View)),
            ("Rank", typeof(Rank_View)), ("SLG", typeof(Slg_View)), ("SLG_END", typeof(SlgEnd_View)),
            ("POP_Warning", typeof(Banner_View)), ("POP_Msg", typeof(Warning_View)), ("POP_Input", typeof(Input_View)),
            ("StatusBar", typeof(StatusBar_View)), ("Help", typeof(Help_View)),
            ("hangar", typeof(UIInterface)),
        };

        static readonly (string, Type)[] dynPanels = {
            ("MainScreen", typeof(DynMainScene_View)), ("DefendEdit", typeof(DynDefendEdit_View)), ("TurretFactory", typeof(DynTurretSetup_View)),
            ("Battle", typeof(DynBattle_View)), ("ColonizeShip", typeof(DynPlanetScene_View)), ("BattleMode", typeof(DynGalaxy_View)),
            ("StarMap", typeof(DynStarmap_View)), ("Formation", typeof(DynFormation_View)), ("SlgMap", typeof(UIInterface)),
        };

        static readonly (string, Type)[] infoPanels = {
            ("PlanetInfo", typeof(PlanetInfo_View)), ("BuildingInfo", typeof(BuildingInfo_View)), ("BuildingUpgrade", typeof(BuildingUpgreade_View)),
        };

        static partial void Ui()
        {
            uiRoot = Make("UI Root", null, typeof(UIManager));
            foreach ((string name, Type view) in screens) Make(name, uiRoot, view);
            Make("POP_Dialog", uiRoot, typeof(Dialog_View)).SetActive(false);
            GameObject dui = Make("DUI Root", null, typeof(DUIManager));
            foreach ((string name, Type view) in dynPanels) Make(name, dui, view);
            GameObject tdui = Make("TDUI Root", null, typeof(TDUIManager));
            foreach ((string name, Type view) in infoPanels) Make(name, tdui, view);
            Make("SUI Root", null, typeof(SUIManager));

            // What the screens' inspectors point at in the scene.
            Login_View login = uiRoot.GetComponentInChildren<Login_View>();
            login.HomePlanet = planet.transform;
            MainScreen_View main = uiRoot.GetComponentInChildren<MainScreen_View>();
            main.HomePlanet = planet;
            main.playerHome = station;
            BattleScreen_View battle = uiRoot.GetComponentInChildren<BattleScreen_View>();
            battle.pointFireTag = Make("pointFireTag", battle.gameObject, typeof(UIPlayTween));
            battle.playerHome = station;
            battle.formationRoot = formationRoot;
            Slg_View slg = uiRoot.GetComponentInChildren<Slg_View>();
            slg.slgMapRoot = slgMap;
            slg.mapBehaviour = slgMap.GetComponent<SlgMapBehaviour>();
            slg.MapCamera = slgMap.GetComponentInChildren<Camera>(true);
            // The store's tab buttons, each named after the tab Store_View.switchStore reads from it.
            Store_View store = uiRoot.GetComponentInChildren<Store_View>();
            for (int i = 1; i <= 4; i++) Make(i.ToString(), store.gameObject, typeof(UIButton)).GetComponent<UIButton>().onClick.Add(new EventDelegate(store.switchStore));

            // The settings screen: menu tabs, languages and support topics are buttons named as the view
            // parses them, the forum and e-mail buttons call the view; the volume sliders and the support
            // text, bound to the model, call the view when they change.
            GameSetting_View setting = uiRoot.GetComponentInChildren<GameSetting_View>();
            setting.menuRoot = NamedButtons(setting.gameObject, "menuRoot", "1", "2", "3", "4", "5");
            setting.languageRoot = NamedButtons(setting.gameObject, "languageRoot", "EN", "CN", "TW", "DE", "ES", "FR", "IT", "JP", "KR", "RU", "AR");
            setting.supportTypesRoot = NamedButtons(setting.gameObject, "supportTypesRoot", "1", "2", "3", "4");
            Make("forumButton", setting.gameObject, typeof(UIButton)).GetComponent<UIButton>().onClick.Add(new EventDelegate(setting.GoForum));
            Make("emailButton", setting.gameObject, typeof(UIButton)).GetComponent<UIButton>().onClick.Add(new EventDelegate(setting.CopyEmail));

            // The corps screen: the location and join-condition lists, the colour selector (its sprite takes the
            // colour), the notice field, and the donation sliders, starting empty, whose thumbs turn red with the bar.
            // The SLG screen: the chat channel list.
            Corps_View corps = uiRoot.GetComponentInChildren<Corps_View>();
            Popup(corps.gameObject, "locationList", corps.selectLocation, "lan0", "lan1", "lan2", "lan3", "lan4", "lan5", "lan6", "lan7", "lan8", "lan9", "lan12");
            Popup(corps.gameObject, "conditionList", corps.selectConditionType, "Corps_condition0", "Corps_condition1");
            Popup(slg.gameObject, "chanelList", slg.selectChanel, "alliance", "MainScreen_button_3", "GameSetting_global", "GameSetting_local");
            corps.corpsColorSelector = Make("corpsColorSelector", corps.gameObject, typeof(UISlider), typeof(UISliderColors)).GetComponent<UISliderColors>();
            corps.corpsColorSelector.sprite = Make("sprite", corps.corpsColorSelector.gameObject, typeof(UISprite)).GetComponent<UISprite>();
            corps.corpsColorSelector.GetComponent<UISlider>().onChange.Add(new EventDelegate(corps.onCorpsColorChange));
            Make("Notice", corps.gameObject, typeof(UIInput)).GetComponent<UIInput>().onChange.Add(new EventDelegate(corps.NoticeChange));
            corps.crystalSlider = Slider(corps.gameObject, "crystalSlider");
            corps.metalSlider = Slider(corps.gameObject, "metalSlider");
            App.Post(() => {
                // The donation sliders are bound to the model's amounts.
                Corps_Model donate = (Corps_Model)corps.GetComponent<NguiRootContext>().Context;
                corps.crystalSlider.onChange.Add(new EventDelegate(() => donate.CrystalDonate = corps.crystalSlider.value));
                corps.metalSlider.onChange.Add(new EventDelegate(() => donate.MetalDonate = corps.metalSlider.value));
                GameSetting_Model model = (GameSetting_Model)setting.GetComponent<NguiRootContext>().Context;
                model.MusicPercentProperty.OnChange += setting.musicPercentChange;
                model.SoundPercentProperty.OnChange += setting.soundPercentChange;
                model.SupportMsgProperty.OnChange += setting.OnSupportMsgChange;
                // The commander-name field shows the bound name, and its change calls the view's check.
                Login_Model name = (Login_Model)login.GetComponent<NguiRootContext>().Context;
                name.InputNameProperty.OnChange += () => login.inputBox.value = name.InputName;
                login.inputBox.onChange.Add(new EventDelegate(login.OnInput));
            });
        }

        // A child holding a pop-up list of these items, calling the view when one is chosen.
        static void Popup(GameObject parent, string name, EventDelegate.Callback chosen, params string[] items)
        {
            UIPopupList list = Make(name, parent, typeof(UIPopupList)).GetComponent<UIPopupList>();
            list.items.AddRange(items);
            list.onChange.Add(new EventDelegate(chosen));
        }

        // A child holding a slider at 0 with its thumb widget.
        static UISlider Slider(GameObject parent, string name)
        {
            UISlider slider = Make(name, parent, typeof(UISlider)).GetComponent<UISlider>();
            slider.thumb = Make("thumb", slider.gameObject, typeof(UIWidget)).transform;
            slider.value = 0;
            return slider;
        }

        // A child holding a button (with its toggle) for each name.
        static Transform NamedButtons(GameObject parent, string name, params string[] buttons)
        {
            GameObject root = Make(name, parent);
            foreach (string b in buttons) Make(b, root, typeof(UIButton), typeof(UIToggle));
            return root.transform;
        }
    }
}
