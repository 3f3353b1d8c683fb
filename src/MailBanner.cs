/*
 * Wraps one Mail as a bindable list row holding its sender, title, read flag, coin count and a
 * remaining-time string. Rows sort by leftTime in ascending order. ReadMail copies the mail into
 * GameSetting_Model's static detail properties and marks both the row and the mail as read. It
 * then recomputes the shared unread flag and notifies the server.
 */
using System;
using EZData;
using TorleVan.Net;
using TorleVan.UI;

public class MailBanner : Context, IComparable<MailBanner>
{
	/// <summary>
	/// The wrapped mail, kept for sorting and for reading its contents and uid.
	/// </summary>
	private Mail mail;

	private readonly Property<string> __SenderProperty = new Property<string>();
	public Property<string> SenderProperty
	{
		get { return __SenderProperty; }
	}
	public string Sender
	{
		get { return SenderProperty.GetValue(); }
		set { SenderProperty.SetValue( value ); }
	}

	private readonly Property<string> __SendTimeProperty = new Property<string>();
	public Property<string> SendTimeProperty
	{
		get { return __SendTimeProperty; }
	}
	public string SendTime
	{
		get { return SendTimeProperty.GetValue(); }
		set { SendTimeProperty.SetValue( value ); }
	}

	private readonly Property<string> __TitleProperty = new Property<string>();
	public Property<string> TitleProperty
	{
		get { return __TitleProperty; }
	}
	public string Title
	{
		get { return TitleProperty.GetValue(); }
		set { TitleProperty.SetValue( value ); }
	}

	private readonly Property<bool> __IsReadProperty = new Property<bool>();
	public Property<bool> IsReadProperty
	{
		get { return __IsReadProperty; }
	}
	public bool IsRead
	{
		get { return IsReadProperty.GetValue(); }
		set { IsReadProperty.SetValue( value ); }
	}

	private readonly Property<int> __CoinCountProperty = new Property<int>();
	public Property<int> CoinCountProperty
	{
		get { return __CoinCountProperty; }
	}
	public int CoinCount
	{
		get { return CoinCountProperty.GetValue(); }
		set { CoinCountProperty.SetValue( value ); }
	}

	public MailBanner( Mail mail )
	{
		this.mail = mail;
		IsRead = mail.isRead;
		Sender = mail.sender;
		Title = mail.title;
		// SendTime is formatted once, at construction. Nothing in this class refreshes it as
		// leftTime changes.
		SendTime = Player.getRemainTime( mail.leftTime );
		CoinCount = mail.coinCount;
	}

	/// <summary>
	/// Less remaining time sorts first. Equal leftTime values compare as 0.
	/// </summary>
	public int CompareTo( MailBanner other )
	{
		if( mail.leftTime < other.mail.leftTime )
		{
			return -1;
		}
		if( mail.leftTime > other.mail.leftTime )
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Both IsRead and mail.isRead are set, so ClearMail, which checks the banner, agrees with a
	/// refreshMails rebuild, which checks the mail. The request holds a short header, a byte and
	/// the mail uid as an int, and it is sent on every call, even for mail that was already read.
	/// </summary>
	public void ReadMail()
	{
		GameSetting_Model.Title = Title;
		GameSetting_Model.Content = Localization.Get( mail.contents );
		GameSetting_Model.CoinCount = CoinCount;
		GameSetting_Model.ShowMail = true;
		IsRead = true;
		mail.isRead = true;
		GameSetting_Model.refreshNewMailState();
		ByteBuffer bb = new ByteBuffer();
		bb.writeShort( 3005 );
		bb.writeByte_( 1 );
		bb.writeInt( mail.uid );
		GameTcpClient.Send( bb );
	}
}
