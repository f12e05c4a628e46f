using Unit;
using UnityEngine;
using Util;

namespace CommonEntity
{
    /// <summary>
    /// Enemy projectile. Each hit deals the bullet's damage to the unit hit as a ranged attack.
    /// </summary>
    public class EnemyBullet : BulletParent
    {
        protected override void DealDamage(Transform otherTransform)
        {
            base.DealDamage(otherTransform);
            var damagedUnit = otherTransform.GetComponent<BaseUnitController>();
            if (damagedUnit == null) return;
            DamageInfo = DamageInfo.DamageInfoConstructor(transform, EDamageSource.RangedAttack, damage);
            damagedUnit.DealDamage(DamageInfo);
            Destroy(gameObject);
        }
    }
}
