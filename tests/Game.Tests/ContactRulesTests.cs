using CommonEntity;
using Unit.Boss;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Script rules that rest on the stand-in's contacts and animation events.
    /// </summary>
    public class ContactRulesTests : World
    {
        [Fact]
        public void PlayerBulletFliesAtItsTurnAndIsGoneAfterMaxRange()
        {
            NewGame();
            var bullet = Object.Instantiate(Player.BaseUnit.bullet, new Vector3(0, 20, 0), Quaternion.identity);
            var maxRange = bullet.GetComponent<PlayerBullet>().maxRange;
            var reached = 0f;
            for (var frame = 0; frame < 300 && bullet; frame++)
            {
                reached = bullet.transform.position.x;
                Host.Frame();
            }

            Assert.True(bullet == null);
            Assert.InRange(reached, maxRange - 0.5f, maxRange + 0.5f);

            var turnedUp = Object.Instantiate(Player.BaseUnit.bullet, new Vector3(0, 20, 0), Quaternion.Euler(0, 0, 90));
            Host.Run(30);
            Assert.Equal(0, turnedUp.transform.position.x, 1);
            Assert.True(turnedUp.transform.position.y > 23);
        }

        [Fact]
        public void EnemyThatLeavesTheMeleeZoneIsNotHitByTheNextSwing()
        {
            NewGame();
            var enemy = Enemy("MeleeEnemy");
            PlaceAt(enemy.transform.position.x - 1.5f);
            Assert.Contains(enemy.gameObject, Player.meleeTriggerEnter);

            enemy.transform.position += new Vector3(10, 0, 0);
            Host.Frame();
            Assert.DoesNotContain(enemy.gameObject, Player.meleeTriggerEnter);
            Key(KeyCode.J, 30);
            Assert.Equal(60, enemy.currentHealthPoint);
        }

        [Fact]
        public void LightningPillarHitsOnlyAUnitStillInsideWhenItStrikes()
        {
            NewGame();
            PlaceAt(100);
            Host.Run(2);
            var boss = GameObject.FindWithTag("Boss");
            boss.SetActive(false);
            var pillar = boss.GetComponent<Boss>().lightningPillarPrefab;

            Object.Instantiate(pillar, Player.transform.position, Quaternion.identity);
            Host.Run(10);
            Player.transform.position += new Vector3(5, 0, 0);
            Host.Run(60);
            Assert.Equal(100, Player.currentHealthPoint);

            Object.Instantiate(pillar, Player.transform.position, Quaternion.identity);
            Host.Run(60);
            Assert.Equal(80, Player.currentHealthPoint);
            Assert.Empty(Host.Objects.FindAll(o => o.name == "LightningPillar(Clone)"));
        }
    }
}
