/*
 * Shows an alliance planet on the galaxy map with name labels and an optional attack marker, and
 * defines MapUnit, the per-planet record read from a network message. planetPropertyBind finds the
 * name labels once. updatePlanetProperty then fills them from a MapUnit, but only while the
 * floating UI is visible. setTag swaps the marker and its numbered arrow, and clearTag removes
 * both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TorleVan.Utils;

public class CorpsPlanetBehaviour : MonoBehaviour
{
    [HideInInspector]
    public DUIAdapter property;

    private UILabel corpsName;
    private UILabel masterName;


    private byte tagState;
    private GameObject _tag;

    public Transform _tagArrow;

    public Transform _IndexLabel;
    #region unity
    // Use this for initialization
    void Start()
    {

    }
    public void planetPropertyBind(DUIAdapter adapter)
    {
        if (adapter == null)
        {
            return;
        }
        this.property = adapter.GetComponent<DUIAdapter>();

        corpsName = adapter.uiObj.FindChild("name").GetComponent<UILabel>();

        masterName = adapter.uiObj.FindChild("masterName").GetComponent<UILabel>();
    }


    // Update is called once per frame
    void Update()
    {
    }

    #endregion


    /// <summary>
    /// A state equal to tagState returns early. Any other state first destroys the old marker and
    /// arrow, and only state 1 creates new ones, so other values just clear them.
    /// </summary>
    public void setTag(byte state,int index)
    {
        if (state == this.tagState)
        {
            return;
        }
        this.tagState = state;
        
        if (this._tag != null)
        {
            Destroy(this._tag);
        }

        if (this._tagArrow != null)
        {
            Destroy(this._tagArrow.gameObject);
        }
        if(state == 1)
        {
            this._tag = ResourcesLoader.loadInstance("AttackMark");
            this._tag.transform.parent = transform;
            this._tag.transform.localPosition = Vector3.zero;               
            // The arrow is loaded without a parent; its first child label shows index, so 3 shows
            // "3".
            this._tagArrow = ResourcesLoader.loadInstance("atkTag").transform;
            this._tagArrow.hideFlags = HideFlags.None;
            var label = this._tagArrow.GetComponentInChildren<UILabel>();
           this._IndexLabel = label.transform;
            label.text = index.ToString();
        }
    }

    /// <summary>
    /// Also resets tagState, so a later setTag with state 1 shows the marker again.
    /// </summary>
    public void clearTag()
    {
        this.tagState = 0;
        if (this._tag != null)
        {
            Destroy(this._tag);
        }
        
        if (this._tagArrow != null)
        {
            Destroy(this._tagArrow.gameObject);
        }
    }

    /// <summary>
    /// Labels are updated only while the UI is visible. The master label joins the master alliance
    /// name and the localized "alliance" word with a hyphen.
    /// </summary>
    public void updatePlanetProperty(MapUnit unit)
    {
        if (this.property != null && this.property.IsVisiable)
        {
            if (corpsName != null)
            {
                corpsName.text =unit.corpsName;
            }

            if (this.masterName != null)
            {
                masterName.text = unit.masterCorpsName + "-" + Localization.Get("alliance");
            }
        }
    }

}

/// <summary>
/// One map entry per alliance planet: its identity, master and parent alliance, coordinates, the
/// base sample looked up by corpsBaseSid, and its members keyed by user name. myCorpsUnit is a
/// shared static reference.
/// </summary>
public class MapUnit
{
    public static MapUnit myCorpsUnit;

    public string corpsIcon;
    public int corpsColor;
    public string corpsID;
    public string corpsName;
    public string masterCorpsID;
    public string masterCorpsName;
    public float corpsPoints;
    public string parentCorpsID;
    public short x;
    public short y;
    public short z;
    public byte level;

    public short corpsBaseSid;
    public string nebulaType;
    public bool isVisiable;
    public CorpsBase corpsPlanet;
    public Dictionary<string, CorpsData> corpsMembers = new Dictionary<string, CorpsData>();
    /// <summary>
    /// Converts the short coordinates to a Vector3 with no scaling.
    /// </summary>
    public Vector3 getLocalPosition()
    {
        return new Vector3(x, y, z);
    }
    public void clearCorpsData()
    {
        corpsMembers.Clear();
    }
    public bool isAllianceCorpsLeader()
    {
        if (string.IsNullOrEmpty(this.masterCorpsID))
        {
            return false;
        }
        else
        {
            return Player.player.corps.isLeader() && this.masterCorpsID.Equals(Player.player.CorpsId);
        }
    }

    /// <summary>
    /// A repeated user name replaces the earlier entry, so each member appears only once.
    /// </summary>
    public void addCorpsData(CorpsData data)
    {
        if (corpsMembers.ContainsKey(data.userName))
        {
            corpsMembers[data.userName] = data;
        }
        else
        {
            corpsMembers.Add(data.userName, data);
        }
    }

    /// <summary>
    /// Fields are read in the sender's fixed order, and the base sample is looked up right after
    /// its sid is read. The icon byte indexes Corps.CorpsIcons, and z is read as a single byte.
    /// </summary>
    public static MapUnit bytesReadMapUnit(TorleVan.Net.ByteBuffer data)
    {
        MapUnit unit = new MapUnit();

        unit.level = data.readByte_();
        unit.corpsPoints = data.readFloat();
        unit.corpsBaseSid = data.readShort();

        unit.corpsPlanet = (SampleFactory.corpsBaseSample.getInstance(unit.corpsBaseSid) as CorpsBase);
        unit.nebulaType = data.readUTF(false);
        unit.corpsID = data.readUTF(false);
        unit.corpsName = data.readUTF(false);
        unit.masterCorpsID = data.readUTF(false);
        unit.parentCorpsID = data.readUTF(false);
        unit.masterCorpsName = data.readUTF(false);
        unit.corpsIcon = Corps.CorpsIcons[data.readByte_()];
        unit.corpsColor = data.readInt();
        unit.x = data.readShort();
        unit.y = data.readShort();
        unit.z = data.readByte_();
        unit.isVisiable = data.readBool();

        return unit;
    }
}
