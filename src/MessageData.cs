/*
 * Bindable entry in MainScreen_Model.Messages that pairs an icon and a text with an optional tap
 * callback; removing it runs the callback, plays a sound and drops the entry from the shared list.
 */
using EZData;
using TorleVan.Net;
using TorleVan.UI;
using UnityEngine;

public class MessageData : Context
{
	public delegate void OnTapCallBack();

	public MessageData.OnTapCallBack onTapCallBack;

	private readonly Property<string> _privateIconProperty = new Property<string>();

	private readonly Property<string> _privateMsgProperty = new Property<string>();

	public Property<string> IconProperty
	{
		get
		{
			return this._privateIconProperty;
		}
	}

	public string Icon
	{
		get
		{
			return this.IconProperty.GetValue();
		}
		set
		{
			this.IconProperty.SetValue(value);
		}
	}

	public Property<string> MsgProperty
	{
		get
		{
			return this._privateMsgProperty;
		}
	}

	public string Msg
	{
		get
		{
			return this.MsgProperty.GetValue();
		}
		set
		{
			this.MsgProperty.SetValue(value);
		}
	}

	public MessageData(string icon, string msg, MessageData.OnTapCallBack callBack)
	{
		this.onTapCallBack = callBack;
		// A null or empty icon falls back to "Icon_inform", so every entry has an icon name.
		this.Icon = (string.IsNullOrEmpty(icon) ? "Icon_inform" : icon);
		this.Msg = msg;
	}

	public void Remove()
	{
		// The callback runs before the sound and before delMessage removes this instance from the
		// shared list.
		if (this.onTapCallBack != null)
		{
			this.onTapCallBack();
		}
		SoundKit.playSound("clearAll");
		MainScreen_Model.delMessage(this);
	}
}
