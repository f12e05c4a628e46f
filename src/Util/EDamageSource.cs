/*
 * Names where a piece of damage came from, such as melee or falling.
 */
namespace Util
{
    public enum EDamageSource
    {
        MeleeAttack,
        RangedAttack,
        DevourAttack,
        Projectile,
        Buff,
        FallDown,
        Environment,
    }
}
