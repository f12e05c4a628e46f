using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Manager;
using Unit.Boss;
using Unit.Enemy;
using Unit.Player;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>
    /// Plays the engine's part: loads the menu, then runs frames on the commands typed on standard
    /// input, one a line, and shows the game's state after each.
    /// </summary>
    public static class Program
    {
        private const string Usage = "commands: key NAME [FRAMES] | click NAME | slide NAME VALUE | wait FRAMES";

        public static void Main()
        {
            Scenes.Register();
            Host.Load(0);
            Console.WriteLine(Usage);
            Console.WriteLine(State());
            string line;
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                if (!Run(words))
                    Console.WriteLine(Usage);
                Console.WriteLine(State());
            }
        }

        private static int Frames(string[] words, int at) => words.Length > at ? int.Parse(words[at]) : 1;

        private static bool Run(string[] words)
        {
            switch (words[0])
            {
                case "key" when words.Length > 1 && Enum.TryParse<KeyCode>(words[1], true, out var key):
                    Host.Press(key);
                    Host.Run(Frames(words, 2));
                    Host.Release(key);
                    return true;
                case "click" when words.Length > 1:
                    if (!Host.Click(words[1]))
                        Console.WriteLine($"no button {words[1]} is shown");
                    Host.Frame();
                    return true;
                case "slide" when words.Length > 2:
                    if (!Host.Slide(words[1], float.Parse(words[2], CultureInfo.InvariantCulture)))
                        Console.WriteLine($"no slider {words[1]} is shown");
                    Host.Frame();
                    return true;
                case "wait" when words.Length > 1:
                    Host.Run(Frames(words, 1));
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>The scene, panels shown, music, player, enemies and boss, as one block.</summary>
        public static string State()
        {
            var ui = GameManager.Instance.ui;
            var panels = typeof(UIManager).GetFields().Where(f => f.FieldType == typeof(GameObject))
                .Select(f => (GameObject)f.GetValue(ui)).Where(p => p != null && p.activeInHierarchy).Select(p => p.name);
            var lines = new List<string>
            {
                $"scene {SceneManager.GetActiveScene().buildIndex} | time x{Time.timeScale} | panels: {string.Join(", ", panels)} | music: {AudioManager.instance.musicSource.clip?.name}",
            };

            var player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
            lines.Add($"player at {player.transform.position}: health {player.currentHealthPoint}/{player.maxHealthPoint}, " +
                      $"stacks {player.PlayerRemainStacks} of {player.maxMarkStacks}, EXP {player.currentExp} of {player.needExp}, " +
                      $"{(player.isMelee ? "melee" : "ranged")}, {(player.isAlive ? "alive" : "dead")}");
            foreach (var enemy in Host.Objects.Select(o => o.GetComponent<EnemyController>()).Where(e => e != null && e.gameObject.activeInHierarchy))
                lines.Add($"enemy {enemy.name} at {enemy.transform.position}: {enemy.currentState}, health {enemy.currentHealthPoint}, marks {enemy.enemyCurrentStacks}");
            var boss = GameObject.FindWithTag("Boss")?.GetComponent<Boss>();
            if (boss != null)
                lines.Add($"boss: health {boss.bossHealthBar.value * boss.maxHealth}, marks {boss._marks}, invincible {boss.invincible}");
            return string.Join("\n", lines) + "\n";
        }
    }
}
