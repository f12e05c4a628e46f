/*
 * Runs the game without the engine's loop: it registers the three scene builders, loads scene 0,
 * then reads commands from standard input one line at a time. Each line is split into words and
 * handed to Run, which presses keys, clicks buttons or moves sliders through Host and advances one
 * or more frames. After every non-blank line, State prints a text picture of the game read back
 * from live objects and components. The loop stops when input ends or Host reports that quitting
 * was requested.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CommonEntity.Volume;
using Manager;
using Unit.Boss;
using Unit.Enemy;
using Unit.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Util;

namespace Example
{
    /// <summary>
    /// Plays the engine's part: loads the menu, then runs frames on the commands typed on standard
    /// input, one a line, and shows the game's state after each.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed once at start and again after any line that Run rejects.
        /// </summary>
        private const string Usage = "commands: key NAME[+NAME...] [FRAMES] | click NAME | slide NAME VALUE | wait FRAMES";

        public static void Main()
        {
            Scenes.Register();
            Host.Load(0);
            Console.WriteLine(Usage);
            Console.WriteLine(State());
            string line;
            // QuitRequested is tested before each read, so a quit caused by the previous command
            // ends the loop without waiting for more input.
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                // RemoveEmptyEntries stops repeated spaces from making empty words; a blank line
                // yields no words and is skipped without printing the state.
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                if (!Run(words))
                    Console.WriteLine(Usage);
                Console.WriteLine(State());
            }
        }

        /// <summary>
        /// Reads an optional frame count at index at and falls back to 1, so "key Space" runs one
        /// frame and "key Space 5" runs five.
        /// </summary>
        private static int Frames(string[] words, int at) => words.Length > at ? int.Parse(words[at]) : 1;

        private static bool Run(string[] words)
        {
            switch (words[0])
            {
                // Every name joined by "+" must parse as a KeyCode, ignoring case, before any key
                // is pressed; one bad name sends the whole line to the default case.
                case "key" when words.Length > 1 && words[1].Split('+').All(name => Enum.TryParse<KeyCode>(name, true, out _)):
                    var keys = words[1].Split('+').Select(name => Enum.Parse<KeyCode>(name, true)).ToArray();
                    // All keys go down together, are held through every frame run, and are
                    // released together, so "key A+Space 10" holds both keys for 10 frames.
                    Array.ForEach(keys, Host.Press);
                    Host.Run(Frames(words, 2));
                    Array.ForEach(keys, Host.Release);
                    return true;
                case "click" when words.Length > 1:
                    // A missing button only prints a message; one frame still runs and true is
                    // returned, so the usage text is not shown.
                    if (!Host.Click(words[1]))
                        Console.WriteLine($"no button {words[1]} is shown");
                    Host.Frame();
                    return true;
                case "slide" when words.Length > 2:
                    // The value is parsed with the invariant culture, so "0.5" is read with a dot
                    // whatever the machine's locale is.
                    if (!Host.Slide(words[1], float.Parse(words[2], CultureInfo.InvariantCulture)))
                        Console.WriteLine($"no slider {words[1]} is shown");
                    Host.Frame();
                    return true;
                case "wait" when words.Length > 1:
                    Host.Run(Frames(words, 1));
                    return true;
                // Unknown commands and commands with too few words land here; Main then prints the
                // usage text, followed by the state.
                default:
                    return false;
            }
        }

        /// <summary>The scene, panels shown, music, player, enemies and boss, as one block.</summary>
        public static string State()
        {
            var ui = GameManager.Instance.ui;
            // Looks through every public GameObject field of UIManager by reflection and lists the
            // names of those that are set and active in the hierarchy.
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
            // What a screen would show: read from the objects that the scripts drive.
            lines.Add($"camera at {Camera.main.transform.position} | HUD: HP bar {player.HP.GetComponentInChildren<Slider>().value}, " +
                      $"marks {Shown(player.Marks)} shown, {player.Marks.Count(m => m.GetComponent<Toggle>().isOn)} on");
            // Only active objects that have an EnemyController are listed; a head bar is reported
            // only when it is set and active itself, otherwise "hidden".
            foreach (var enemy in Host.Objects.Select(o => o.GetComponent<EnemyController>()).Where(e => e != null && e.gameObject.activeInHierarchy))
                lines.Add($"enemy {enemy.name} at {enemy.transform.position}: {enemy.currentState}, health {enemy.currentHealthPoint}, marks {enemy.enemyCurrentStacks} | " +
                          $"head: health bar {(enemy.healthBarUI != null && enemy.healthBarUI.activeSelf ? enemy.healthBarUI.GetComponentInChildren<Slider>().value : "hidden")}, " +
                          $"marks {(enemy.stackUI != null && enemy.stackUI.activeSelf ? Shown(enemy.Mark.Where(m => m != null).Select(m => m.gameObject)) : 0)} shown");
            foreach (var updater in Host.Objects.Select(o => o.GetComponent<EnemyStackUIUpdater>()).Where(u => u != null))
                lines.Add($"{updater.name}: {updater.stackImages.Count(i => i.enabled)} lit");
            // The boss line appears only in a scene with an object tagged Boss; its health is the
            // bar fraction times maxHealth, so 0.5 of 300 prints 150.
            var boss = GameObject.FindWithTag("Boss")?.GetComponent<Boss>();
            if (boss != null)
                lines.Add($"boss: health {boss.bossHealthBar.value * boss.maxHealth}, marks {boss._marks}, invincible {boss.invincible} | " +
                          $"boss HUD {(boss.bossHUD == null ? "gone" : boss.bossHealthBar.gameObject.activeInHierarchy ? "shown" : "hidden")}, " +
                          $"{(boss.bossHUD == null ? 0 : boss.bossMarks.Count(t => t.isOn))} marks on");
            var hint = Host.Objects.Select(o => o.GetComponent<ShowUIVolume>()).FirstOrDefault(v => v != null);
            var glow = Host.Objects.Select(o => o.GetComponent<Glow>()).FirstOrDefault(g => g != null);
            // The hint and glow line needs both components to be present in the scene.
            if (hint != null && glow != null)
                lines.Add($"hint {(hint.hint.activeSelf ? "shown" : "hidden")} | glow {(glow.glow.activeSelf ? "on" : "off")}");
            // The trailing newline, together with WriteLine's own, leaves a blank line between
            // blocks.
            return string.Join("\n", lines) + "\n";
        }

        /// <summary>
        /// Counts marks whose own active flag is set, whatever the state of their parents.
        /// </summary>
        private static int Shown(IEnumerable<GameObject> marks) => marks.Count(m => m.activeSelf);
    }
}
