using System.Linq;
using Manager;
using Unit.Boss;
using Unit.Enemy;
using UnityEngine;
using Util;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Rules and error paths that the jobs rest on: retry, pause, the boss's marks and the enemy AI.
    /// </summary>
    public class GameRulesTests : World
    {
        [Fact]
        public void RetryWithNoSaveGoesBackToTheMenu()
        {
            NewGame();
            DieAndWaitForTheButtons();
            Click("Retry");
            Host.Run(2);

            Assert.Equal(0, Scene);
            Assert.True(Ui.mainMenuCanvas.activeInHierarchy);
            Assert.False(Ui.deathPanel.activeInHierarchy);
            Assert.False(Ui.Loading.activeInHierarchy);
        }

        [Fact]
        public void ANewGameAfterADeathStartsWithTheLivingPlayer()
        {
            NewGame();
            DieAndWaitForTheButtons();
            Click("MainMenu");
            Host.Run(2);
            Click("StartGame");
            Click("NewGame");
            Host.Run(2);
            Key(KeyCode.D, 30);

            Assert.True(Player.isAlive);
            Assert.True(Player.transform.position.x > 2);
        }

        [Fact]
        public void PauseIsRefusedOnceTheGameIsFinished()
        {
            NewGame();
            GameManager.Instance.Cong();
            Key(KeyCode.Escape);
            Assert.False(GameManager.Instance.GetIsPaused());
            Assert.Equal(1, Time.timeScale);
        }

        [Fact]
        public void BossMarksGrowWithStackedShotsAndMeleeTurnsThemIntoDamageAndExp()
        {
            NewGame();
            PlaceAt(100);
            Host.Run(2);
            var boss = GameObject.FindWithTag("Boss").GetComponent<Boss>();
            float Health() => boss.bossHealthBar.value * boss.maxHealth;
            Player.PlayerRemainStacks = 2;
            PlaceAt(2, -1.5f);
            Key(KeyCode.Tab, 40);

            // Two shots with stacks mark the boss; the second takes 20% more per mark.
            Key(KeyCode.J, 50);
            Key(KeyCode.J, 50);
            Assert.Equal(2, boss._marks);
            Assert.Equal(300 - 15 - 18, Health(), 2);
            // Without stacks a shot marks nothing, but the marks still raise its damage.
            Key(KeyCode.J, 50);
            Assert.Equal(2, boss._marks);
            Assert.Equal(267 - 21, Health(), 2);

            Key(KeyCode.Tab, 40);
            PlaceAt(5.5f, -1.5f);
            Key(KeyCode.J, 12);
            Assert.Equal(0, boss._marks);
            Assert.Equal(246 - 20 - 2 * 50, Health(), 2);
            Assert.Equal(2, Player.currentExp);
        }

        [Fact]
        public void EnemyGivesUpALongChaseAndGoesHome()
        {
            NewGame();
            var enemy = Enemy("MeleeEnemy");
            var home = enemy.transform.position.x;
            for (var frame = 0; frame < 600 && enemy.HateTarget != null; frame++)
            {
                Player.transform.position = new Vector3(enemy.transform.position.x + 4, 1.5f, 0);
                Host.Frame();
            }
            Assert.Null(enemy.HateTarget);
            Assert.True(enemy.invincible);

            PlaceAt(0);
            for (var frame = 0; frame < 600 && enemy.currentState != State.Idle; frame++)
                Host.Frame();
            Assert.Equal(State.Idle, enemy.currentState);
            Assert.False(enemy.invincible);
            Assert.InRange(enemy.transform.position.x, home - 0.1f, home + 0.1f);
        }

        [Fact]
        public void ChasingEnemyJumpsOverGroundInTheWay()
        {
            NewGame();
            var enemy = Enemy("MeleeEnemy");
            enemy.transform.position = new Vector3(34, 1, 0);
            PlaceAt(28.5f);
            var highest = 0f;
            for (var frame = 0; frame < 240; frame++)
            {
                Host.Frame();
                highest = System.Math.Max(highest, enemy.transform.position.y);
            }
            Assert.True(highest > 2);
            Assert.True(enemy.transform.position.x < 30);
        }

        [Fact]
        public void RangedEnemyShootsTowardsThePlayer()
        {
            NewGame();
            var enemy = Enemy("RangedEnemy");
            PlaceAt(enemy.transform.position.x - 5);
            for (var frame = 0; frame < 300 && !Host.Objects.Any(o => o.name == "RangedEnemyBullet(Clone)"); frame++)
                Host.Frame();
            var bullet = Host.Objects.Single(o => o.name == "RangedEnemyBullet(Clone)").transform;
            var x = bullet.position.x;
            Host.Run(5);
            Assert.True(bullet.position.x < x);

            // The shot reaches the player and takes the bullet's damage.
            Host.Run(60);
            Assert.True(bullet == null);
            Assert.Equal(100 - 10, Player.currentHealthPoint);
        }
    }
}
