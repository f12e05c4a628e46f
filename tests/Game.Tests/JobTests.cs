/*
 * Plays the game through World's helpers and asserts on the player, enemies, boss, UI, audio and
 * save state. Input comes from key presses held for a number of frames, button clicks by name, and
 * Host.Run frame runs. Each test begins where World's constructor leaves it, on scene 0's start
 * screen, so most tests first call NewGame or EnterBossFight. Sounds are checked by reading the
 * captured console text through Said(), where each sound shows as a "[sound] " line.
 * SwingAtMeleeEnemy gives several tests the same starting point: a level 1 enemy with chosen marks
 * and health, struck once.
 */
using System.Linq;
using Unit.Boss;
using Unit.Enemy;
using UnityEngine;
using Util;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// One test for each job in shared/design.md, played through the example's scenes and the host.
    /// </summary>
    public class JobTests : World
    {
        private static string Music => AudioManager.instance.musicSource.clip.name;
        /// <summary>
        /// Reads the first clip on animator layer 0, which tells the combo stage apart; it needs a
        /// clip to be playing, since indexing an empty array throws.
        /// </summary>
        private static string PlayerClip => Player.BaseUnit.animator.GetCurrentAnimatorClipInfo(0)[0].clip.name;

        /// <summary>
        /// In level 1, placing the player at x = 100 leads into scene 2 (Job20 checks the scene
        /// index), and two more frames let the boss scene come up before FindWithTag looks for the
        /// boss.
        /// </summary>
        private static Boss EnterBossFight()
        {
            NewGame();
            PlaceAt(100);
            Host.Run(2);
            return GameObject.FindWithTag("Boss").GetComponent<Boss>();
        }

        /// <summary>A new game, the player beside the melee enemy, and one swing.</summary>
        private static EnemyController SwingAtMeleeEnemy(int marks, float health = 60)
        {
            NewGame();
            var enemy = Enemy("MeleeEnemy");
            // Marks are set before the swing because the hit's damage and the exp it gives depend
            // on them, as Job06 works out.
            enemy.enemyCurrentStacks = marks;
            enemy.currentHealthPoint = health;
            // The player stands 1.5 units left of the enemy, at PlaceAt's default floor height, so
            // the swing reaches it.
            PlaceAt(enemy.transform.position.x - 1.5f);
            // Holding J for 12 frames is one swing; callers check its results straight away.
            Key(KeyCode.J, 12);
            return enemy;
        }

        [Fact]
        public void Job01_Menu()
        {
            // K on the start screen opens the main menu and plays buttonClickSound, which shows in
            // the captured output.
            Assert.True(Ui.startScreen.activeInHierarchy);
            Key(KeyCode.K);
            Assert.True(Ui.mainMenuPanel.activeInHierarchy);
            Assert.False(Ui.startScreen.activeInHierarchy);
            Assert.Contains("[sound] buttonClickSound", Said());

            Click("Settings");
            Assert.True(Ui.settingsPanel.activeInHierarchy);
            Key(KeyCode.Escape);
            Assert.False(Ui.settingsPanel.activeInHierarchy);
            Assert.True(Ui.mainMenuPanel.activeInHierarchy);
            // Credits shows creatorPanel3, and Back must return to the main menu so that StartGame
            // can be clicked.
            Click("Credits");
            Assert.True(Ui.creatorPanel3.activeInHierarchy);
            Click("Back");
            Click("StartGame");
            Assert.True(Ui.startGamePanel.activeInHierarchy);
        }

        [Fact]
        public void Job02_Volume()
        {
            Key(KeyCode.K);
            Click("Settings");
            Assert.True(Host.Slide("MasterVolume", 0.4f));
            Assert.True(Host.Slide("EffectsVolume", 0.5f));
            Assert.True(Host.Slide("MusicVolume", 0.3f));
            // Master volume goes to AudioListener.volume, while effects and music go to the
            // AudioManager's two sources.
            Assert.Equal((0.4f, 0.5f, 0.3f), (AudioListener.volume, AudioManager.instance.sfxSource.volume, AudioManager.instance.musicSource.volume));
            // The fallback of 1 would show if the music value had not been stored in PlayerPrefs.
            Assert.Equal(0.3f, PlayerPrefs.GetFloat("MusicVolume", 1));

            Click("Back");
            Click("StartGame");
            Click("NewGame");
            Key(KeyCode.Escape);
            Click("Options");
            // Each slider list holds two sliders, and after a new game and a pause both must show
            // the values set in the main menu.
            Assert.Equal(new[] { 0.4f, 0.4f }, Ui.volumeSlider.Select(s => s.value));
            Assert.Equal(new[] { 0.5f, 0.5f }, Ui.sfxVolumeSlider.Select(s => s.value));
            Assert.Equal(new[] { 0.3f, 0.3f }, Ui.musicVolumeSlider.Select(s => s.value));
        }

        [Fact]
        public void Job03_MusicForEachScene()
        {
            // The start screen plays menuMusic, level 1 plays level1Music, and reaching the boss
            // scene switches to bossBattleMusic.
            Assert.Equal("menuMusic", Music);
            NewGame();
            Assert.Equal("level1Music", Music);
            PlaceAt(100);
            Host.Run(2);
            Assert.Equal("bossBattleMusic", Music);
        }

        [Fact]
        public void Job04_NewGame()
        {
            // These values are spoiled first so that NewGame's reset can be seen: 100 health, a
            // maximum of 3 stacks and 3 stacks left.
            Player.currentHealthPoint = 10;
            Player.maxMarkStacks = 6;
            Player.PlayerRemainStacks = 0;
            NewGame();

            Assert.Equal(1, Scene);
            Assert.Equal(GameObject.FindWithTag("PlayerStart").transform.position.x, Player.transform.position.x);
            Assert.Equal((100f, 3, 3), (Player.currentHealthPoint, Player.maxMarkStacks, Player.PlayerRemainStacks));
            Assert.True(Ui.HUD.activeInHierarchy);
            Assert.False(Ui.Loading.activeInHierarchy || Ui.mainMenuCanvas.activeInHierarchy);
        }

        [Fact]
        public void Job05_Moving()
        {
            NewGame();
            // Thirty frames of D move the player to an x between 2.5 and 3.5, and the camera's x
            // matches it exactly.
            Key(KeyCode.D, 30);
            Assert.InRange(Player.transform.position.x, 2.5f, 3.5f);
            Assert.Equal(Player.transform.position.x, Camera.main.transform.position.x);

            Key(KeyCode.Space);
            Host.Run(20);
            var firstJump = Player.transform.position.y;
            // A second Space while still in the air lifts the player more than a unit above the
            // first jump's height; after 200 frames the player has landed at y 1.5.
            Key(KeyCode.Space);
            Host.Run(20);
            Assert.True(Player.transform.position.y > firstJump + 1);
            Host.Run(200);
            Assert.False(Player.nowJumping);
            Assert.Equal(1.5f, Player.transform.position.y, 2);

            var x = Player.transform.position.x;
            // With D held, two frames of LeftShift carry the player more than 3 units, but a
            // second shift straight after gains less than 0.5.
            Host.Press(KeyCode.D);
            Key(KeyCode.LeftShift, 2);
            Assert.True(Player.transform.position.x > x + 3);
            x = Player.transform.position.x;
            Key(KeyCode.LeftShift, 2);
            Host.Release(KeyCode.D);
            Assert.True(Player.transform.position.x < x + 0.5f);

            PlaceAt(100);
            Host.Run(2);
            // In the boss scene the camera stays at (0, 0, -20) instead of following the player.
            Assert.Equal(new Vector3(0, 0, -20), Camera.main.transform.position);
        }

        [Fact]
        public void Job06_MeleeCombo()
        {
            var enemy = SwingAtMeleeEnemy(2, 100);

            // The swing does 20 damage plus 10 for each of the two marks, so 100 - 20 - 2 * 10 =
            // 60; the marks are used up and the player gains 2 exp.
            Assert.Equal(100 - 20 - 2 * 10, enemy.currentHealthPoint);
            Assert.Equal(2, Player.currentExp);
            Assert.Equal(0, enemy.enemyCurrentStacks);
            Assert.Contains(Host.Objects, o => o.name == "Slash(Clone)");

            // J again after each SetBufferTrue carries the combo on; after it ends, J starts again.
            Host.Run(8);
            // J pressed 8 frames into the swing continues to Attack1, whose hit takes the enemy
            // from 60 to 30.
            Key(KeyCode.J);
            Host.Run(6);
            Assert.Equal("Attack1", PlayerClip);
            Host.Run(12);
            Assert.Equal(60 - 30, enemy.currentHealthPoint);
            Host.Run(8);
            Key(KeyCode.J);
            Host.Run(6);
            // The next J in time reaches Attack_plus, the combo's last stage here.
            Assert.Equal("Attack_plus", PlayerClip);
            Host.Run(40);
            Key(KeyCode.J);
            // After 40 idle frames the combo is over, so J starts again at Attack0.
            Assert.Equal("Attack0", PlayerClip);
        }

        [Fact]
        public void Job07_StanceSwitch()
        {
            NewGame();
            // Tab swaps to the ranged sprite and animator controller and plays ChangeState.
            Key(KeyCode.Tab);
            Assert.Equal("PlayerRanged", Player.BaseUnit.spriteRenderer.sprite.name);
            Assert.Same(Player.rangedAnimatorController, Player.BaseUnit.animator.runtimeAnimatorController);
            Assert.True(Player.BaseUnit.animator.GetCurrentAnimatorStateInfo(0).IsName("ChangeState"));

            var x = Player.transform.position.x;
            Key(KeyCode.D, 20);
            // While ChangeState plays, 20 frames of D leave x unchanged; after 20 more frames,
            // movement works again.
            Assert.Equal(x, Player.transform.position.x);
            Host.Run(20);
            Key(KeyCode.D, 10);
            Assert.True(Player.transform.position.x > x + 0.5f);
            Assert.False(Player.isMelee);
        }

        [Fact]
        public void Job08_RangedShot()
        {
            NewGame();
            var enemy = Enemy("MeleeEnemy");
            PlaceAt(enemy.transform.position.x - 5);
            // Tab is held 40 frames so that the stance change ends before the shot is fired from 5
            // units away.
            Key(KeyCode.Tab, 40);
            Key(KeyCode.J, 40);
            // One shot does 15 damage (60 to 45), adds a mark to the enemy and spends one of the
            // player's 3 stacks.
            Assert.Equal(60 - 15, enemy.currentHealthPoint);
            Assert.Equal(1, enemy.enemyCurrentStacks);
            Assert.Equal(2, Player.PlayerRemainStacks);

            Key(KeyCode.A);
            Key(KeyCode.J, 12);
            // A tap of A turns the player left. Single also requires that the first bullet is gone
            // by now, and the new bullet's x falls over 5 frames.
            var bullet = Host.Objects.Single(o => o.name == "PlayerBullet(Clone)").transform;
            var x = bullet.position.x;
            Host.Run(5);
            Assert.True(bullet.position.x < x);
        }

        [Fact]
        public void Job09_LevelUp()
        {
            // Three marks consumed by one swing raise the maximum from 3 to 4, light four HUD
            // marks and play levelUpSound.
            SwingAtMeleeEnemy(3);

            Assert.Equal(4, Player.maxMarkStacks);
            Assert.Equal(4, Player.Marks.Count(m => m.activeSelf));
            Assert.Contains("[sound] levelUpSound", Said());
        }

        [Fact]
        public void Job10_Enemies()
        {
            NewGame();
            var enemy = Enemy("MeleeEnemy");
            var home = enemy.transform.position.x;
            var wandered = 0f;
            // Over 600 frames, with the player far away, the enemy stays Idle, yet its greatest
            // distance from its start passes 0.2.
            for (var frame = 0; frame < 600; frame++)
            {
                Host.Frame();
                wandered = System.Math.Max(wandered, System.Math.Abs(enemy.transform.position.x - home));
            }
            Assert.Equal(State.Idle, enemy.currentState);
            Assert.True(wandered > 0.2f);

            // The ranged enemy would see the player there when the guard has wandered right.
            Object.Destroy(Enemy("RangedEnemy").gameObject);
            // With the player 4 units to its right, the enemy leaves Idle within 120 frames, and
            // its first hit, within 300 frames, costs 10 health in Engage.
            PlaceAt(enemy.transform.position.x + 4);
            for (var frame = 0; frame < 120 && enemy.currentState == State.Idle; frame++)
                Host.Frame();
            Assert.NotEqual(State.Idle, enemy.currentState);
            for (var frame = 0; frame < 300 && Player.currentHealthPoint == 100; frame++)
                Host.Frame();
            Assert.Equal(State.Engage, enemy.currentState);
            Assert.Equal(90, Player.currentHealthPoint);

            // After a ranged hit and two marks, one frame shows the health bar, the stack UI and
            // exactly two mark icons.
            enemy.DealDamage(Hit(EDamageSource.RangedAttack, 10));
            enemy.enemyCurrentStacks = 2;
            Host.Frame();
            Assert.True(enemy.healthBarUI.activeSelf && enemy.stackUI.activeSelf);
            Assert.Equal(2, enemy.Mark.Count(m => m.gameObject.activeSelf));
        }

        [Fact]
        public void Job11_EnemyDrops()
        {
            // Five health falls to the swing's 20 damage, and the kill drops one SpriteMark orb;
            // stacks are zeroed afterwards so that picking up the orb shows as 1.
            var enemy = SwingAtMeleeEnemy(0, 5);
            Player.PlayerRemainStacks = 0;

            Assert.Equal(State.Death, enemy.currentState);
            Assert.Single(Host.Objects, o => o.name == "SpriteMark(Clone)");
            Host.Run(300);
            Assert.DoesNotContain(Host.Objects, o => o.name == "SpriteMark(Clone)");
            Assert.Equal(1, Player.PlayerRemainStacks);
        }

        [Fact]
        public void Job12_Devour()
        {
            var enemy = SwingAtMeleeEnemy(0, 5);
            Player.PlayerRemainStacks = 0;

            // K devours the corpse; Unity's overloaded == reports the destroyed enemy as null, and
            // the cooldown clears within 200 frames.
            Key(KeyCode.K);
            Assert.True(enemy == null);
            Assert.Equal(1, Player.PlayerRemainStacks);
            Assert.True(Player.nowDevourCooldown);
            Host.Run(200);
            Assert.False(Player.nowDevourCooldown);
        }

        [Fact]
        public void Job13_SavePoint()
        {
            NewGame();
            // Reaching x = 5 in level 1 writes a save with scene 1 and save point 1 into the
            // test's working folder.
            PlaceAt(5);
            var save = FileStreamWithJson.Load(@".\save");
            Assert.Equal((1, 1), (save.Scene, save.SavePoint));
        }

        [Fact]
        public void Job14_Continue()
        {
            Key(KeyCode.K);
            Click("StartGame");
            // With no save yet, Continue is accepted but shows no loading screen.
            Click("Continue");
            Assert.False(Ui.Loading.activeInHierarchy);
            Click("NewGame");
            Host.Run(2);
            // The player moved to x = 60 is restored there by Continue after death and the main
            // menu, with full health and 3 stacks.
            PlaceAt(60);
            DieAndWaitForTheButtons();
            Click("MainMenu");
            Host.Run(2);
            Click("StartGame");
            Click("Continue");
            Host.Run(2);

            Assert.Equal(1, Scene);
            Assert.Equal(60, Player.transform.position.x, 1);
            Assert.True(Player.isAlive);
            Assert.Equal((100f, 3), (Player.currentHealthPoint, Player.PlayerRemainStacks));
            Assert.True(Ui.HUD.activeInHierarchy);
        }

        [Fact]
        public void Job15_Pause()
        {
            NewGame();
            // Escape pauses: timeScale is 0 and held D moves nothing.
            Key(KeyCode.Escape);
            Assert.True(Ui.pausePanel.activeInHierarchy);
            Assert.Equal(0, Time.timeScale);
            var x = Player.transform.position.x;
            Key(KeyCode.D, 10);
            Assert.Equal(x, Player.transform.position.x);

            Click("Options");
            Assert.True(Host.Slide("MusicVolume", 0.2f));
            // Music volume changes right away from the pause menu's options.
            Assert.Equal(0.2f, AudioManager.instance.musicSource.volume);
            Click("Close");
            Click("PauseCredits");
            Assert.True(Ui.creatorPanel.activeInHierarchy);
            Click("CloseCredits");
            Click("Resume");
            Assert.False(Ui.pausePanel.activeInHierarchy);
            Assert.Equal(1, Time.timeScale);
        }

        [Fact]
        public void Job16_DeathAndRetry()
        {
            NewGame();
            PlaceAt(5);
            Player.DealDamage(Hit(EDamageSource.MeleeAttack, 1000));
            Host.Frame();
            Assert.True(Ui.deathPanel.activeInHierarchy);
            // Retry cannot be clicked right after death; after 180 frames it can, and it revives
            // the player at the x = 5 save point.
            Assert.False(Host.Click("Retry"));
            Host.Run(180);
            Click("Retry");
            Host.Run(2);

            Assert.True(Player.isAlive);
            Assert.Equal(5, Player.transform.position.x, 1);
            Assert.False(Ui.deathPanel.activeInHierarchy);
        }

        [Fact]
        public void Job17_HealPotion()
        {
            NewGame();
            Player.currentHealthPoint = 50;
            // The potion at x = 14 heals 30, from 50 to 80.
            PlaceAt(14);
            Assert.Equal(80, Player.currentHealthPoint);
        }

        [Fact]
        public void Job18_HintArea()
        {
            NewGame();
            var hint = Host.Objects.Single(o => o.name == "Hint");
            PlaceAt(10);
            // The hint is shown while the player is at x = 10 and hidden again at x = 0.
            Assert.True(hint.activeSelf);
            PlaceAt(0);
            Assert.False(hint.activeSelf);
        }

        [Fact]
        public void Job19_OneWayPlatform()
        {
            NewGame();
            PlaceAt(20);
            Key(KeyCode.Space);
            Host.Run(150);
            // Jumping at x = 20 passes up through the platform and lands on it at about y 6.1.
            Assert.Equal(6.1f, Player.transform.position.y, 1);
        }

        [Fact]
        public void Job20_BossEntry()
        {
            EnterBossFight();
            Assert.Equal(2, Scene);
            Assert.Equal(GameObject.FindWithTag("PlayerStart").transform.position.x, Player.transform.position.x);
        }

        [Fact]
        public void Job21_BossFight()
        {
            var boss = EnterBossFight();
            Assert.True(boss.bossHealthBar.gameObject.activeInHierarchy);
            Host.Run(600);
            var attacks = Said().Split('\n').Where(l => l.StartsWith("[sound] Lighting")).ToArray();
            // Text before the first comma names the sound; the first three lightning attacks go
            // ball, strike, ball.
            Assert.Equal(new[] { "[sound] LightingBallSound", "[sound] LightingSound", "[sound] LightingBallSound" }, attacks.Select(a => a.Split(',')[0]).Take(3));

            // After 200 damage, three minions appear and the boss is invincible until all are
            // killed and 200 frames pass.
            boss.TakeDamage(200);
            Host.Run(2);
            var minions = Host.Objects.Where(o => o.name == "Minion(Clone)").Select(o => o.GetComponent<EnemyController>()).ToList();
            Assert.Equal(3, minions.Count);
            Assert.True(boss.invincible);
            minions.ForEach(m => m.DealDamage(Hit(EDamageSource.RangedAttack, 100)));
            Host.Run(200);
            Assert.False(boss.invincible);

            // The idle timer is set to _idleTime, and only output after beforeTheKill is read, so
            // the final 100 damage gives one death sound and no lightning.
            boss._idleTimer = boss._idleTime;
            var beforeTheKill = Said().Length;
            boss.TakeDamage(100);
            Host.Run(100);
            var afterTheKill = Said().Substring(beforeTheKill).Split('\n');
            Assert.Single(afterTheKill, l => l.StartsWith("[sound] BossDeathSound"));
            Assert.DoesNotContain(afterTheKill, l => l.StartsWith("[sound] Lighting"));
            Assert.True(Manager.GameManager.Instance.isFinished);
            Assert.True(Ui.creatorPanel2.activeInHierarchy);
        }

        [Fact]
        public void Job22_FinishVolume()
        {
            EnterBossFight();
            // In the boss scene, the point (14, -1.5) shows the credits panel and stops time.
            PlaceAt(14, -1.5f);
            Assert.True(Ui.creatorPanel.activeInHierarchy);
            Assert.Equal(0, Time.timeScale);
        }

        [Fact]
        public void Job23_QuitFromTheMenu()
        {
            Key(KeyCode.K);
            Click("Quit");
            // Quit only sets Host.QuitRequested.
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void Job24_GlobalObjectsKeptAcrossScenes()
        {
            var gameManager = Manager.GameManager.Instance;
            var player = Player;
            NewGame();
            // The same player object survives NewGame, and returning to scene 0 keeps the
            // GameManager and adds no second global, player or AudioManager.
            Assert.Same(player, Player);
            Key(KeyCode.Escape);
            Click("MainMenu");
            Host.Run(2);

            Assert.Equal(0, Scene);
            Assert.Same(gameManager, Manager.GameManager.Instance);
            Assert.Single(GameObject.FindGameObjectsWithTag("Global"));
            Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
            Assert.Single(Host.Objects, o => o.GetComponent<AudioManager>() != null);
        }

        [Fact]
        public void Job25_Glow()
        {
            NewGame();
            var light = Host.Objects.Single(o => o.name == "Light");
            var shown = light.activeSelf;
            Host.Run(32);
            // The Light object's active state flips within 32 frames.
            Assert.NotEqual(shown, light.activeSelf);
        }
    }
}
