/*
 * Checks the damage, healing, stack and experience rules on the player and enemies, and the save
 * file's round trip, through World's helpers and the Host.
 */
using System.Linq;
using Unit.Enemy;
using UnityEngine;
using Util;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The rules of BaseUnitController and PlayerController, and the save file.
    /// </summary>
    public class UnitRulesTests : World
    {
        [Fact]
        public void InvincibleOrDeadUnitTakesNoDamage()
        {
            NewGame();
            var enemy = Enemy("MeleeEnemy");
            // An invincible enemy keeps its 60 health, and so does one marked not alive.
            enemy.invincible = true;
            enemy.DealDamage(Hit(EDamageSource.MeleeAttack, 30));
            Assert.Equal(60, enemy.currentHealthPoint);

            enemy.invincible = false;
            enemy.isAlive = false;
            enemy.DealDamage(Hit(EDamageSource.MeleeAttack, 30));
            Assert.Equal(60, enemy.currentHealthPoint);
        }

        [Fact]
        public void EnemyKilledByAHitDiesWithThatHitsSource()
        {
            NewGame();
            var melee = Enemy("MeleeEnemy");
            var ranged = Enemy("RangedEnemy");
            // The ranged enemy's two marks decide its orb count below.
            ranged.enemyCurrentStacks = 2;

            melee.DealDamage(Hit(EDamageSource.MeleeAttack, 100));
            ranged.DealDamage(Hit(EDamageSource.RangedAttack, 100));

            Assert.Equal(State.Death, melee.currentState);
            Assert.False(melee.isAlive);
            // A dead enemy's collider becomes a trigger and its body kinematic.
            Assert.True(melee.BaseUnit.collider2d.isTrigger);
            Assert.Equal(RigidbodyType2D.Kinematic, melee.BaseUnit.rigidBody.bodyType);
            // A melee kill leaves the corpse to devour and one orb; a ranged one an orb per mark plus one.
            Assert.Equal(new[] { melee.gameObject }, Player.devourTriggerEnter);
            Assert.DoesNotContain(ranged.gameObject, Player.devourTriggerEnter);
            // The melee kill drops 1 orb and the ranged kill 2 + 1, for 4 in all.
            Assert.Equal(1 + 3, Host.Objects.Count(o => o.name == "SpriteMark(Clone)"));
        }

        [Fact]
        public void HealingStopsAtTheMaximum()
        {
            Player.currentHealthPoint = 50;
            // 50 + 30 gives 80, and a second 30 is capped at 100.
            Player.DealHealing(30);
            Assert.Equal(80, Player.currentHealthPoint);
            Player.DealHealing(30);
            Assert.Equal(100, Player.currentHealthPoint);
        }

        [Fact]
        public void StacksAreSpentOnlyWhenLeftAndAddedUpToTheMaximum()
        {
            Player.PlayerRemainStacks = 1;
            // MinusStacks returns true when it spends a stack and false at 0, leaving 0;
            // AddStacks(5) from 0 stops at maxMarkStacks.
            Assert.True(Player.MinusStacks());
            Assert.False(Player.MinusStacks());
            Assert.Equal(0, Player.PlayerRemainStacks);

            Player.AddStacks(5);
            Assert.Equal(Player.maxMarkStacks, Player.PlayerRemainStacks);
        }

        [Fact]
        public void ExpRaisesTheStackMaximumAndStopsAtSeven()
        {
            NewGame();
            Player.currentExp = 4;
            // Four exp and one frame raise the maximum to 4 and leave exp 1, needExp 5 and
            // levelInterval 3.
            Host.Frame();
            Assert.Equal((4, 1, 5, 3), (Player.maxMarkStacks, Player.currentExp, Player.needExp, Player.levelInterval));

            Player.currentExp = 1000;
            // With 1000 exp the maximum stops at 7 and needExp is 0, and a further frame changes
            // neither.
            Host.Frame();
            Assert.Equal(7, Player.maxMarkStacks);
            Assert.Equal(0, Player.needExp);
            Host.Frame();
            Assert.Equal(7, Player.maxMarkStacks);
            Assert.Equal(7, Player.Marks.Count(m => m.activeSelf));

            // A new game puts the maximum back to 3, and the HUD shows 3 marks again.
            Manager.GameManager.Instance.resetPlayer();
            Host.Frame();
            Assert.Equal(3, Player.Marks.Count(m => m.activeSelf));
        }

        [Fact]
        public void SaveIsReadBackWholeAndAMissingOneIsNull()
        {
            // Load returns null while no save file exists.
            Assert.Null(FileStreamWithJson.Load("./save"));

            FileStreamWithJson.Save("./save", new SaveObj(4000.25, 1, 2, 5, 3, 9, 4));
            var (time, scene, savePoint, marks, exp, needExp, interval) = FileStreamWithJson.Load("./save");

            Assert.Equal((4000.25, 1, 2, 5, 3, 9, 4), (time, scene, savePoint, marks, exp, needExp, interval));
            // The saved values come back in the order given, and GetTime reads the first one
            // alone.
            Assert.Equal(4000.25, FileStreamWithJson.GetTime("./save"));
        }
    }
}
