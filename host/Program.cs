// The start: does what Unity does for the game. It builds the launch scene (or the scene named on
// the command line), runs the player loop at a fixed step paced to the wall clock, and reads typed
// lines on standard input that stand in for touches:
//   <object or component>.<Method> [args]   calls that handler on a live, active object
//   wait <seconds>                          runs frames before the next line is read
//   key <KeyCode>                           taps a key (Escape is Android's back key)
//   quit                                    ends (also when standard input closes)
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        const float Step = Engine.DefaultStep;

        public static int Main(string[] args)
        {
            PlayerPrefs.StoragePath = System.Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";
            Scenes.Register();
            SceneManager.LoadScene(args.Length > 0 ? args[0] : Scenes.Launch);

            // Lines are read on a background thread and handled on the main thread between frames.
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();

            float waiting = 0;
            var clock = Stopwatch.StartNew();
            double next = 0;
            while (!Engine.QuitRequested)
            {
                Engine.Frame(Step);
                waiting -= Step;

                // Touches come between frames, once the scene has had its first frame.
                while (waiting <= 0 && !Engine.QuitRequested)
                {
                    string line;
                    if (lines.TryTake(out line))
                    {
                        waiting = Handle(line.Trim());
                    }
                    else
                    {
                        if (lines.IsCompleted)
                        {
                            Application.Quit();
                        }
                        break;
                    }
                }

                next += Step;
                int rest = (int)((next - clock.Elapsed.TotalSeconds) * 1000);
                if (rest > 0)
                {
                    Thread.Sleep(rest);
                }
            }

            Quit();
            return 0;
        }

        /// <summary>
        /// Unity's exit: Application.Quit has sent OnApplicationQuit to every live behaviour; the
        /// PlayerPrefs are written.
        /// </summary>
        static void Quit()
        {
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Handles one typed line; returns the seconds of frames to run before the next line.
        /// </summary>
        public static float Handle(string line)
        {
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return 0;
            }
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words[0] == "quit")
            {
                Application.Quit();
                return 0;
            }
            if (words[0] == "wait")
            {
                float seconds;
                if (words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    return seconds;
                }
                Console.WriteLine("usage: wait <seconds>");
                return 0;
            }
            if (words[0] == "key")
            {
                KeyCode key;
                if (words.Length == 2 && Enum.TryParse(words[1], true, out key))
                {
                    Input.SimulateKeyDown(key);
                    return 0;
                }
                Console.WriteLine("usage: key <KeyCode>");
                return 0;
            }

            int dot = words[0].LastIndexOf('.');
            if (dot <= 0)
            {
                Console.WriteLine("usage: <object or component>.<Method> [args] | wait <seconds> | key <KeyCode> | quit");
                return 0;
            }
            Call(words[0].Substring(0, dot), words[0].Substring(dot + 1), words.Skip(1).ToArray());
            return 0;
        }

        /// <summary>
        /// Finds the handler on a live, active object (by GameObject name, else by component type
        /// name) and calls it with the typed arguments converted to its parameter types.
        /// </summary>
        static void Call(string target, string method, string[] args)
        {
            foreach (Component c in Targets(target))
            {
                foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name != method || args.Length > ps.Length || ps.Skip(args.Length).Any(p => !p.IsOptional))
                    {
                        continue;
                    }
                    object[] values;
                    try
                    {
                        values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("cannot convert the arguments of " + c.GetType().Name + "." + method + ": " + e.Message);
                        return;
                    }
                    Console.WriteLine("> " + c.GetType().Name + "." + method + "(" + string.Join(", ", args) + ") on " + c.gameObject.name);
                    object result = Invoke(c, m, values);
                    if (m.ReturnType != typeof(void))
                    {
                        Console.WriteLine("= " + (result ?? "null"));
                    }
                    return;
                }
            }
            Console.WriteLine("no live, active " + target + " with a method " + method + " taking " + args.Length + " argument(s)");
        }

        static IEnumerable<Component> Targets(string name)
        {
            // A path from a live root ("Canvas/LeaderboardPopup", "Cell_4_1/White_Pawn(Clone)")
            // reaches the object a button elsewhere points at, shown or hidden.
            if (name.Contains("/"))
            {
                string[] path = name.Split('/');
                GameObject root = GameObject.Find(path[0]);
                Transform t = root != null ? root.transform : null;
                foreach (string child in path.Skip(1))
                {
                    t = t == null ? null : t.Cast<Transform>().FirstOrDefault(c => c.gameObject.name == child);
                }
                foreach (Component c in t == null ? new Component[0] : Wire.Components(t.gameObject))
                {
                    yield return c;
                }
                yield break;
            }
            foreach (Behaviour b in UnityEngine.Object.FindObjectsOfType<Behaviour>().OrderBy(x => !(x is MonoBehaviour)))
            {
                if (b.gameObject.name == name && b.gameObject.activeInHierarchy)
                {
                    yield return b;
                }
            }
            Type type = FindType(name);
            if (type != null)
            {
                foreach (UnityEngine.Object o in Wire.FindObjectsOfType(type))
                {
                    Component c = o as Component;
                    if (c != null && c.gameObject.activeInHierarchy)
                    {
                        yield return c;
                    }
                }
            }
        }

        static Type FindType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
        }

        /// <summary>
        /// A typed word as a parameter value: text, numbers, booleans, enum names, or an asset or
        /// live object by name (levels, items...).
        /// </summary>
        static object Convert(string word, Type type)
        {
            if (type == typeof(string) || type == typeof(object))
            {
                return word;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, word, true);
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                UnityEngine.Object asset = Assets.Find(word, type);
                if (asset == null)
                {
                    asset = type == typeof(GameObject) ? (UnityEngine.Object)GameObject.Find(word)
                        : typeof(Component).IsAssignableFrom(type) ? Wire.FindObjectsOfType(type).FirstOrDefault(c => ((Component)c).gameObject.name == word) : null;
                }
                if (asset == null)
                {
                    throw new ArgumentException("no " + type.Name + " named " + word);
                }
                return asset;
            }
            return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        }

        static object Invoke(object target, MethodInfo m, object[] values)
        {
            try
            {
                return m.Invoke(target, values);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("exception in " + m.DeclaringType.Name + "." + m.Name + ": " + e.InnerException);
                return null;
            }
        }
    }
}
