using System;
using System.IO;
using System.Linq;
using Example;
using Manager;
using Unit.Enemy;
using Unit.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Util;
using Xunit;

// The engine stand-in keeps static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Each test starts the game afresh in its own working folder (where the save and PlayerPrefs
    /// go), with what the stand-in writes caught in Output.
    /// </summary>
    public abstract class World : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory("game-tests-").FullName;
        private readonly string _before = Directory.GetCurrentDirectory();
        private readonly TextWriter _console = Console.Out;
        protected readonly StringWriter Output = new StringWriter();

        protected World()
        {
            Host.Reset();
            Directory.SetCurrentDirectory(_folder);
            Console.SetOut(Output);
            Scenes.Register();
            Host.Load(0);
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            Directory.SetCurrentDirectory(_before);
            Directory.Delete(_folder, true);
        }

        protected static PlayerController Player => GameObject.FindWithTag("Player").GetComponent<PlayerController>();
        protected static UIManager Ui => GameManager.Instance.ui;
        protected static int Scene => SceneManager.GetActiveScene().buildIndex;

        protected static DamageInfo Hit(EDamageSource source, float damage) =>
            DamageInfo.DamageInfoConstructor(Player.transform, source, damage);

        protected static EnemyController Enemy(string name) =>
            Host.Objects.Where(o => o.name == name).Select(o => o.GetComponent<EnemyController>()).First(e => e != null);

        protected static void Key(KeyCode key, int frames = 1)
        {
            Host.Press(key);
            Host.Run(frames);
            Host.Release(key);
        }

        protected static void Click(string button) => Assert.True(Host.Click(button), button + " is not shown");

        /// <summary>Start screen, main menu, start game, new game: level 1 with the player at PlayerStart.</summary>
        protected static void NewGame()
        {
            Key(KeyCode.K);
            Click("StartGame");
            Click("NewGame");
            Host.Run(2);
        }

        /// <summary>A deadly hit, then the wait until the death panel's buttons show.</summary>
        protected static void DieAndWaitForTheButtons()
        {
            Player.DealDamage(Hit(EDamageSource.MeleeAttack, 1000));
            Host.Run(180);
        }

        /// <summary>Places the player, by default standing on the floor of level 1, and runs two frames.</summary>
        protected static void PlaceAt(float x, float y = 1.5f)
        {
            Player.transform.position = new Vector3(x, y, 0);
            Host.Run(2);
        }

        protected string Said() => Output.ToString();
    }
}
