/*
 * Drives one scene from text commands and prints its state. Start must run before any command: it
 * registers the scenes, resets Engine, loads the scene by build index, then steps a zero-length
 * frame and a FrameTime frame. Run applies each input command through Input and then steps one
 * frame. The click, wait and show commands are composed differently and return early.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using JalroNex.Game.Resources;
using JalroNex.Game.World;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

namespace JalroNex.Example
{
    /// <summary>The engine's part: loads a scene, feeds it the typed input a frame at a time and prints what it shows.</summary>
    public static class Host
    {
        public const float FrameTime = 1f / 60f;

        public static void Start(int scene)
        {
            Scenes.Register();
            Engine.Reset();
            SceneManager.LoadScene(scene);
            Engine.Frame(0f);
            Engine.Frame(FrameTime);
        }

        /// <summary>Runs one command; returns what it prints.</summary>
        public static string Run(string command)
        {
            var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Parses in the invariant culture, so decimals always use a dot. A missing word throws
            // IndexOutOfRangeException, and text that is not a number throws FormatException.
            float Number(int index) => float.Parse(words[index], System.Globalization.CultureInfo.InvariantCulture);
            // A blank or all-space line splits to no words, so FirstOrDefault gives null and
            // nothing happens, not even a frame.
            switch (words.FirstOrDefault())
            {
                case null:
                    return "";
                case "mouse":
                    Input.mousePosition = new Vector3(Number(1), Number(2), 0f);
                    break;
                case "press":
                case "release":
                    // The button index is the number truncated, so "press 1.9" sets button 1.
                    Input.SetMouseButton((int)Number(1), words[0] == "press");
                    break;
                case "click":
                    // Three nested Runs, so a click spans three frames: the move, the press and
                    // the release each get their own frame.
                    Run($"mouse {words[1]} {words[2]}");
                    Run("press 0");
                    return Run("release 0");
                case "key":
                    // Key names must match KeyCode exactly, case included; an unknown name throws
                    // ArgumentException.
                    Input.PressKey(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "scroll":
                    Input.Scroll(Number(1));
                    break;
                case "wait":
                    // Seconds become whole frames by rounding: wait 0.5 gives 30 frames, while
                    // wait 0.005 gives 0.3, which rounds to none. No extra frame follows.
                    for (var i = 0; i < (int)Math.Round(Number(1) / FrameTime); i++) Engine.Frame(FrameTime);
                    return "";
                case "show":
                    return Show();
                default:
                    // Unknown commands advance no frame.
                    return "unknown command: " + command;
            }
            // Only mouse, press, release, key and scroll reach this shared frame step.
            Engine.Frame(FrameTime);
            return "";
        }

        public static string Show()
        {
            var text = new StringBuilder();
            text.AppendLine($"scene {SceneManager.GetActiveScene().buildIndex} · {(DayNightCycle.Instance ? DayNightCycle.WorldTime : "-")} · time scale {Time.timeScale}");
            if (ResourceManager.Instance)
                text.AppendLine("resources: " + string.Join(", ", ResourceManager.Instance.Resources.Select(r => $"{r.Key.Name} {r.Value}")));
            text.AppendLine($"cursor: {Cursor.current?.name ?? "-"}");
            foreach (var (rect, texture) in GUI.drawn) text.AppendLine($"gui: {texture.name ?? "texture"} {rect}");
            foreach (var root in Engine.Roots) Show(text, root, 0);
            return text.ToString().TrimEnd();
        }

        private static void Show(StringBuilder text, GameObject gameObject, int depth)
        {
            // Uses activeSelf, so an inactive object hides its whole subtree, such as the panels
            // built inactive.
            if (!gameObject.activeSelf) return;
            var indent = new string(' ', depth * 2);
            var scale = gameObject.transform.localScale;
            // Scale is shown only when x or y is not 1; z is never compared.
            text.AppendLine($"{indent}{gameObject.name} {gameObject.transform.position}{(scale.x == 1f && scale.y == 1f ? "" : " scale " + scale)}");
            // Skips the first component, which in Unity is always the Transform, whose position is
            // already on the line above.
            foreach (var component in gameObject.GetComponents<Component>().Skip(1))
                text.AppendLine($"{indent}  - {component.GetType().Name}{Describe(component)}");
            for (var i = 0; i < gameObject.transform.childCount; i++)
                Show(text, gameObject.transform.GetChild(i).gameObject, depth + 1);
        }

        /// <summary>
        /// Arms are tried in order and the first match wins. The last named arm covers only
        /// behaviours whose namespace starts with JalroNex, and anything else adds nothing.
        /// </summary>
        private static string Describe(Component component) => component switch
        {
            Camera camera => $" size {camera.orthographicSize:0.##}",
            SpriteRenderer renderer => $" {renderer.sprite?.name ?? "-"} {renderer.color} {(renderer.enabled ? "on" : "off")}",
            Image image => $" {image.sprite?.name ?? "-"} {image.color} {(image.enabled ? "on" : "off")}",
            TMP_Text label => $" \"{label.text}\"",
            Tilemap tilemap => " " + string.Join(", ", tilemap.tiles.Select(t => $"({t.Key.Item1}, {t.Key.Item2}) {t.Value.name}")),
            Animator animator => $" speed {animator.speed:0.##} " + string.Join(" ", animator.parameters.Select(p => $"{p.Key}={p.Value}")),
            AudioSource source => source.playCount == 0 ? "" : $" played {source.lastPlayed?.name} ({source.playCount} in all)",
            ParticleSystem particles => $" played {particles.playCount}",
            MonoBehaviour behaviour when behaviour.GetType().Namespace?.StartsWith("JalroNex") == true => Properties(behaviour),
            _ => ""
        };

        /// <summary>
        /// Lists public properties declared on the type itself, instance or static, of primitive,
        /// enum or string type only; static getters run with a null target. A DayNightCycle, for
        /// one, prints WorldTime=Day, while its Instance property is left out.
        /// </summary>
        private static string Properties(object behaviour) => string.Concat(behaviour.GetType()
            .GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly)
            .Where(p => p.PropertyType.IsPrimitive || p.PropertyType.IsEnum || p.PropertyType == typeof(string))
            .Select(p => $" {p.Name}={p.GetValue(p.GetMethod.IsStatic ? null : behaviour)}"));
    }
}
