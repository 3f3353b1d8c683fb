/*
 * Holds Sample templates under an objects XML root and keeps them both in insertion order and
 * keyed by sid. Add initializes each template before storing it, and Combine routes another
 * collection through Add. Callers read a template by position or sid, or use getInstance to get a
 * clone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System;

[XmlRoot("objects")]
public class SampleContext<T> : IEnumerable, ICollection where T : Sample
{

    /// <summary>
    /// Serves sid lookups, while SampleList keeps insertion order for indexing, Count and
    /// enumeration.
    /// </summary>
    private Dictionary<short, Sample> SampleMap = new Dictionary<short, Sample>();
    private ArrayList SampleList = new ArrayList();

    public T this[int index]
    {
        get
        {
            return (T)this.SampleList[index];
        }
    }

    public Sample get(short sid)
    {
        if (!SampleMap.ContainsKey(sid)) return null;
        return this.SampleMap[sid];
    }

    public Sample getInstance(short sid)
    {
        if (!SampleMap.ContainsKey(sid)) return null;       
        return (Sample)this.SampleMap[sid].Clone();
    }

    public void CopyTo(Array array, int index)
    {
        SampleList.CopyTo(array, index);
    }

    public int Count
    {
        get { return SampleList.Count; }
    }

    public bool IsSynchronized
    {
        get { return false; }
    }

    public object SyncRoot
    {
        get { return this; }
    }

    public IEnumerator GetEnumerator()
    {
        return SampleList.GetEnumerator();
    }

    /// <summary>
    /// If init throws or the sid is already present, the error is logged and swallowed. A duplicate
    /// sid still stays in SampleList, so Count includes it while lookup returns the first entry.
    /// </summary>
    public void Add(T sample)
    {
        try
        {
            sample.init();
            SampleList.Add(sample);
            SampleMap.Add(sample.sid, (Sample)sample);
        }
        catch (Exception ex)
        {
            Debug.LogWarning("Sample add err:" + sample.GetType().ToString() + "," + sample.sid + ",err=" + ex);
        }
    }
    /// <summary>
    /// 合并列表
    /// </summary>
    /// <param name="other"></param>
    public void Combine(ICollection other)
    {
        if (other == null)
        {
            Debug.LogError("ICollection is null");
            return;
        }
        // Each element is cast to T, so an element of another Sample type throws here instead of
        // being logged by Add.
        foreach (Sample a in other)
        {
            Add((T)a);
        }
    }
}
