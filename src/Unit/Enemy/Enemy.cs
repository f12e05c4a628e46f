/*
 * Declares the enemy unit as a BaseUnit subclass with no added members.
 */
using UnityEngine;

namespace Unit.Enemy
{
    public class Enemy : BaseUnit
    {
    }
}
