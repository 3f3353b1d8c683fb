// Stand-in for NGUI's UIGrid and UITable: nothing is drawn, so laying out the children places nothing;
// the sort hook and the reposition requests are kept as the game sets them.
using System;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public Comparison<Transform> onCustomSort;

	public void Reposition() { }
}

public class UITable : UIWidgetContainer
{
	public bool repositionNow;

	public void Reposition() { repositionNow = false; }

	void LateUpdate() { if (repositionNow) Reposition(); }
}
