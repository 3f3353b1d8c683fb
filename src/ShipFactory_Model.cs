/*
 * Drives a shipyard screen through data-bound EZData properties and collections: one lists the
 * ships from FactoryBuilding.getAllBattleShips as buttons, the other mirrors the build queue of
 * the pipeline tied to the chosen building. Build, research and finish requests are checked
 * locally against cap, queue slots, metal or coin, then sent as byte messages through
 * GameTcpClient, and cancels are sent as soon as a queue entry is selected. OnReciveData applies
 * the server's replies, overwriting metal, coin, ships, pipelines and tech events. Shipyad must be
 * set before either list can be built, and the ship detail state is static, so every instance and
 * the view share it.
 */
using System.Collections.Generic;
using EZData;
using TorleVan.UI;
using UnityEngine;
using TorleVan.Net;


 /// <summary>
 /// Values meant for binding are wrapped in Property&lt;T&gt; or Collection&lt;T&gt;, so the view
 /// follows SetValue, Add and Remove. Ship detail and cap values are static because the static
 /// refreshShipInfo writes them. Queue totals, toggles and upgrade progress are per instance.
 /// </summary>
 public class ShipFactory_Model :UIModel
{

                /// <summary>
                /// Building whose pipeline this model shows; assign it only through the Shipyad
                /// property, which also rewires pipeline events. It stays null until then, and
                /// refreshShipButton and pipelinesChange return early while it is null.
                /// </summary>
                private Building shipyad;
                /// <summary>
                /// Copy of pipeline.index taken in the Shipyad setter. Pipeline add and remove
                /// events carry an index and are ignored unless it matches. The build, cancel and
                /// finish requests send it to name the queue.
                /// </summary>
                public byte piplineIndex;
                /// <summary>
                /// Static, so the static refreshShipInfo draws into the view of the most recently
                /// constructed model.
                /// </summary>
                private static ShipFactory_View view;
                /// <summary>
                /// Pipeline bound to this model; its add and remove events feed Buildbuttons. It is
                /// looked up in Player.player.Pipelines by the building's type.
                /// </summary>
                private ShipFactoryPipeline pipeline;
                /// <summary>
                /// Metal that UpgradeShip took off locally and that is still waiting for the
                /// research reply. That reply either drops it on success or adds it back to
                /// Player.player.Metal on failure, then zeroes it.
                /// </summary>
                private int pendingResearchMetal;
                /// <summary>
                /// Button the player last picked, shared by all instances. selectShipEvent compares
                /// the new selection with it to tell a first click, which selects, from a repeat
                /// click, which builds.
                /// </summary>
                public static ShipButton lastSelected;
                #region properties
                /// <summary>
                /// Limits the number of distinct entries in Buildbuttons, not ship units. A ship
                /// type already queued merges into its entry and skips this check in buildShip.
                /// </summary>
                public static int MAX_BUILD_QUEUE = 6;

                /// <summary>
                /// Setting either ShipCap or MaxShipCap rewrites ShipCapLabel as used/max from the
                /// other's current value, so the label stays in step whichever one changes.
                /// Example: with ShipCap 12, setting MaxShipCap to 30 gives "12/30".
                /// </summary>
                private static readonly Property<int> _privateMaxShipCapProperty = new Property<int>();
                public static Property<int> MaxShipCapProperty
                {
                        get { return ShipFactory_Model._privateMaxShipCapProperty; }
                }
                public static int MaxShipCap
                {
                        get
                        {
                                return ShipFactory_Model.MaxShipCapProperty.GetValue();
                        }
                        set
                        {
                                ShipFactory_Model.MaxShipCapProperty.SetValue((int)value);
                                ShipCapLabel = ShipCap+"/"+value;
                        }
                }
                private static readonly Property<int> _privateShipCapProperty = new Property<int>();
                public static Property<int> ShipCapProperty
                {
                        get { return ShipFactory_Model._privateShipCapProperty; }
                }
                public static int ShipCap
                {
                        get
                        {
                                return ShipFactory_Model.ShipCapProperty.GetValue();
                        }
                        set
                        {
                                ShipFactory_Model.ShipCapProperty.SetValue((int)value);
                                ShipCapLabel = value + "/" + MaxShipCap;
                        }
                }
                private static readonly Property<string> _privateShipCapLabelProperty = new Property<string>();
                public static Property<string> ShipCapLabelProperty
                {
                        get { return ShipFactory_Model._privateShipCapLabelProperty; }
                }
                public static string ShipCapLabel
                {
                        get
                        {
                                return ShipFactory_Model.ShipCapLabelProperty.GetValue();
                        }
                        set
                        {
                                ShipFactory_Model.ShipCapLabelProperty.SetValue((string)value);
                        }
                }

                private readonly Property<bool> _privateFacOneToggleProperty = new Property<bool>();
                public Property<bool> FacOneToggleProperty
                {
                        get { return _privateFacOneToggleProperty; }                        
                }
                public bool FacOneToggle
                {
                        get { return FacOneToggleProperty.GetValue(); }
                        set { FacOneToggleProperty.SetValue(value); }
                }

                private readonly Property<bool> _privateFacTwoToggleProperty = new Property<bool>();
                public Property<bool> FacTwoToggleProperty
                {
                        get { return _privateFacTwoToggleProperty; }
                }
                public bool FacTwoToggle
                {
                        get { return FacTwoToggleProperty.GetValue(); }
                        set { FacTwoToggleProperty.SetValue(value); }
                }

                /// <summary>
                /// Static ship button list rebuilt by refreshShipButton. Each constructed model
                /// hooks its OnSelectionChange to its own selectShipEvent.
                /// </summary>
                private static readonly Collection<ShipButton> _privatebuttons = new Collection<ShipButton>(false);
                public static Collection<ShipButton> buttons {get { return _privatebuttons; }}

                /// <summary>
                /// Per-instance view of the bound pipeline's queue, with one entry per ship type.
                /// Selecting an entry fires cancelBuild, so tapping a queued ship cancels one unit
                /// of it.
                /// </summary>
                private readonly Collection<ShipBuildData> _privateBuildbuttons = new Collection<ShipBuildData>(false);
                public Collection<ShipBuildData> Buildbuttons { get { return _privateBuildbuttons; } }

                /// <summary>
                /// TotalTime, TotalRMB and ShowFinishButton are recomputed only by
                /// refreshBuildTimeAndCost. FinishNow compares the player's coin with TotalRMB as
                /// it stood at the last refresh.
                /// </summary>
                private readonly Property<string> _privateTotalTimeProperty = new Property<string>();
                public Property<string> TotalTimeProperty
                {
                        get { return _privateTotalTimeProperty; }
                }
                public string TotalTime
                {
                        get { return TotalTimeProperty.GetValue(); }
                        set { TotalTimeProperty.SetValue(value); }
                }

                private readonly Property<int> _privateTotalRMBProperty = new Property<int>();
                public Property<int> TotalRMBProperty
                {
                        get { return _privateTotalRMBProperty; }                        
                }
                public int TotalRMB
                {
                        get { return TotalRMBProperty.GetValue(); }
                        set { TotalRMBProperty.SetValue(value); }
                }

				/// <summary>
				/// ShipLevel through TimeCost describe the ship shown in the detail panel, and
				/// refreshShipInfo writes them together.
				/// </summary>
				private static readonly Property<int> _privateShipLevelProperty = new Property<int>();
				public static Property<int> ShipLevelProperty
				{
						get { return _privateShipLevelProperty; }                        
				}
				public static int ShipLevel
				{
						get { return ShipLevelProperty.GetValue(); }
						set { ShipLevelProperty.SetValue(value); }
				} 

				private static readonly Property<int> _privateUpNextLevelProperty = new Property<int>();
				public static Property<int> UpNextLevelProperty
				{
						get { return _privateUpNextLevelProperty; }                        
				}
				public static int UpNextLevel
				{
						get { return UpNextLevelProperty.GetValue(); }
						set { UpNextLevelProperty.SetValue(value); }
				}

				private static readonly Property<string> _privateNeedFacLevelProperty = new Property<string>();
				public static Property<string> NeedFacLevelProperty
				{
						get { return _privateNeedFacLevelProperty; }                        
				}
				public static string NeedFacLevel
				{
						get { return NeedFacLevelProperty.GetValue(); }
						set { NeedFacLevelProperty.SetValue(value); }
				} 

				private static readonly Property<string> _privateArmorTypeProperty = new Property<string>();
				public static Property<string> ArmorTypeProperty
				{
						get { return _privateArmorTypeProperty; }                        
				}
				public static string ArmorType
				{
						get { return ArmorTypeProperty.GetValue(); }
						set { ArmorTypeProperty.SetValue(value); }
				}          

				private static readonly Property<string> _privateAttackTypeProperty = new Property<string>();
				public static Property<string> AttackTypeProperty
				{
						get { return _privateAttackTypeProperty; }                        
				}
				public static string AttackType
				{
						get { return AttackTypeProperty.GetValue(); }
						set { AttackTypeProperty.SetValue(value); }
				}

				private static readonly Property<string> _privateArmorNameProperty = new Property<string>();
				public static Property<string> ArmorNameProperty
				{
						get { return _privateArmorNameProperty; }                        
				}
				public static string ArmorName
				{
						get { return ArmorNameProperty.GetValue(); }
						set { ArmorNameProperty.SetValue(value); }
				}

				private static readonly Property<int> _privateArmorCountProperty = new Property<int>();
				public static Property<int> ArmorCountProperty
				{
						get { return _privateArmorCountProperty; }                        
				}
				public static int ArmorCount
				{
						get { return ArmorCountProperty.GetValue(); }
						set { ArmorCountProperty.SetValue(value); }
				}

				private static readonly Property<int> _privateWeaponDPSProperty = new Property<int>();
				public static Property<int> WeaponDPSProperty
				{
						get { return _privateWeaponDPSProperty; }                        
				}
				public static int WeaponDPS
				{
						get { return WeaponDPSProperty.GetValue(); }
						set { WeaponDPSProperty.SetValue(value); }
				}

				private static readonly Property<float> _privateShipRangeProperty = new Property<float>();
				public static Property<float> ShipRangeProperty
				{
						get { return _privateShipRangeProperty; }                        
				}
				public static float ShipRange
				{
						get { return ShipRangeProperty.GetValue(); }
						set { ShipRangeProperty.SetValue(value); }
				}

				private static readonly Property<float> _privateShipSpeedProperty = new Property<float>();
				public static Property<float> ShipSpeedProperty
				{
						get { return _privateShipSpeedProperty; }                        
				}
				public static float ShipSpeed
				{
						get { return ShipSpeedProperty.GetValue(); }
						set { ShipSpeedProperty.SetValue(value); }
				}

				private static readonly Property<int> _privateShipUnitProperty = new Property<int>();
				public static Property<int> ShipUnitProperty
				{
						get { return _privateShipUnitProperty; }                        
				}
				public static int ShipUnit
				{
						get { return ShipUnitProperty.GetValue(); }
						set { ShipUnitProperty.SetValue(value); }
				}

				private static readonly Property<string> _privateShipNameProperty = new Property<string>();
				public static Property<string> ShipNameProperty
				{
						get { return _privateShipNameProperty; }                        
				}
				public static string ShipName
				{
						get { return ShipNameProperty.GetValue(); }
						set { ShipNameProperty.SetValue(value); }
				} 

				private static readonly Property<string> _privateTechLevelLabelProperty = new Property<string>();
				public static Property<string> TechLevelLabelProperty
				{
						get { return _privateTechLevelLabelProperty; }                        
				}
				public static string TechLevelLabel
				{
						get { return TechLevelLabelProperty.GetValue(); }
						set { TechLevelLabelProperty.SetValue(value); }
				}

				private static readonly Property<string> _privateShipInfoProperty = new Property<string>();
				public static Property<string> ShipInfoProperty
				{
						get { return _privateShipInfoProperty; }                        
				}
				public static string ShipInfo
				{
						get { return ShipInfoProperty.GetValue(); }
						set { ShipInfoProperty.SetValue(value); }
				}

				private static readonly Property<string> _privateTimeCostProperty = new Property<string>();
				public static Property<string> TimeCostProperty
				{
						get { return _privateTimeCostProperty; }                        
				}
				public static string TimeCost
				{
						get { return TimeCostProperty.GetValue(); }
						set { TimeCostProperty.SetValue(value); }
				}  

				private readonly Property<bool> _privateShowFinishButtonProperty = new Property<bool>();
				public Property<bool> ShowFinishButtonProperty
				{
						get { return _privateShowFinishButtonProperty; }                        
				}
				public bool ShowFinishButton
				{
						get { return ShowFinishButtonProperty.GetValue(); }
						set { ShowFinishButtonProperty.SetValue(value); }
				} 

				/// <summary>
				/// Coin price that FinishUpgrade compares with Player.player.Coin before it sends
				/// its request.
				/// </summary>
				private readonly Property<int> _privateCoinCostProperty = new Property<int>();
				public Property<int> CoinCostProperty
				{
						get { return _privateCoinCostProperty; }                        
				}
				public int CoinCost
				{
						get { return CoinCostProperty.GetValue(); }
						set { CoinCostProperty.SetValue(value); }
				}

				/// <summary>
				/// InUpgrade is true while Player.player.TechUpgradeEvents holds an event for the
				/// shown ship's tech type. refreshShipInfo and the tech replies keep it in step.
				/// </summary>
				private static readonly Property<bool> _privateInUpgradeProperty = new Property<bool>();
				public static Property<bool> InUpgradeProperty
				{
						get { return _privateInUpgradeProperty; }                        
				}
				public static bool InUpgrade
				{
						get { return InUpgradeProperty.GetValue(); }
						set { InUpgradeProperty.SetValue(value); }
				}

				private static readonly Property<string> _privateUpNeedTimeProperty = new Property<string>();
				public static Property<string> UpNeedTimeProperty
				{
						get { return _privateUpNeedTimeProperty; }                        
				}
				public static string UpNeedTime
				{
						get { return UpNeedTimeProperty.GetValue(); }
						set { UpNeedTimeProperty.SetValue(value); }
				} 

				/// <summary>
				/// UpNeedMetal and UpNeedTime are written only by refreshShipInfo, and only when
				/// the next tech level is unlocked. UpgradeShip charges UpNeedMetal.
				/// </summary>
				private static readonly Property<int> _privateUpNeedMetalProperty = new Property<int>();
				public static Property<int> UpNeedMetalProperty
				{
						get { return _privateUpNeedMetalProperty; }                        
				}
				public static int UpNeedMetal
				{
						get { return UpNeedMetalProperty.GetValue(); }
						set { UpNeedMetalProperty.SetValue(value); }
				} 

				private readonly Property<float> _privateUpgradePercentProperty = new Property<float>();
				public Property<float> UpgradePercentProperty
				{
						get { return _privateUpgradePercentProperty; }                        
				}
				public float UpgradePercent
				{
						get { return UpgradePercentProperty.GetValue(); }
						set { UpgradePercentProperty.SetValue(value); }
				}

				private readonly Property<string> _privateUpgradeRemainTimeProperty = new Property<string>();
				public Property<string> UpgradeRemainTimeProperty
				{
						get { return _privateUpgradeRemainTimeProperty; }                        
				}
				public string UpgradeRemainTime
				{
						get { return UpgradeRemainTimeProperty.GetValue(); }
						set { UpgradeRemainTimeProperty.SetValue(value); }
				}

				private static readonly Property<bool> _privateIsShowUpgradeProperty = new Property<bool>();
				public static Property<bool> IsShowUpgradeProperty
				{
						get { return _privateIsShowUpgradeProperty; }                        
				}
				public static bool IsShowUpgrade
				{
						get { return IsShowUpgradeProperty.GetValue(); }
						set { IsShowUpgradeProperty.SetValue(value); }
				}

				/// <summary>
				/// Stat gains of the next tech level over the shown ship. They are all zero when
				/// there is no next level or it is locked. Range and speed gains are float
				/// differences truncated to int.
				/// </summary>
				private static readonly Property<int> _privateDpsAddProperty = new Property<int>();
				public static Property<int> DpsAddProperty
				{
						get { return _privateDpsAddProperty; }                        
				}
				public static int DpsAdd
				{
						get { return DpsAddProperty.GetValue(); }
						set { DpsAddProperty.SetValue(value); }
				}

				private static readonly Property<int> _privateArmorAddProperty = new Property<int>();
				public static Property<int> ArmorAddProperty
				{
						get { return _privateArmorAddProperty; }                        
				}
				public static int ArmorAdd
				{
						get { return ArmorAddProperty.GetValue(); }
						set { ArmorAddProperty.SetValue(value); }
				}   

				private static readonly Property<int> _privateShipRangeAddProperty = new Property<int>();
				public static Property<int> ShipRangeAddProperty
				{
						get { return _privateShipRangeAddProperty; }                        
				}
				public static int ShipRangeAdd
				{
						get { return ShipRangeAddProperty.GetValue(); }
						set { ShipRangeAddProperty.SetValue(value); }
				} 

				private static readonly Property<int> _privateShipSpeedAddProperty = new Property<int>();
				public static Property<int> ShipSpeedAddProperty
				{
						get { return _privateShipSpeedAddProperty; }                        
				}
				public static int ShipSpeedAdd
				{
						get { return ShipSpeedAddProperty.GetValue(); }
						set { ShipSpeedAddProperty.SetValue(value); }
				}
				
				/// <summary>
				/// True when the next tech level needs a higher level than
				/// Building_Model.CurrentBuilding has. UpgradeShip does nothing while it is set.
				/// </summary>
				private static readonly Property<bool> _privateIsLockProperty = new Property<bool>();
				public static Property<bool> IsLockProperty
				{
					get { return _privateIsLockProperty; }                        
				}
				public static bool IsLock
				{
					get { return IsLockProperty.GetValue(); }
					set { IsLockProperty.SetValue(value); }
				} 

                #endregion
                /// <summary>
                /// Switching building moves the event subscriptions from the old pipeline to the
                /// one stored under the new building's type, then rebuilds both button lists. The
                /// value must be non-null, and its type must be a key of Player.player.Pipelines,
                /// or the lookup throws.
                /// </summary>
                public Building Shipyad
                {
                        get { return shipyad; }
                        set
                        {
                                this.shipyad = value;
                                // Unhooks before rebinding so the previous pipeline stops feeding
                                // this model's queue. On first assignment pipeline is still null
                                // and nothing is unhooked.
                                if (this.pipeline != null)
                                {
                                        this.pipeline.removeBuildDataEvent -= removeShipBuildData;
                                        this.pipeline.addBuildDataEvent -= addShipBuildData;
                                }
                                this.pipeline = Player.player.Pipelines[shipyad.type];
                                this.pipeline.removeBuildDataEvent += removeShipBuildData;
                                this.pipeline.addBuildDataEvent += addShipBuildData;
                                // The index comes from the pipeline rather than the building.
                                // Every later index check and request uses this copy.
                                piplineIndex = pipeline.index;
                                refreshShipButton();
                                refreshBuildEventButton();
                        }
                }

                /// <summary>
                /// Each instance subscribes to network replies and to both selection collections.
                /// Player events are hooked only when Player.player already exists. refreshAll is
                /// hooked to playerLoadedEvent, so data loaded later still refreshes the screen.
                /// </summary>
                public ShipFactory_Model(ShipFactory_View view)
                {
                        ShipFactory_Model.view = view;
                        GameTcpClient.onReciveData += new GameTcpClient.OnReciveData(this.OnReciveData);
                        Buildbuttons.OnSelectionChange += this.cancelBuild;
                        buttons.OnSelectionChange +=this.selectShipEvent;
                        if (Player.player != null)
                        {
                                Player.player.shipsChange += this.shipsChange;
                                Player.player.shipChange += this.shipChange;
                                Player.player.pipelinesChange += this.pipelinesChange;
                        }
                        Client.playerLoadedEvent += new Client.PlayerLoaded(this.refreshAll);
                }

                /// <summary>
                /// Rebuilds the ship buttons first, then rebinds the pipeline and the queue.
                /// pipelinesChange returns early until Shipyad is set.
                /// </summary>
                public void refreshAll(Player player)
                {
                        shipsChange(player.Ships);
                        pipelinesChange(player.Pipelines);
                }

                /// <summary>
                /// Asks the view to switch to shipyard slot 0; shipyadTwo uses slot 1.
                /// </summary>
                public void shipyadOne()
                {
                        view.switchToFac(0);                        
                }

                public void shipyadTwo()
                {
                        view.switchToFac(1);
                }

                /// <summary>
                /// Starts a tech upgrade for the selected ship. Checks run in order: lock, free
                /// SCV, then metal. The first check that fails returns before anything is deducted
                /// or sent. buttons.SelectedItem must be non-null when the request is built.
                /// </summary>
                public void UpgradeShip()
                {
						if (IsLock)
						{
							return;
						}
						if (!Player.player.haveSCV())
						{
							// Without an SCV the warning offers StatusBar_View.showBuyScv as its
							// action.
							UIManager.popWarning("not_enough_SCV",new Banner_View.WarningAction(StatusBar_View.showBuyScv));
							return;	
						}
                        Debug.Log("----UpgradeShip----");
                        // Metal is taken off locally as soon as the request is sent. The value the
                        // server sends back in its research reply overwrites it, and a refused
                        // request gives the metal back.
                        if (Player.player.Metal < UpNeedMetal)
                       {
							   // Passes the shortfall, not the full price: with 100 metal and
							   // UpNeedMetal 300 it asks for 200.
							   StatusBar_Model.popCoinBuyRes(0, UpNeedMetal - Player.player.Metal);
                               return;
                       }
                       Player.player.Metal -= UpNeedMetal;
                       // Example: Metal 500 and UpNeedMetal 300 leave 200 now. If the reply
                       // reports failure, the 300 kept here brings Metal back to 500.
                       pendingResearchMetal = UpNeedMetal;
					   SoundKit.playSound("button_research");
                        // Layout: short 3008, byte 1, byte ship type. The reply handled under id
                        // 1066 settles pendingResearchMetal.
                        ByteBuffer sbf = new ByteBuffer();
                        sbf.writeShort(3008);
                        sbf.writeByte_(1);
                        sbf.writeByte_(buttons.SelectedItem.ship.type);
                        GameTcpClient.Send(sbf);
                }

                /// <summary>
                /// Pays coin to finish the tech upgrade held in ShipFactory_View.CurrentUpTech,
                /// which must be non-null. The local time event and the TechUpgradeEvents entry are
                /// dropped before the request goes out. If the server refuses, the 1019 branch
                /// re-adds the event it receives.
                /// </summary>
                public void FinishUpgrade()
                {
						if (Player.player.Coin < CoinCost)
                       {
							   UIManager.popDialog("not_enough_ucoin", null, new Dialog_View.DialogAction(StatusBar_Model.toStore));
                               return;
                       }
                       SoundKit.playSound("button_finish");
                       // Removed before the reply so the timer stops at once. The success branch
                       // for 1019 later removes the same key again, and Dictionary.Remove then
                       // just returns false.
                       TimeEventManager.removeTimeEvent(ShipFactory_View.CurrentUpTech);
                       Player.player.TechUpgradeEvents.Remove(ShipFactory_View.CurrentUpTech.techType);

                       // Layout: short MessageId.MODULE, byte 11, byte tech type.
                       ByteBuffer sbf = new ByteBuffer();
                       sbf.writeShort(MessageId.MODULE);
                       sbf.writeByte_(11);   //BUILD_TECH_DONE_REQ=11,
                       sbf.writeByte_(ShipFactory_View.CurrentUpTech.techType);
                       GameTcpClient.Send(sbf);
                }

                /// <summary>
                /// Static because it fills the shared static properties. A null ship does nothing.
                /// </summary>
                public static void refreshShipInfo(Ship ship)
                {
                        if (ship != null)
                        {
                                // Prefers the player's own Ship of that type, so stats and level
                                // reflect upgrades applied by addTech rather than the sample
                                // passed in.
                                if (Player.player.Ships.ContainsKey(ship.type)) {
                                        ship = Player.player.Ships[ship.type];
                                }
                                AttackType = ship.getWeaponIcon();
                                // Only three armor constants are mapped. For any other armorType,
                                // ArmorType and ArmorName keep what the previously shown ship set.
                                if (ship.armorType == Ship.ARMOR_1)
			                    {
			                            ArmorType = "Icon_Shield_Energy";
			                            ArmorName = Localization.Get("Shipyard_energy");
			                    }
			                    else if (ship.armorType == Ship.ARMOR_2)
			                    {
			                            ArmorType = "Icon_Shield_Armor";
			                            ArmorName = Localization.Get("Shipyard_armor");
			                    }
			                    else if (ship.armorType == Ship.ARMOR_3)
			                    {
			                            ArmorType = "Icon_Shield_Structure";
			                            ArmorName = Localization.Get("Shipyard_structure");
			                    }

                                // BuildTime goes through Player.getRemainTime, the same formatter
                                // used for queue and upgrade times.
                                TimeCost = Player.getRemainTime(ship.BuildTime);
                                ArmorCount = (int)ship.ViewLife;
                                ShipRange = ship.ViewRange;
                                ShipSpeed = ship.ViewSpeed;
                                ShipUnit = ship.needPop;
                                WeaponDPS = ship.ViewDps;
								ShipLevel = ship.level;
                                ShipName = Localization.Get(ship.name);
                                TechLevelLabel = ship.getLevelName();
                                ShipInfo = Localization.Get(ship.tips);

                                // Draws into the static view set by the most recent constructor,
                                // so a model must have been constructed first.
                                view.showShipModel(ship.getPath());

                                //---技能提升---
                                InUpgrade = Player.player.TechUpgradeEvents.ContainsKey(ship.techType);
                                // While an upgrade is running the gain fields are not recomputed,
                                // so they keep the values from the last ship shown without one.
                                if (InUpgrade)
                                {
                                        IsShowUpgrade = true;
                                        // FinishUpgrade and the 1018 and 1019 replies act on
                                        // CurrentUpTech, so showing a ship changes which upgrade
                                        // they apply to.
                                        ShipFactory_View.CurrentUpTech = Player.player.TechUpgradeEvents[ship.techType];                                        
                                }
                                else
                                {
                                        // ShipTechs is indexed here by ship.type. Ships with no
                                        // entry get no upgrade panel and zero gains.
                                        if (Player.player.ShipTechs.ContainsKey(ship.type))
                                        {
                                                ShipTech st = Player.player.ShipTechs[ship.type];
                                                // Gains and costs only apply below Tech.MAX_LEVEL
                                                // while a next level exists. At the top the upgrade
                                                // panel is hidden and the gains are set to zero.
                                                if (st.level < Tech.MAX_LEVEL && st.nextLevelSid != 0)
                                                {
                                                        IsShowUpgrade = true;
                                                        // Next level's tech and the ship sample it points
                                                        // to; the gains are differences between that sample
                                                        // and the current ship.
                                                        ShipTech nst = SampleFactory.techSample.getInstance(st.nextLevelSid) as ShipTech;
                                                        Ship nextShip = SampleFactory.shipSample.getInstance(nst.shipSid) as Ship;
									 					// Compared with Building_Model.CurrentBuilding, not
									 					// with shipyad. Example: needBuildingLevel 5 against
									 					// level 3 locks, and NeedFacLevel reads the
									 					// localized prefix followed by "LV-5".
									 					IsLock = (nst.needBuildingLevel> Building_Model.CurrentBuilding.Level);
														if (IsLock)
														{
														NeedFacLevel = Localization.Get("unlock_ship_level") + "LV-" + nst.needBuildingLevel;
														}
													 if (!IsLock)
													 {
                                                        // Example: a next ViewDps of 120 against 100 gives
                                                        // DpsAdd 20. A range of 7.9 against 6.5 gives 1.4,
                                                        // truncated to ShipRangeAdd 1.
                                                        DpsAdd = nextShip.ViewDps -  ship.ViewDps;                                                                                                                                                
                                                        ArmorAdd = (int)(nextShip.ViewLife - ship.ViewLife );                                                        
                                                        ShipRangeAdd = (int)( nextShip.ViewRange - ship.ViewRange);
                                                        ShipSpeedAdd = (int)(nextShip.ViewSpeed - ship.ViewSpeed);
                                                        // Cost and time are updated only when unlocked, so
                                                        // while locked they keep earlier values. IsLock
                                                        // stops UpgradeShip in that case.
                                                        UpNeedMetal = nst.levelUpMetal ;
                                                        UpNeedTime = Player.getRemainTime(nst.LevelUpTime);
													 }
													 else
													 {
															DpsAdd = 0;
															ArmorAdd = 0;
															ShipRangeAdd = 0;
															ShipSpeedAdd = 0;
													 }
                                                }
                                                else
                                                {
                                                        IsShowUpgrade = false;
                                                        DpsAdd = 0;
                                                        ArmorAdd = 0;
                                                        ShipRangeAdd = 0;
                                                        ShipSpeedAdd = 0;
                                                }
                                        }
                                        else {
                                                DpsAdd = 0;
                                                ArmorAdd = 0;
                                                ShipRangeAdd = 0;
                                                ShipSpeedAdd = 0;
                                                IsShowUpgrade = false;
                                        }
                                }
                        }
                }

                /// <summary>
                /// Gets the time from pipeline.getLastTime. It is truncated to whole units for the
                /// text, while getTimeCost prices the float itself. The finish button shows only
                /// for a positive time.
                /// </summary>
                public void refreshBuildTimeAndCost()
                {
                        if (pipeline == null)
                        {
                                return;
                        }
                        float time =  pipeline.getLastTime();
                        TotalTime = Player.getRemainTime((int)time);
                        TotalRMB = Player.getTimeCost(time);
                        ShowFinishButton = time > 0;
                }

                /// <summary>
                /// Handler for Player.player.pipelinesChange. It returns while the dictionary or
                /// Shipyad is missing. Otherwise it clears the old pipeline's build events, binds
                /// the entry for shipyad.type and rebuilds both lists. piplineIndex keeps the value
                /// from the Shipyad setter.
                /// </summary>
                private void pipelinesChange(Dictionary<byte, ShipFactoryPipeline> pipelines)
                {
                        if (pipelines == null || shipyad==null) {
                                return;
                        }
                        if (pipeline != null)
                        {
                                pipeline.clearBuildEvent();
                        }
                        pipeline = pipelines[shipyad.type];
                        pipeline.removeBuildDataEvent += this.removeShipBuildData;
                        pipeline.addBuildDataEvent += this.addShipBuildData;
                        refreshShipButton();
                        refreshBuildEventButton();
                }

                /// <summary>
                /// Swaps the updated Ship into its button and redraws it. Null ships and types with
                /// no button are ignored.
                /// </summary>
                private void shipChange(Ship ship) {
                        if (ship == null) {
                                return;
                        }
                        ShipButton sb = find(ship.type);
                        if (sb != null) {
                                sb.ship = ship;
                                sb.refresh();
                        }
                }

                /// <summary>
                /// Rebuilds every button from FactoryBuilding.getAllBattleShips rather than from
                /// the dictionary passed in.
                /// </summary>
                private void shipsChange(Dictionary<byte, Ship> ships) {
                        refreshShipButton();
                }

                /// <summary>
                /// Rebuilds Buildbuttons from the pipeline stored in Player.player.Pipelines under
                /// shipyad.type, so Shipyad must be set. Entries with no units left are removed
                /// from the pipeline instead of shown.
                /// </summary>
                public void refreshBuildEventButton() {
                        if (Player.player != null)
                        {
                                Buildbuttons.Clear();
                                ShipFactoryPipeline sfp = Player.player.Pipelines[shipyad.type];
                                if (sfp.buildbuttons != null)
                                {
                                        for (int i = 0; i < sfp.buildbuttons.Count; i++)
                                        {
                                                ShipBuildData data = sfp.buildbuttons.Get(i);
                                                if (data.BuildCount <= 0)
                                                {
                                                        sfp.removeShipBuildData(data);
                                                        // Steps back so the entry that shifted into slot i
                                                        // is checked as well. Example: counts 0, 2, 0, 1
                                                        // remove the first and third entries and show the 2
                                                        // and the 1.
                                                        i--;
                                                }
                                                else {
                                                        // The icon path comes from the player's Ship of that
                                                        // type, so shipType must be a key of
                                                        // Player.player.Ships.
                                                        data.Shipicon = Player.player.Ships[data.shipType].buildIconPath;
                                                        Buildbuttons.Add(data);
                                                }
                                        }
                                }
                        }
                }

                /// <summary>
                /// Rebuilds the static button list for the current building. A ship is locked when
                /// it needs a higher level than shipyad has: needLevel 4 against level 3 locks it.
                /// </summary>
                public void refreshShipButton() {
                        if (shipyad == null)
                        {
                                return;
                        }
                        _privatebuttons.Clear();
                        List<Ship> slist = FactoryBuilding.getAllBattleShips();
                        foreach (Ship ship in slist)
			            {
			                    ShipButton sb = new ShipButton(ship);
			                    sb.IsLock = (ship.needLevel > shipyad.Level);
			                    _privatebuttons.Add(sb);
			            }
						// Selects the first button both ways, then shows details for lastSelected
						// if set, else for the first ship. The list must not be empty here.
						buttons.SelectItem( 0);
						buttons.SelectedItem = buttons.GetItem(0);
						// lastSelected may be a button from an earlier rebuild; only its ship is
						// read.
						if (lastSelected != null) {
						                refreshShipInfo(lastSelected.ship);
						} else {
						        refreshShipInfo(buttons.GetItem(0).ship);
						}
                }

                /// <summary>
                /// Restarts the timer of the entry after position by stamping it with
                /// Time.realtimeSinceStartup. When there is no such entry, nothing changes.
                /// </summary>
                private void buildRemoveEvent(int position) {                        
                        ShipBuildData sbd = Buildbuttons.GetItem(position + 1);
                        if (sbd != null)
                        {
                                sbd.CurrentStartTime = Time.realtimeSinceStartup;
                        }
                }

                /// <summary>
                /// Entry point for the produce button; it runs the same checks as buildShip.
                /// </summary>
                public void Produce() {
                         buildShip();
                }

                /// <summary>
                /// Handler for selection changes on the static buttons. A click on a new button
                /// moves Toggle and IsLockSelect from the old button to it and shows its details. A
                /// click on the button already selected builds one of that ship, or warns with the
                /// level needed when the button is locked.
                /// </summary>
                private void selectShipEvent()
				{
				
					        if(buttons == null || buttons.SelectedItem == null) {
					                return;
					        }
						if (buttons.SelectedItem != lastSelected)
				        {
				                if(lastSelected != null) {
				                        lastSelected.Toggle = false;
										lastSelected.IsLockSelect = false;
				                }
				                lastSelected = buttons.SelectedItem;
						        lastSelected.Toggle = true;
								lastSelected.IsLockSelect = true;
						        refreshShipInfo(lastSelected.ship);
						}
						else
						{
							    if (lastSelected.IsLock)
							    {
								    // For AR the level number comes before the localized text;
								    // other languages put it after.
								    if (Localization.language == "AR")
								    {
									   UIManager.popWarning(lastSelected.ship.needLevel.ToString() + " " + Localization.Get("unlock_ship_level"));
								    }
								    else
								    {
									   UIManager.popWarning(Localization.Get("unlock_ship_level") + lastSelected.ship.needLevel);
								    }
							    }
							    else
							    {
									    buildShip();
							    }
						}
				}

                /// <summary>
                /// Handler for the pipeline's add event. It keeps at most one entry per ship type:
                /// an entry of the same type takes the new data through copyof instead of a second
                /// row being added. Events for another pipeline index are ignored.
                /// </summary>
                private void addShipBuildData(byte index ,ShipBuildData data) {
                        if (index == piplineIndex) { 
				                for (int i = 0; i < _privateBuildbuttons.Count; i++) {
				                        ShipBuildData sbd = _privateBuildbuttons.GetItem(i);
				                        if (sbd.shipType == data.shipType) {
				                                sbd.copyof(data);
				                                return;
				                        }
				                }
				                _privateBuildbuttons.Add(data);
			                }
                }

                /// <summary>
                /// Handler for the pipeline's remove event. It removes the entry only for this
                /// pipeline's index and ignores null data.
                /// </summary>
                private void removeShipBuildData(byte lineIndex, ShipBuildData data) {
                        if (lineIndex == piplineIndex && data !=null) { 
				                Buildbuttons.Remove(data);
			                }
                }

                /// <summary>
                /// Sets the unit count on a ship's button. The type must have a button, since find
                /// returns null otherwise.
                /// </summary>
                private void refreshShipCount(byte shipType, int count)
                {
                        ShipButton sb = find(shipType);
                        sb.ShipCount = count;
                }

                /// <summary>
                /// Copies each owned ship's Count onto its button; types without a button are
                /// skipped.
                /// </summary>
                public void refreshAllShipButtons()
                {
                        if (Player.player == null)
                        {
                                return;
                        }
                                        foreach(KeyValuePair<byte, Ship> ship in Player.player.Ships)
                               {
                                       ShipButton sb = find(ship.Key);
		                                if(sb != null) {
		                                        sb.ShipCount = ship.Value.Count;
                                        }
                               }
                }

                /// <summary>
                /// Cancels one unit of the selected queue entry and runs on a selection change of
                /// Buildbuttons. The server is told first, then cap, count and times are reduced
                /// locally without waiting for a reply.
                /// </summary>
                public void cancelBuild()
                {
                        if (Buildbuttons.SelectedItem == null)
                        {
                                return;
                        }
                        // Frees the cap the unit held. Through the ShipCap setter this also
                        // rewrites the label.
                        ShipCap -= Player.player.Ships[Buildbuttons.SelectedItem.shipType].needPop;

                        ByteBuffer sbf = new ByteBuffer();
                        sbf.writeShort(MessageId.MODULE);
                        // Layout: short MessageId.MODULE, byte 8, byte pipeline index, byte ship
                        // type, byte 1 as the number of units.
                        sbf.writeByte_(8);
                        sbf.writeByte_(piplineIndex);
                        sbf.writeByte_(Buildbuttons.SelectedItem.shipType);
                        sbf.writeByte_(1);
                        GameTcpClient.Send(sbf);

                        // Example: an entry with 3 units, buildTime 40 and allTime 120 ends at 2
                        // units and 80, and the pipeline total drops by 40.
                        Buildbuttons.SelectedItem.BuildCount--;
                        Buildbuttons.SelectedItem.allTime -= Buildbuttons.SelectedItem.buildTime;
                        pipeline.totalTime -= Buildbuttons.SelectedItem.buildTime;
                        // The entry is removed only once it reaches zero. That happens after the
                        // request, which reads SelectedItem, has been sent.
                        if (Buildbuttons.SelectedItem.BuildCount <= 0)
                        {
                                Debug.Log("--cancelBuild--remove button--");
                                this.pipeline.removeShipBuildData(Buildbuttons.SelectedItem);
                        }
                }

                /// <summary>
                /// Linear scan of the queue by ship type; buildShip uses it to tell whether a new
                /// build needs a new queue slot.
                /// </summary>
                private bool checkInBuildList(byte shipType) {
                        for (int i = 0, count = Buildbuttons.Count; i < count; i++)
                        {
                                if (Buildbuttons.GetItem(i).shipType == shipType) {
                                        return true;
                                }
                        }
                        return false;
                }

                /// <summary>
                /// Queues one unit of the selected ship. Checks run in order: cap, queue slots,
                /// metal. Each failure returns before anything is sent. Metal and cap are not
                /// changed here; the 1004 reply sets both from the server.
                /// </summary>
                public void buildShip()
                {
                        if (buttons.SelectedItem == null)
                        {
                                return;
                        }
                        byte shipType = buttons.SelectedItem.ShipType;
                        // Example: ShipCap 18, needPop 3 and MaxShipCap 20 give 21, which is over
                        // the cap, so nothing is built.
                        if ((ShipCap +Player.player.Ships[shipType].needPop) > MaxShipCap)
                        {
                                UIManager.popWarning("not_enough_cap");
                                return;
                        }
                        // A type already in the queue merges into its entry, so only a new type
                        // needs a free slot. A full queue returns without a warning.
                        if (!checkInBuildList(shipType))
                        {                            
                                if (Buildbuttons.Count >= MAX_BUILD_QUEUE)
                                {
                                        return;
                                }
                        }

                        if (Player.player.Metal < buttons.SelectedItem.ShipNeedMetal)
                        {
							// Asks only for the shortfall, as UpgradeShip does.
							StatusBar_Model.popCoinBuyRes(0, buttons.SelectedItem.ShipNeedMetal - Player.player.Metal);
                                return;
                        }
						SoundKit.playSound("button_ship_produce");
                        sendBuildShips(piplineIndex, shipType, 1);
                }

                /// <summary>
                /// Static, so a caller can queue ships for any factory index. Layout: short 3003,
                /// byte 1, byte factory index, byte ship type, byte count. The count is a byte, so
                /// it ranges from 0 to 255.
                /// </summary>
                public static void sendBuildShips(byte facIndex, byte shipType, byte count)
                {
                        ByteBuffer sbf = new ByteBuffer();
                        sbf.writeShort(3003);
                        sbf.writeByte_(1); //build ship
                        sbf.writeByte_(facIndex);
                        sbf.writeByte_(shipType);
                        sbf.writeByte_(count); //数量
                        GameTcpClient.Send(sbf);
                }

                /// <summary>
                /// Pays coin to finish the whole queue of this pipeline. It does nothing when the
                /// queue is empty. It compares coin with TotalRMB from the last
                /// refreshBuildTimeAndCost.
                /// </summary>
                public void FinishNow()
                {
						if (Buildbuttons.Count ==0)
						{
							return;	
						}
						if (Player.player.Coin < TotalRMB)
                       {
							    UIManager.popDialog("not_enough_ucoin", null, new Dialog_View.DialogAction(StatusBar_Model.toStore));
                                return;
                       }
						SoundKit.playSound("button_finish");
                        // Layout: short MessageId.MODULE, byte 2, byte pipeline index.
                        ByteBuffer sbf = new ByteBuffer();
                        sbf.writeShort(MessageId.MODULE);
                        sbf.writeByte_(2);//#定义 BUILD_FINISH_REQ 2//FINISH_QUEUE 加速队列
                        sbf.writeByte_(piplineIndex);
                        GameTcpClient.Send(sbf);                        
                }

                /// <summary>
                /// Handler for every message from GameTcpClient. Each branch reads its fields in
                /// the exact order the server wrote them, so no read may be moved or dropped. Ids
                /// not listed are ignored.
                /// </summary>
                public void OnReciveData(short id, ByteBuffer data)
                {
                        if (id == 1004)
                        {
                                // On success the server's metal and cap replace the local values.
                                // The queue entry follows, then the pipeline index byte.
                                bool isSuccess = data.readBool();
                                if (isSuccess)
                                {
                                        Player.player.Metal = data.readInt();
                                        ShipCap = data.readInt();
                                        ShipBuildData bdata = ShipBuildData.bytesRead(data);
                                        bdata.Shipicon = Player.player.Ships[bdata.shipType].buildIconPath;
                                        byte index = data.readByte_();
                                        // The entry goes to this model's pipeline when its
                                        // buildingType matches the index byte, and otherwise to
                                        // Player.player.Pipelines[index].
                                        if (pipeline != null && pipeline.buildingType == index)
                                        {
                                                pipeline.addShipBuildData(bdata);
                                        }
                                        else
                                        {
                                                Player.player.Pipelines[index].addShipBuildData(bdata);
                                        }
                                        // Totals are recomputed after the entry is added, so
                                        // TotalTime and TotalRMB include it.
                                        refreshBuildTimeAndCost();
                                }
                                else
                                {
                                        // On failure the payload holds an error string, which is
                                        // shown as a warning key.
                                        string errorCode = data.readUTF(false);
                                        UIManager.popWarning(errorCode);
                                }

                        }
                        else if (id == 1021)
                        {
                                // Only metal is read, and only on success.
                                bool isSuccess = data.readBool();
                                if (isSuccess)
                                {
                                        Player.player.Metal = data.readInt();
                                }
                        }
                        else if (id == 1014)
                        {
                                bool isSuccess = data.readBool();
                                if (isSuccess)
                                {
                                        // Sets the ship count from the server, then raises the
                                        // player's shipChange delegate and also calls this model's
                                        // handler directly. The button therefore updates even when
                                        // the constructor ran before Player.player existed.
                                        byte type = data.readByte_();
                                        short c = data.readShort();
                                        Player.player.Ships[type].Count = c;
                                        if (Player.player.shipChange != null)
                                        {
                                                Player.player.shipChange(Player.player.Ships[type]);
                                        }
                                         shipChange(Player.player.Ships[type]);
                                }
                                else
                                {
                                        // On failure the rest of the payload is a full player
                                        // record, which replaces Player.player.
                                        Player.player = Player.player.bytesRead(data);
                                }
                        }
                        else if (id == 1015)
                        {
                                bool isSuccess = data.readBool();
                                if (isSuccess)
                                {
                                        // On success coin is updated, the queue is emptied both in
                                        // the view and in the pipeline, and the ships are read
                                        // anew. pipeline must be bound at this point.
                                        Player.player.Coin = data.readInt();
                                        _privateBuildbuttons.Clear();
                                        pipeline.clearShipBuildData();
                                        Player.player.Ships = Player.player.bytesReadShips(data);
                                }
                                else
                                {
                                        // On failure the warning string comes first, then coin,
                                        // then the pipelines, which are replaced as a whole.
                                        string errorCode = data.readUTF(false);
                                        UIManager.popWarning(errorCode);

                                        Player.player.Coin = data.readInt();
                                        Player.player.Pipelines = Player.player.bytesReadPipelines(data);
                                }
                        }
                        else if (id == 1066)  //研究科技应答
                        {

                                // On success the ship type and tech sid follow, then an upgrade
                                // event body only when sid is non-zero, and metal last. The metal
                                // read must therefore stay after the event read.
                                bool isSuccess = data.readBool();
                                Debug.Log("--TECH_RESEARCH_RSP--:" + isSuccess);
                                if (isSuccess)
                                {                                        
                                        byte shipType = data.readByte_();
                                        short sid = data.readShort();
                                        // sendSCV here pairs with backSCV in the 1018 and 1019
                                        // success branches.
                                        Player.player.sendSCV();

                                        if (sid != 0)
                                        {
                                                TechUpgradeEvent upgradeEvent = new TechUpgradeEvent(sid);
                                                upgradeEvent.bytesRead(data);
                                                Debug.Log("TECH_RESEARCH_RSP sid=" + sid + "/type=" + upgradeEvent.techType);
                                                // Dictionary.Add throws if an event for this tech
                                                // type is already stored.
                                                Player.player.TechUpgradeEvents.Add(upgradeEvent.techType, upgradeEvent);
                                                //刷新UI
                                                if (buttons.SelectedItem.ship.type == shipType)
                                                {
                                                        // The upgrade becomes current only when the reply is
                                                        // for the ship now selected. Otherwise the event is
                                                        // just stored, and refreshShipInfo picks it up when
                                                        // that ship is shown.
                                                        ShipFactory_View.CurrentUpTech = upgradeEvent;
                                                        InUpgrade = true;
                                                }
                                        }
                                        // The server's metal replaces the local value, which
                                        // already had the price taken off, so the pending amount
                                        // is simply dropped.
                                        Player.player.Metal = data.readInt();
                                        pendingResearchMetal = 0;
                                }
                                else
                                {
                                        string errorCode = data.readUTF(false);
                                        UIManager.popWarning(errorCode);
                                        // On refusal the metal taken in UpgradeShip goes back.
                                        // Example: 300 pending on 200 metal restores 500.
                                        Player.player.Metal += pendingResearchMetal;
                                        pendingResearchMetal = 0;
                                }

                        }
                        else if (id == 1018)
                        {
                                bool isSuccess = data.readBool();
                                Debug.Log("--TECH_DONE_RSP--:" + isSuccess);
                                if (isSuccess)
                                {
                                        // sid names the finished tech. addTech swaps in the
                                        // next-level ship before the panel is refreshed.
                                        short sid = data.readShort();
                                        Player.player.backSCV();

                                        addTech(sid);

                                        //刷新UI
                                        if (ShipFactory_View.CurrentUpTech != null && ShipFactory_View.CurrentUpTech.techSid == sid)
                                        {
                                                // refreshShipInfo runs while the event is still
                                                // stored; the following lines then clear InUpgrade
                                                // and remove the event. lastSelected must be
                                                // non-null here.
                                                refreshShipInfo(lastSelected.ship);
                                                InUpgrade = false;
                                                Player.player.TechUpgradeEvents.Remove(ShipFactory_View.CurrentUpTech.techType);
                                                ShipFactory_View.CurrentUpTech = null;
                                        }
                                }
                                else
                                {
                                        // On failure the error string comes before the sid. A
                                        // non-zero sid brings an event body, which is stored
                                        // again.
                                        string errorCode = data.readUTF(false);
                                        UIManager.popWarning(errorCode);
                                        short sid = data.readShort();
                                        if (sid != 0)
                                        {
                                                TechUpgradeEvent upgradeEvent = new TechUpgradeEvent(sid);
                                                upgradeEvent.bytesRead(data);
                                                Player.player.TechUpgradeEvents.Add(upgradeEvent.techType, upgradeEvent);
                                        }
                                }
                        }
                        else if (id == 1019)  //加速科技研究应答
                        {

                                bool isSuccess = data.readBool();
                                Debug.Log("--TECH_FINISH_RSP--:" + isSuccess);
                                if (isSuccess)
                                {
                                        // Works like the 1018 reply, but coin follows the sid.
                                        // CurrentUpTech must be non-null here, since the log line
                                        // and the check read it.
                                        short sid = data.readShort();
                                        Player.player.backSCV();

                                        addTech(sid);
                                        Player.player.Coin = data.readInt();
                                        //刷新UI
                                        Debug.Log("--TECH_FINISH_RSP--techShid=" + sid +"/"+ ShipFactory_View.CurrentUpTech.techSid);
                                        if (ShipFactory_View.CurrentUpTech.techSid == sid)
                                        {
                                                refreshShipInfo(lastSelected.ship);
                                                InUpgrade = false;
                                                Player.player.TechUpgradeEvents.Remove(ShipFactory_View.CurrentUpTech.techType);
                                                ShipFactory_View.CurrentUpTech = null;
                                        }
                                }
                                else
                                {
                                        // On failure the order is error string, coin, sid, then
                                        // the event body when sid is non-zero. FinishUpgrade
                                        // dropped the event before sending, so Add puts it back.
                                        // If the event belongs to the current upgrade, the panel
                                        // returns to its running state.
                                        string errorCode = data.readUTF(false);
                                        UIManager.popWarning(errorCode);
                                        Player.player.Coin = data.readInt();
                                        short sid = data.readShort();
                                        if (sid != 0)
                                        {
                                                TechUpgradeEvent upgradeEvent = new TechUpgradeEvent(sid);
                                                upgradeEvent.bytesRead(data);
                                                Player.player.TechUpgradeEvents.Add(upgradeEvent.techType, upgradeEvent);
                                                if (ShipFactory_View.CurrentUpTech.techSid == sid)
                                                {
                                                        ShipFactory_View.CurrentUpTech = upgradeEvent;
                                                        InUpgrade = true;
                                                }
                                        }
                                }
                        }
                }

                /// <summary>
                /// Applies a finished tech. It stores the ShipTech under its type and replaces the
                /// player's Ship with the sample the tech points to, keeping the owned count.
                /// Samples that are not ShipTech are ignored, and the ship's type must already be
                /// in Player.player.Ships.
                /// </summary>
                private void addTech(short techSid)
                {
                        Sample s = SampleFactory.techSample.getInstance(techSid);
                        if (s is ShipTech)
                        {
                                ShipTech tech = (ShipTech)s;
                                Debug.Log("add shipTech.level=" + tech.level);
                                Player.player.ShipTechs[tech.type] = tech;
                                Ship ship = SampleFactory.shipSample.getInstance(tech.shipSid) as Ship;
                                ship.Count = Player.player.Ships[ship.type].Count;
                                Player.player.Ships[ship.type] = ship;
                                // The delegate is raised only when something is subscribed.
                                if (Player.player.shipChange != null)
                                {
                                        Player.player.shipChange(ship);
                                }
                        }
                }



                /// <summary>
                /// Linear search over the static buttons. Null slots are skipped and the first
                /// match wins. A null result means there is no button for that type.
                /// </summary>
                public ShipButton find(byte shipType) {
                        foreach(ShipButton sb in buttons.Items) {
                                if(sb == null) {
                                        continue;
                                }
                                if (shipType == sb.ShipType) {
                                        return sb;
                                }
                        }
                        return null;
                }

                /// <summary>
                /// Same search over this instance's queue entries, matching on shipType.
                /// </summary>
                public ShipBuildData findBuid(byte shipType)
                {
                        foreach (ShipBuildData sb in Buildbuttons.Items)
                        {
                                if (sb == null)
                                {
                                        continue;
                                }
                                if (shipType == sb.shipType)
                                {
                                        return sb;
                                }
                        }
                        return null;
                }

              
        }
