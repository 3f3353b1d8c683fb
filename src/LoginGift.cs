using EZData;
using TorleVan.Net;

/// <summary>
/// One day of the seven-day login gift. CanGet and IsGet are set by MainScreen_Model from the
/// day the server reports; GetGift claims a gift that can be taken.
/// </summary>
public class LoginGift : Context
{
	public DailyAward award;

	public LoginGift(DailyAward award)
	{
		this.award = award;
		Day = award.day;
		Crystal = award.crystal;
		Metal = award.metal;
		Coin = award.coin;
	}

	private readonly Property<int> _privateDayProperty = new Property<int>();
	public Property<int> DayProperty { get { return _privateDayProperty; } }
	public int Day { get { return DayProperty.GetValue(); } set { DayProperty.SetValue(value); } }

	private readonly Property<int> _privateCrystalProperty = new Property<int>();
	public Property<int> CrystalProperty { get { return _privateCrystalProperty; } }
	public int Crystal { get { return CrystalProperty.GetValue(); } set { CrystalProperty.SetValue(value); } }

	private readonly Property<int> _privateMetalProperty = new Property<int>();
	public Property<int> MetalProperty { get { return _privateMetalProperty; } }
	public int Metal { get { return MetalProperty.GetValue(); } set { MetalProperty.SetValue(value); } }

	private readonly Property<int> _privateCoinProperty = new Property<int>();
	public Property<int> CoinProperty { get { return _privateCoinProperty; } }
	public int Coin { get { return CoinProperty.GetValue(); } set { CoinProperty.SetValue(value); } }

	private readonly Property<bool> _privateCanGetProperty = new Property<bool>();
	public Property<bool> CanGetProperty { get { return _privateCanGetProperty; } }
	public bool CanGet { get { return CanGetProperty.GetValue(); } set { CanGetProperty.SetValue(value); } }

	private readonly Property<bool> _privateIsGetProperty = new Property<bool>();
	public Property<bool> IsGetProperty { get { return _privateIsGetProperty; } }
	public bool IsGet { get { return IsGetProperty.GetValue(); } set { IsGetProperty.SetValue(value); } }

	/// <summary>
	/// Claims the gift (3015/3, u8 day); reply 1189 adds the resources and marks it taken.
	/// </summary>
	public void GetGift()
	{
		if (!CanGet || IsGet)
		{
			return;
		}
		ByteBuffer data = new ByteBuffer();
		data.writeShort(3015);
		data.writeByte_(3);
		data.writeByte_((byte)award.day);
		GameTcpClient.Send(data);
	}
}
