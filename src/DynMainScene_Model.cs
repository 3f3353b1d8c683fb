/*
 * Exposes two static bindable flags for the main scene. IsColonize is true only when a player
 * exists and has a station in the DEFEND_HOME state, and is recomputed at construction and on
 * every show. NeedCollect is declared and exposed here but never set by this model.
 */
using UnityEngine;
using EZData;
using TorleVan.UI;

public class DynMainScene_Model : UIModel
{
	private static readonly Property<bool> _privateNeedCollectProperty = new Property<bool>();

	private static readonly Property<bool> _privateIsColonizeProperty = new Property<bool>();

	private DynMainScene_View view;
	
	public static Property<bool> NeedCollectProperty
	{
		get { return _privateNeedCollectProperty; }
	}
	
	public static bool NeedCollect
	{
		get { return NeedCollectProperty.GetValue(); }
		set { NeedCollectProperty.SetValue(value); }
	}

	public static Property<bool> IsColonizeProperty
	{
		get { return _privateIsColonizeProperty; }
	}
	
	public static bool IsColonize
	{
		get { return IsColonizeProperty.GetValue(); }
		set { IsColonizeProperty.SetValue(value); }
	}

	public DynMainScene_Model(DynMainScene_View view)
	{
		this.view = view;
		refreshIsColonize ();
	}

	/// <summary>
	/// 刷新判断是否拥有殖民站
	/// </summary>
	private void refreshIsColonize()
	{
		// A missing player yields false instead of reaching the station lookup.
		IsColonize = Player.player != null && Player.player.getColonizeStationByState(ColonizeStation.State.DEFEND_HOME) != null;
	}

	public override void show()
	{
		refreshIsColonize ();
		base.show();
	}
}
