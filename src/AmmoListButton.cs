using EZData;
using TorleVan.Net;

/// <summary>
/// One round loaded on the flagship (Player.AmmoList); Remove unloads it.
/// </summary>
public class AmmoListButton : Context
{
	public Ammo ammo;

	public AmmoListButton(Ammo ammo)
	{
		this.ammo = ammo;
		Name = Localization.Get(ammo.name);
		Icon = ammo.buildIconPath;
	}

	public int uid
	{
		get { return ammo.uid; }
	}

	private readonly Property<string> _privateNameProperty = new Property<string>();
	public Property<string> NameProperty { get { return _privateNameProperty; } }
	public string Name { get { return NameProperty.GetValue(); } set { NameProperty.SetValue(value); } }

	private readonly Property<string> _privateIconProperty = new Property<string>();
	public Property<string> IconProperty { get { return _privateIconProperty; } }
	public string Icon { get { return IconProperty.GetValue(); } set { IconProperty.SetValue(value); } }

	/// <summary>
	/// Asks the server to unload the round (3013/2, i32 ammo uid); reply 1057 removes it.
	/// </summary>
	public void Remove()
	{
		ByteBuffer data = new ByteBuffer();
		data.writeShort(3013);
		data.writeByte_(2);
		data.writeInt(ammo.uid);
		GameTcpClient.Send(data);
	}
}
