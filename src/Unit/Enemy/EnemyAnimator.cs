/*
 * Declares the enemy animator as a BaseUnitAnimator subclass with no added members.
 */
using UnityEngine;

namespace Unit.Enemy
{
    public class EnemyAnimator : BaseUnitAnimator
    {
    }
}
