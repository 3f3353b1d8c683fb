/*
 * Holds one colonize station skin read from XML attributes: its colonize type, material, icon and
 * whether it is the free default.
 */
using System.Xml.Serialization;

public  class ColonizeSkin : Goods
{
	/// <summary>
    /// 是否是家园免费皮肤 记录下来 
	/// </summary>
    [XmlAttribute("isDefault")]
    public bool isDefault;
    [XmlAttribute("colonizeType")]
	public byte colonizeType;
	[XmlAttribute("material")]
    public string material;
    [XmlAttribute("icon")]
    public string icon;
}
