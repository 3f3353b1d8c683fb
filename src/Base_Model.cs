using EZData;
using TorleVan.Net;
using TorleVan.UI;

/// <summary>
/// Model of the panel of an empty building slot: what the building costs and Build, which asks
/// the server to build it like a level-up of a level-0 building (3002/3 at home, 3012/10 on a
/// colony ship); reply 1013 or 1084 in Building_Model puts the building on the slot.
/// </summary>
public class Base_Model : UIModel
{
	/// <summary>
	/// The building of the slot tapped, set before the panel opens.
	/// </summary>
	public static Building building;

	private Base_View view;

	public Base_Model(Base_View view)
	{
		this.view = view;
	}

	private readonly Property<string> _privateNameProperty = new Property<string>();
	public Property<string> NameProperty { get { return _privateNameProperty; } }
	public string Name { get { return NameProperty.GetValue(); } set { NameProperty.SetValue(value); } }

	private readonly Property<string> _privateInfoProperty = new Property<string>();
	public Property<string> InfoProperty { get { return _privateInfoProperty; } }
	public string Info { get { return InfoProperty.GetValue(); } set { InfoProperty.SetValue(value); } }

	private readonly Property<string> _privateIconProperty = new Property<string>();
	public Property<string> IconProperty { get { return _privateIconProperty; } }
	public string Icon { get { return IconProperty.GetValue(); } set { IconProperty.SetValue(value); } }

	private readonly Property<int> _privateMetalCostProperty = new Property<int>();
	public Property<int> MetalCostProperty { get { return _privateMetalCostProperty; } }
	public int MetalCost { get { return MetalCostProperty.GetValue(); } set { MetalCostProperty.SetValue(value); } }

	private readonly Property<int> _privateCrystalCostProperty = new Property<int>();
	public Property<int> CrystalCostProperty { get { return _privateCrystalCostProperty; } }
	public int CrystalCost { get { return CrystalCostProperty.GetValue(); } set { CrystalCostProperty.SetValue(value); } }

	private readonly Property<string> _privateBuildTimeProperty = new Property<string>();
	public Property<string> BuildTimeProperty { get { return _privateBuildTimeProperty; } }
	public string BuildTime { get { return BuildTimeProperty.GetValue(); } set { BuildTimeProperty.SetValue(value); } }

	private readonly Property<int> _privateNeedLevelProperty = new Property<int>();
	public Property<int> NeedLevelProperty { get { return _privateNeedLevelProperty; } }
	public int NeedLevel { get { return NeedLevelProperty.GetValue(); } set { NeedLevelProperty.SetValue(value); } }

	public override void show()
	{
		if (building == null)
		{
			return;
		}
		Name = Localization.Get(building.name);
		Info = Localization.Get(building.bldInfo + "_1");
		Icon = building.buildIcon;
		MetalCost = building.levelUpMetal;
		CrystalCost = building.levelUpCrystal;
		BuildTime = Player.getRemainTime(building.LevelUpTime);
		NeedLevel = building.needMainLevel;
	}

	/// <summary>
	/// checkBuild warns or offers the missing resources itself when the building cannot start.
	/// </summary>
	public void Build()
	{
		if (building == null || !building.checkBuild())
		{
			return;
		}
		SoundKit.playSound("button_bld_build");
		ByteBuffer bb = new ByteBuffer();
		if (building.buildLocation == 2)
		{
			bb.writeShort(3012);
			bb.writeByte_((byte)10);
			bb.writeInt(ColonizeShipBehaviour.current.colonizeStation.uid);
		}
		else
		{
			bb.writeShort(3002);
			bb.writeByte_((byte)3);
		}
		bb.writeByte_(building.type);
		GameTcpClient.Send(bb);
		view.leave(false);
	}

	public void Cancel()
	{
		view.back();
	}
}
