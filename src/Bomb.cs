/*
 * A Building subtype with no fields or behavior of its own.
 */
using System.Xml.Serialization;



/// <summary>
/// 炸弹
/// </summary>
public class Bomb : Building
{
	public Bomb()
    {
    }
}
