using EZData;
using TorleVan.Net;

/// <summary>
/// One offer of the main screen's gift box: a month card (goods 1/14), the day gift (1/15) or the
/// builder robot offer (3/11, isScv). A bought month card with days left has its daily award to
/// claim; Buy goes through the store's purchase of the goods.
/// </summary>
public class MonthCardGift : Context
{
	public Goods goods;
	public bool isScv;

	public MonthCardGift(Goods goods, bool isScv)
	{
		this.goods = goods;
		this.isScv = isScv;
		IsScv = isScv;
		Name = Localization.Get(goods.name);
		Icon = goods.path;
		if (goods.type == 1 && !string.IsNullOrEmpty(goods.directSid))
		{
			MonthCard sample = SampleFactory.monthCardSample.get(short.Parse(goods.directSid)) as MonthCard;
			if (sample != null)
			{
				Coins = sample.coins;
				Merits = sample.merits;
			}
		}
		refush();
	}

	private readonly Property<string> _privateNameProperty = new Property<string>();
	public Property<string> NameProperty { get { return _privateNameProperty; } }
	public string Name { get { return NameProperty.GetValue(); } set { NameProperty.SetValue(value); } }

	private readonly Property<string> _privateIconProperty = new Property<string>();
	public Property<string> IconProperty { get { return _privateIconProperty; } }
	public string Icon { get { return IconProperty.GetValue(); } set { IconProperty.SetValue(value); } }

	private readonly Property<int> _privateCoinsProperty = new Property<int>();
	public Property<int> CoinsProperty { get { return _privateCoinsProperty; } }
	public int Coins { get { return CoinsProperty.GetValue(); } set { CoinsProperty.SetValue(value); } }

	private readonly Property<int> _privateMeritsProperty = new Property<int>();
	public Property<int> MeritsProperty { get { return _privateMeritsProperty; } }
	public int Merits { get { return MeritsProperty.GetValue(); } set { MeritsProperty.SetValue(value); } }

	private readonly Property<int> _privateDaysProperty = new Property<int>();
	public Property<int> DaysProperty { get { return _privateDaysProperty; } }
	public int Days { get { return DaysProperty.GetValue(); } set { DaysProperty.SetValue(value); } }

	private readonly Property<bool> _privateIsBuyProperty = new Property<bool>();
	public Property<bool> IsBuyProperty { get { return _privateIsBuyProperty; } }
	public bool IsBuy { get { return IsBuyProperty.GetValue(); } set { IsBuyProperty.SetValue(value); } }

	private readonly Property<bool> _privateCanGetProperty = new Property<bool>();
	public Property<bool> CanGetProperty { get { return _privateCanGetProperty; } }
	public bool CanGet { get { return CanGetProperty.GetValue(); } set { CanGetProperty.SetValue(value); } }

	private readonly Property<bool> _privateIsScvProperty = new Property<bool>();
	public Property<bool> IsScvProperty { get { return _privateIsScvProperty; } }
	public bool IsScv { get { return IsScvProperty.GetValue(); } set { IsScvProperty.SetValue(value); } }

	/// <summary>
	/// Reads the bought state again from the player (month cards, day gifts, robot offer).
	/// </summary>
	public void refush()
	{
		if (isScv)
		{
			IsBuy = Player.player.isAlreadyBuyScv;
			CanGet = false;
		}
		else if (goods.subType == Goods.DAY_GIFT)
		{
			IsBuy = !Player.player.checkDayGifyBuy(short.Parse(goods.directSid));
			CanGet = false;
		}
		else
		{
			MonthCard card = Player.player.getMonthCard(short.Parse(goods.directSid));
			IsBuy = card != null && card.isBuy;
			Days = card != null ? card.days : 0;
			CanGet = IsBuy && Days > 0;
		}
	}

	/// <summary>
	/// A day gift or the robot offer is bought once; a month card can be renewed.
	/// </summary>
	public void Buy()
	{
		if (IsBuy && goods.subType != Goods.MONTH_CARD)
		{
			return;
		}
		new StoreItemData(goods).BuyAction();
	}

	/// <summary>
	/// Claims today's award of a bought month card (2055, i16 card sid); reply 2055 adds it.
	/// </summary>
	public void GetAward()
	{
		if (!CanGet)
		{
			return;
		}
		ByteBuffer data = new ByteBuffer();
		data.writeShort(2055);
		data.writeShort(short.Parse(goods.directSid));
		GameTcpClient.Send(data);
	}
}
