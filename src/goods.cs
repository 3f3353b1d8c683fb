/*
 * Store goods from XML. productIdStr packs per-platform product ids as semicolon-separated
 * "key,id" pairs. productIds parses them lazily into a dictionary, and productId picks the id
 * whose key is the load platform and platform numbers joined by an underscore, caching it. A
 * static table maps product ids to display prices; addPrice and resetPrice fill it and getPrice
 * reads it.
 */
using UnityEngine;
using TorleVan.Net;
using TorleVan.Utils;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;

public class Goods: Sample
{
    public const int INDEX_COIN = 1;
    public const int INDEX_CCOIN = 2;
    public const int INDEX_RES = 3;
    public const int INDEX_OTHER = 4;

    public const int TYPE_UCOIN = 1;//优币
    public const int TYPE_RES = 2;//资源
    public const int TYPE_OTHER = 3;//组件

    public const int TYPE_CCOIN = 4;//XB

    public const int SUB_METAL = 1;
    public const int SUB_CRYSTAL = 2;
    public const int SUB_ENERGE = 3;

    public const int SUB_SAFE = 10;
    public const int SUB_SCV = 11;

    public const int MONTH_CARD = 14;               //月卡
    public const int DAY_GIFT = 15;                 //天天好礼
    public const int SUB_UCOIN_SCV = 17;            //用优币购买挖矿机器人

    [XmlAttribute("type")]
    public int type;

    [XmlAttribute("platform")]
    public int platform;

    [XmlAttribute("subType")]
    public int subType;//物品最小分类

    [XmlAttribute("productId")]
    public string productIdStr;   //注册在商店的ID                         

    [XmlIgnore]
    private Dictionary<string, string> _productIds = new Dictionary<string, string>();

    [XmlIgnore]
    private Dictionary<string, string> productIds
    {
        get
        {
            // A null or empty string means there are no ids, so productId stays empty.
            if (string.IsNullOrEmpty(productIdStr))
            {
                return null;
            }

            // The map is parsed only while it is empty. A string with no valid pairs leaves it
            // empty, so it is parsed again on every access.
            if (_productIds == null || _productIds.Count <= 0)
            {
                _productIds.Clear();

                string[] ids = productIdStr.Split(';');
                string[] s = null;

                if (ids != null)
                {
                    for (int i = 0, iLen = ids.Length; i < iLen; i++)
                    {
                        if (string.IsNullOrEmpty(ids[i]))
                        {
                            continue;
                        }
                        
                        // For example, "2_1,idA;3_1,idB" gives keys 2_1 and 3_1. An entry without
                        // a comma is skipped, and a repeated key keeps the last id.
                        s = ids[i].Split(',');

                        if (s.Length < 2)
                        {
                            continue;
                        }

                        if (_productIds.ContainsKey(s[0]))
                        {
                            _productIds.Remove(s[0]);
                        }
                        _productIds.Add(s[0], s[1]);
                    }
                }
            }

            return _productIds;
        }
    }

    [XmlIgnore]
    private string _productId = string.Empty;
    public string productId
    {
        get
        {
            // The result is cached only once it is non-empty, so a miss is retried on later reads.
            // When LOAD_PLATFORM_TYPE is None, no lookup happens. For example, load platform 2 and
            // platform 1 form the key 2_1.
            if (string.IsNullOrEmpty(_productId) && GameComponent.LOAD_PLATFORM_TYPE != LoadPlatformType.None && productIds != null)
            {
                string s = string.Format("{0}_{1}", (int)GameComponent.LOAD_PLATFORM_TYPE, (int)GameComponent.PLATFORM_TYPE);
                if (productIds.ContainsKey(s))
                {
                    _productId = productIds[s].Trim();
                }
            }
            return _productId;
        }
    }

    //微生钻价格
    [XmlAttribute("costValue")]
    public int costValue;

    //RMB价格
    [XmlAttribute("buyValue")]
    public float buyValue;

    //买赠数量
    [XmlAttribute("present")]
    public int present;

    //免费交易次数
    [XmlAttribute("free")]
    public int free;

    //王者产品sid
    [XmlAttribute("directSid")]
    public string directSid;

    public static Dictionary<string, string> _productPrice = new Dictionary<string, string>();

    /// <summary>
    /// Inserts or overwrites, so the last price set for an id wins.
    /// </summary>
    public static void addPrice(string productId, string price)
    {
        if (_productPrice.ContainsKey(productId))
        {
            _productPrice[productId] = price;
        }
        else
        {
            _productPrice.Add(productId, price);
        }
    }

    public static void resetPrice()
    {
        StoreManager.loadStoreState = true;
        foreach (Goods good in SampleFactory.goodsSample)
        {
            string productId = good.productId;

            if (!string.IsNullOrEmpty(productId))
            {
                // The price text is free divided by 100 with ".00" appended; for example, free 600
                // gives ¥6.00.
                double price = good.free / 100.0;
                addPrice(productId, "¥" + price + ".00");
            }
        }
        // Views are refreshed only after every price has been set.
        Store_View.refushGoodsEvent();
    }

    public static string getPrice(string productId)
    {
        // An unknown id gives an empty string instead of throwing.
        if (_productPrice.ContainsKey(productId))
        {
            return _productPrice[productId];
        }

        return string.Empty;
    }
}
