/*
 * Mission definition from XML, with progress values read from the network.
 */
using UnityEngine;
using TorleVan.Net;
using System.Xml.Serialization;

public class Mission : Sample
{
    public enum MissionState
    {
        notFinish,//未开始
        finished//完成了
    }



    [XmlAttribute("type")]
    public byte type;

    [XmlAttribute("level")]
    public int level;

    [XmlAttribute("info")]
    public string info;

    [XmlAttribute("preAchSid")]
    public int preAchSid;

    [XmlAttribute("exp")]
    public int exp;

    [XmlAttribute("coin")]
    public int coin;

    [XmlAttribute("metal")]
    public int metal;

    [XmlAttribute("crystal")]
    public int crystal;

    [XmlAttribute("needValue")]
    public int needValue;

    [XmlIgnore]
    public int value;

    [XmlIgnore]
    public bool canRefresh;

    [XmlIgnore]
    public byte resType;

    public MissionState State
    {
        get
        {
            // A mission with needValue 0 or less always counts as finished. Otherwise, value 3 of
            // needValue 5 is notFinish and value 5 is finished.
            return this.needValue > 0 && this.value < this.needValue ? MissionState.notFinish : MissionState.finished;
        }

    }

    /// <summary>
    /// Only the refresh flag, the resource type and the progress value come from the buffer.
    /// </summary>
    public override Sample bytesRead(ByteBuffer data)
    {
        this.canRefresh = data.readBool();
        this.resType = data.readByte_();
        this.value = data.readInt();

        return this;
    }
}
