/*
 * Gives the player's bullet its damage rule, which the base class calls from its trigger handling.
 * Against a Boss it skips invincible bosses and picks ranged or plain damage by whether the
 * shooter could spend a stack. Against other units it scales damage by the target's marks and
 * deals it as a ranged DamageInfo. Every hit that lands spawns slash and destroys the bullet.
 */
using System.Collections;
using Manager;
using Util;

namespace CommonEntity
{
    using UnityEngine;
    using Unit;
    using Unit.Boss;

    public class PlayerBullet: BulletParent
    {
        public GameObject slash;
        protected override void DealDamage(Transform otherTransform)
        {
            base.DealDamage(otherTransform);
            // source must be set when the bullet is spawned, because the Boss branch uses attacker
            // without a null check.
            var attacker = source.GetComponent<BaseUnitController>();
            var bossTarget = otherTransform.GetComponent<Boss>();
            if (bossTarget != null)
            {
                if (bossTarget.invincible)
                {
                    return;
                }
                // When MinusStacks returns true, TakeDamageRanged is used; otherwise TakeDamage
                // is.
                if (attacker.MinusStacks())
                {
                    bossTarget.TakeDamageRanged(damage);
                    Instantiate(slash, bossTarget.transform.position, bossTarget.transform.rotation);
                    Destroy(gameObject);
                }
                else
                {
                    Instantiate(slash, bossTarget.transform.position, bossTarget.transform.rotation);
                    bossTarget.TakeDamage(damage);
                    Destroy(gameObject);
                }
                
                return;
            }
            var damagedUnit = otherTransform.GetComponent<BaseUnitController>();
            if (damagedUnit == null || attacker == null) return;
            // Example: 2 stacks on the target and markDamageCoefficient 0.5 give 1 + 2 × 0.5 = 2,
            // so damage 10 deals 20.
            var coefficient = 1 + damagedUnit.enemyCurrentStacks * attacker.markDamageCoefficient;
            DamageInfo =
                DamageInfo.DamageInfoConstructor(source, EDamageSource.RangedAttack, damage * coefficient);
            damagedUnit.DealDamage(DamageInfo);
            
            // Stack Count.
            if (attacker.MinusStacks())
            {
                // Spending a stack marks the target, which raises the coefficient for later hits
                // on it.
                damagedUnit.CurrentStacksMask++;
            }
            Instantiate(slash, damagedUnit.transform.position, damagedUnit.transform.rotation);
            Destroy(gameObject);
        }
    }
}
