/*
 * Timed weapon effect types that units treat specially. BUFF_TYPE1_BEAT is the shackle effect
 * (WeaponEffect.EffectType.SHACKLE), whose timed part turrets do not take.
 */
namespace TorleVan.Combat.Buff
{
    public class Buff
    {
        public const byte BUFF_TYPE1_BEAT = 1;
    }
}
