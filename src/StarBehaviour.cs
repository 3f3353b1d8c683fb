/*
 * Star is a serializable record of a star's name, sid, world position and uniform scale.
 * StarBehaviour drives one star on the star map. Awake reads sid from the GameObject name and
 * takes a FieldStar from a sample factory, and Start swaps in the player's own copy and subscribes
 * to refresh events. BindStarState attaches a UI widget and marks the star ready. selectStar makes
 * it the one selected star and flies the map camera to it. While the star is visible, coroutines
 * fade its labels with camera distance and update its countdown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 名字 	x 	y 	z 	r
/// </summary>
[Serializable]
public class Star
{
    public string name;
    public short sid;
    public float x = 0.0f;
    public float y = 0.0f;
    public float z = 0.0f;
    public float r = 1.0f;
    public void initTransform(Transform starObject)
    {
        x = starObject.transform.position.x;
        y = starObject.transform.position.y;
        z = starObject.transform.position.z;
        // Only the x scale is stored; getScale restores it on all three axes.
        r = starObject.transform.localScale.x;
    }

    public Vector3 getPosition()
    {
        return new Vector3(x, y, z);
    }

    public Vector3 getScale()
    {
        return new Vector3(r, r, r);
    }

}
/// <summary>
/// 星系插件
/// </summary>
public class StarBehaviour : SGT_MonoBehaviour
{
    const float maxDis = 2000f;
    /// <summary>
    /// This is shared by every star and holds the sid of the last selected star.
    /// </summary>
    public static short currentSid = 0;
    [HideInInspector]
    public short sid;
    public FieldStar starContext;
    public int energy;
    public Transform center;
    public Transform[] linkStars;
    [HideInInspector]
    public DUIAdapter starState;
    private UIButton starButton;
    private UIToggle toggle;
    public GameObject TagReoccupy;
    [HideInInspector]
    public UILabel starName;
    public UILabel time;
    public UIProgressBar level;
    private bool inited = false;
    /// <summary>
    /// This is shared by every star, so selecting one star unchecks the toggle of the previous one.
    /// </summary>
    private static UIToggle lastSelect;

    int fontSize = 38;

    void Awake()
    {
        // The object name must be a number in short range, such as "12".
        sid = short.Parse(gameObject.name);
        starContext = SampleFactory.fieldStarSample.getInstance(sid) as FieldStar;
        // This runs on the sample copy, before Start may replace it with the player's data.
        starContext.initPrevStars();
    }

    void Start()
    {
        if (Player.player != null && Player.player.fieldStars.ContainsKey(sid))
        {
            starContext = Player.player.fieldStars[sid];
            HandleFieldStarRefresh(starContext);
        }

        // Subscribes only when a player is loaded, like the check above.
        if (Player.player != null)
        {
            // The handler filters by sid, so every star can subscribe to the same player event.
            Player.player.fieldStarRefresh += HandleFieldStarRefresh;
        }
    }

    IEnumerator refreshTimeLabel()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.0f);
            // The label is updated once per second while an event exists and is not over. time
            // must already be bound.
            if (starContext != null && starContext.refreshEvent != null && !starContext.refreshEvent.isOver())
            {
                if (!time.gameObject.activeSelf)
                {
                    time.gameObject.SetActive(true);
                }
                // The cast drops fractional seconds before formatting.
                time.text = Player.getRemainTime((int)starContext.refreshEvent.RemainTime);
            }
            else
            {
                time.gameObject.SetActive(false);
            }
        }
    }


    void HandleFieldStarRefresh(FieldStar fstar)
    {
        if (fstar != null && fstar.sid == sid)
        {
            TagReoccupy.SetActive(starContext.reoccupy);
            starContext = fstar;

            if (level != null)
            {
                // A score of 3 fills the bar, and a score of 2 gives about 0.67.
                level.value = starContext.score / 3.0f;
            }
            initLink();
            //更新内容
            if (starContext != null && level != null)
            {
                level.value = starContext.score / 3.0f;
            }
        }

    }

    public void BindStarState(DUIAdapter adapter)
    {

        starState = adapter;
        starButton = adapter.uiObj.GetComponent<UIButton>();
        // All of these child names must exist under the widget.
        TagReoccupy = adapter.uiObj.FindChild("TagReoccupy");
        toggle = adapter.uiObj.FindChild("selectBox").GetComponent<UIToggle>();
        starName = adapter.uiObj.FindChild("name").GetComponent<UILabel>();
        time = adapter.uiObj.FindChild("time").GetComponent<UILabel>();
        // The label's original size is kept as the full-size baseline for the distance fade.
        fontSize = starName.fontSize;
        level = adapter.uiObj.FindChild("level").GetComponent<UIProgressBar>();

        if (starContext != null)
        {
            starName.text = Localization.Get(starContext.name);
            if (starContext.refreshEvent != null)
            {
                time.gameObject.SetActive(true);
                time.text = Player.getRemainTime((int)starContext.refreshEvent.RemainTime);
            }
            else
            {
                time.gameObject.SetActive(false);
            }
            level.value = starContext.score / 3.0f;
            TagReoccupy.SetActive(starContext.reoccupy);
        }
        EventDelegate.Add(starButton.onClick, selectStar);
        // refreshLabel loops only once this is true.
        inited = true;
    }
    void selectStar()
    {
        currentSid = sid;
        if (lastSelect != null)
        {
            lastSelect.value = false;
        }
        SoundKit.playSound("pve_select");

        lastSelect = toggle;

        lastSelect.value = true;
        // The selected star is shown fully opaque; refreshLabel skips fading while its toggle is
        // on.
        level.alpha = starName.alpha = 1.0f;
        Vector2 screen = new Vector2(starState.uiObj.transform.position.x, starState.uiObj.transform.position.y);
        StarMap_Model.CurrentStar = starContext;
        StarMapBehaviour.starmapCamera.FlyTo(transform.position);

    }
    [ExecuteInEditMode]
    void initLink()
    {
        if (Player.player == null)
        {
            return;
        }
        if (Player.player.fieldStars.ContainsKey(sid))
        {
            FieldStar fstar = Player.player.fieldStars[sid];
            TagReoccupy.SetActive(fstar.reoccupy);
            // Links are drawn only for stars that are not marked reoccupy. Each call adds only the
            // link objects that are still missing.
            if (!fstar.reoccupy && linkStars != null)
            {
                foreach (Transform endStar in linkStars)
                {
                    // Each link object is named after its end star, so finding a child by that
                    // name shows the link already exists.
                    if (endStar == null || transform.Find(endStar.name) != null)
                    {
                        continue;
                    }

                    GameObject linkObject = ResourcesLoader.loadInstance("link");
                    linkObject.name = endStar.name;
                    linkObject.transform.parent = transform;
                    LineRenderer line = linkObject.GetComponent<LineRenderer>();
                    // The line ends are fixed when the link is created.
                    line.SetPosition(0, transform.position);
                    line.SetPosition(1, endStar.position);
                }
            }
        }
    }

    void OnBecameVisible()
    {
        // Both coroutines restart on each visibility change; OnBecameInvisible stops them
        // together.
        StartCoroutine(refreshLabel());
        StartCoroutine(refreshTimeLabel());
    }

    void OnBecameInvisible()
    {
        StopAllCoroutines();
    }


    IEnumerator refreshLabel()
    {
        // If the star becomes visible before BindStarState, this loop never runs and must wait for
        // the next visibility change.
        while (StarMapBehaviour.starmapCamera != null && inited)
        {
            yield return new WaitForSeconds(0.1f);

            float dis = Mathf.Abs(StarMapBehaviour.starmapCamera.transform.DistanceTo(transform.position));
            if (!toggle.value)
            {
                // Fades with distance: at 500 units the alpha is 0.75. Beyond 2000 it stays at
                // zero.
                level.alpha = starName.alpha = Mathf.Clamp01((maxDis - dis) / maxDis);

                // The font shrinks with alpha: an alpha of 0.5 with a base of 38 gives 19.
                starName.fontSize = (int)(fontSize * level.alpha);
            }

        }

    }
}
