using System.Collections.Generic;
using UnityEngine;
using TorleVan.UI;

/// <summary>
/// The sliding warning banner (UiTag.POP_Warning). Warnings wait in a queue and each stays up for
/// showTime seconds or until tapped; the banner hides when the queue is empty.
/// </summary>
public class Banner_View : UIInterface
{
	public delegate void WarningAction();

	public float showTime = 2.5f;

	private Banner_Model model;
	private Queue<KeyValuePair<string, WarningAction>> warnings = new Queue<KeyValuePair<string, WarningAction>>();
	private float hideTime;

	void Awake()
	{
		model = new Banner_Model(this);
		initContext(model);
	}

	/// <summary>
	/// msg is a localization key or a ready text. Out of the queue, the warning replaces the one
	/// shown and drops those waiting. The same text as the last one waiting is not queued twice.
	/// </summary>
	public void pop(string msg, WarningAction action, bool inQueue)
	{
		string text = Localization.Get(msg);
		if (!inQueue)
		{
			warnings.Clear();
		}
		else if (IsShown && (warnings.Count == 0 ? model.Text == text : lastText() == text))
		{
			return;
		}
		warnings.Enqueue(new KeyValuePair<string, WarningAction>(text, action));
		if (!IsShown || !inQueue)
		{
			next();
		}
	}

	private string lastText()
	{
		string last = null;
		foreach (KeyValuePair<string, WarningAction> warning in warnings)
		{
			last = warning.Key;
		}
		return last;
	}

	/// <summary>
	/// Shows the next warning waiting, or hides the banner.
	/// </summary>
	public void next()
	{
		if (warnings.Count == 0)
		{
			model.action = null;
			if (IsShown)
			{
				hide();
			}
			return;
		}
		KeyValuePair<string, WarningAction> warning = warnings.Dequeue();
		model.Text = warning.Key;
		model.action = warning.Value;
		hideTime = Time.realtimeSinceStartup + showTime;
		if (!IsShown)
		{
			show();
		}
	}

	public override void back()
	{
		warnings.Clear();
		next();
	}

	void Update()
	{
		if (IsShown && Time.realtimeSinceStartup >= hideTime)
		{
			next();
		}
	}
}
