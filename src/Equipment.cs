/*
 * Equipment whose only state of its own is a short level, written after the base fields.
 */
using UnityEngine;
using TorleVan.Net;
using System.Xml.Serialization;
using System;

[Serializable]
public class Equipment: Sample
{

    private short level;

    public Equipment()
	{
   
	}



    public void apply(Ship ship)
    {

    }

    public override void bytesWrite(ByteBuffer data)
    {
        base.bytesWrite(data);
        data.writeShort(this.level);


    }

    public override Sample bytesRead(ByteBuffer data)
    {
        // Reads only the level; the base read is not called.
        this.level = data.readShort();
        return this;
    }
}
