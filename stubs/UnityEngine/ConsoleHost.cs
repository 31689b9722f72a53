// Stand-in for the phone's touch screen: reads console commands (one a line) and plays them on the engine loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class ConsoleHost
    {
        public static Func<IEnumerable<string>> ScreenExtra;

        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }
                if (parts[0] == "quit")
                {
                    break;
                }
                try
                {
                    Execute(parts, line, output);
                }
                catch (FormatException)
                {
                    output.WriteLine("error: bad command: " + line.Trim());
                }
                catch (IndexOutOfRangeException)
                {
                    output.WriteLine("error: bad command: " + line.Trim());
                }
                output.Flush();
            }
            Engine.Quit();
            output.Flush();
        }

        static void Execute(string[] parts, string line, TextWriter output)
        {
            switch (parts[0])
            {
                case "wait":
                    Engine.Run(Number(parts[1]));
                    break;
                case "tap":
                    // "tap NAME N" taps the Nth of several active buttons that share a name (copies made at run time).
                    var button = Shown<Button>().Where(c => c.gameObject.name == parts[1]).Skip(parts.Length > 2 ? (int)Number(parts[2]) - 1 : 0).FirstOrDefault();
                    if (button == null)
                    {
                        output.WriteLine("error: no active button " + parts[1]);
                        break;
                    }
                    // The button's pointer handlers are called directly, with no raycast, so its
                    // position on screen and any UI covering it make no difference, unlike a real
                    // tap routed through Unity's EventSystem.
                    var e = new PointerEventData();
                    button.OnPointerDown(e);
                    button.OnPointerUp(e);
                    button.OnPointerClick(e);
                    Engine.Step();
                    break;
                case "type":
                    var field = Active<InputField>(parts[1]);
                    if (field == null)
                    {
                        output.WriteLine("error: no active input " + parts[1]);
                        break;
                    }
                    var rest = line.Trim().Substring(parts[0].Length).TrimStart();
                    field.text = rest.Substring(parts[1].Length).TrimStart();
                    field.onEndEdit.Invoke(field.text);
                    Engine.Step();
                    break;
                case "swipe":
                    var mid = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
                    var delta = new Vector3(Number(parts[1]), Number(parts[2]), 0f);
                    var frames = Math.Max(1, (int)Math.Ceiling(Number(parts[3]) / Engine.FrameTime - 1e-4));
                    Input.SetMousePosition(mid);
                    Input.SetMouseButton(true);
                    Engine.Step();
                    for (int i = 1; i <= frames; i++)
                    {
                        Input.SetMousePosition(mid + delta * ((float)i / frames));
                        Engine.Step();
                    }
                    break;
                case "release":
                    Input.SetMouseButton(false);
                    Engine.Step();
                    break;
                case "key":
                    if (!Enum.TryParse(parts[1], true, out KeyCode key))
                    {
                        output.WriteLine("error: no key " + parts[1]);
                        break;
                    }
                    Input.PressKey(key);
                    Engine.Step();
                    break;
                case "screen":
                    foreach (var extra in ScreenExtra?.Invoke() ?? Enumerable.Empty<string>())
                    {
                        output.WriteLine(extra);
                    }
                    foreach (var t in Shown<Text>())
                    {
                        output.WriteLine("text " + t.gameObject.name + ": " + OneLine(t.text));
                    }
                    foreach (var b in Shown<Button>().Where(b => b.interactable))
                    {
                        output.WriteLine("button " + b.gameObject.name);
                    }
                    foreach (var f in Shown<InputField>())
                    {
                        output.WriteLine("input " + f.gameObject.name + ": " + OneLine(f.text));
                    }
                    break;
                case "suspend":
                    Engine.Pause(true);
                    Engine.Step();
                    break;
                case "resume":
                    Engine.Pause(false);
                    Engine.Step();
                    break;
                default:
                    output.WriteLine("error: unknown command " + parts[0]);
                    break;
            }
        }

        static IEnumerable<T> Shown<T>() where T : Behaviour
        {
            return Engine.FindAll<T>().Where(c => c.isActiveAndEnabled);
        }

        static T Active<T>(string name) where T : Behaviour
        {
            return Shown<T>().FirstOrDefault(c => c.gameObject.name == name);
        }

        static float Number(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        static string OneLine(string s)
        {
            return (s ?? "").Replace("\r", "").Replace("\n", " ");
        }
    }
}
