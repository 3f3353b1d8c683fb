using EZData;

/// <summary>
/// One turret the player holds and has not installed (Player.FortList). While it is being built
/// or upgraded BldEvent or UpEvent is set and it cannot be dragged onto a base.
/// </summary>
public class TurretListButton : Context
{
	public Fort turret;
	public TurretProduceEvent BldEvent;
	public TurretUpgradeEvent UpEvent;

	public TurretListButton(Fort turret)
	{
		this.turret = turret;
		Name = Localization.Get(turret.name);
		Icon = turret.buildIconPath;
		Level = turret.level;
		refreshProgress();
	}

	public int uid
	{
		get { return turret.uid; }
	}

	private readonly Property<string> _privateNameProperty = new Property<string>();
	public Property<string> NameProperty { get { return _privateNameProperty; } }
	public string Name { get { return NameProperty.GetValue(); } set { NameProperty.SetValue(value); } }

	private readonly Property<string> _privateIconProperty = new Property<string>();
	public Property<string> IconProperty { get { return _privateIconProperty; } }
	public string Icon { get { return IconProperty.GetValue(); } set { IconProperty.SetValue(value); } }

	private readonly Property<int> _privateLevelProperty = new Property<int>();
	public Property<int> LevelProperty { get { return _privateLevelProperty; } }
	public int Level { get { return LevelProperty.GetValue(); } set { LevelProperty.SetValue(value); } }

	private readonly Property<bool> _privateInWorkProperty = new Property<bool>();
	public Property<bool> InWorkProperty { get { return _privateInWorkProperty; } }
	public bool InWork { get { return InWorkProperty.GetValue(); } set { InWorkProperty.SetValue(value); } }

	private readonly Property<float> _privatePercentProperty = new Property<float>();
	public Property<float> PercentProperty { get { return _privatePercentProperty; } }
	public float Percent { get { return PercentProperty.GetValue(); } set { PercentProperty.SetValue(value); } }

	private readonly Property<string> _privateRemainTimeProperty = new Property<string>();
	public Property<string> RemainTimeProperty { get { return _privateRemainTimeProperty; } }
	public string RemainTime { get { return RemainTimeProperty.GetValue(); } set { RemainTimeProperty.SetValue(value); } }

	/// <summary>
	/// Takes the turret's build or upgrade timer from the player (the timer drops itself there
	/// when it runs out) and shows its progress.
	/// </summary>
	public void refreshProgress()
	{
		BldEvent = null;
		UpEvent = null;
		if (Player.player.TurretProduceEvents != null && Player.player.TurretProduceEvents.ContainsKey(turret.uid))
		{
			BldEvent = Player.player.TurretProduceEvents[turret.uid];
		}
		if (Player.player.TurretUpgradeEvents != null && Player.player.TurretUpgradeEvents.ContainsKey(turret.uid))
		{
			UpEvent = Player.player.TurretUpgradeEvents[turret.uid];
		}
		TimeEvent timeEvent = BldEvent != null ? (TimeEvent)BldEvent : UpEvent;
		InWork = timeEvent != null;
		if (timeEvent != null)
		{
			Percent = timeEvent.getPercent();
			RemainTime = Player.getRemainTime((int)timeEvent.RemainTime);
		}
	}
}
