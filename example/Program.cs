// The example host: does the engine's part. Loads MainMenu, then plays the game from typed commands, one a line.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        // Invariant culture makes float.Parse and the printed numbers use a dot on any machine;
        // under a comma-decimal locale, "aim 1.5 2" would otherwise fail as wrong arguments.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        bool quit = false;
        // Once the quitting event fires, the loop below stops before it reads another command.
        Application.quitting += () => quit = true;
        if (args.Length > 0)
        {
            // An optional first argument seeds Random so that a run can be repeated. A non-numeric
            // seed throws here, outside Execute's catch, and ends the program.
            UnityEngine.Random.InitState(int.Parse(args[0]));
        }
        // Scene builders must be registered before Engine.Start looks up MainMenu by name.
        Scenes.Register();
        Engine.Start("MainMenu");
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            // Blank lines and lines starting with # are skipped, so a command file can carry
            // comments.
            if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
            {
                Console.WriteLine(Execute(line));
            }
        }
    }

    // Runs one command; returns the status line, or one error line.
    public static string Execute(string line)
    {
        // Runs of spaces give no empty words. Called with a blank line, words is empty, and
        // words[0] throws IndexOutOfRangeException, which the catch turns into a wrong-arguments
        // error.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "key":
                    if (!Enum.TryParse(words[1], out KeyCode key) || key == KeyCode.None)
                    {
                        return "error: no key " + words[1];
                    }
                    // The key is held for the given number of frames (default 1), then released,
                    // so "key Space 3" holds it for three frames and leaves it up afterwards.
                    Input.SetKey(key, true);
                    Engine.Run(words.Length > 2 ? int.Parse(words[2]) : 1);
                    Input.SetKey(key, false);
                    break;
                case "aim":
                    // The world point is turned into screen coordinates, so game code that
                    // converts Input.mousePosition back through the camera gets x, y. Every scene
                    // in Scenes builds a camera tagged MainCamera.
                    Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0f));
                    break;
                case "attack":
                    Input.SetMouseButton(true);
                    Engine.Run(words.Length > 1 ? int.Parse(words[1]) : 1);
                    Input.SetMouseButton(false);
                    break;
                case "click":
                    // GameObject.Find sees only active objects, so a button inside an inactive
                    // panel is reported as missing.
                    Button button = GameObject.Find(words[1])?.GetComponent<Button>();
                    if (button == null)
                    {
                        return "error: no active button " + words[1];
                    }
                    // A button that is not interactable is not invoked, but a frame still runs and
                    // the status line is still returned.
                    if (button.interactable)
                    {
                        button.onClick.Invoke();
                    }
                    // One frame lets a scene load requested by the click take effect, because
                    // LoadScene waits for the end of the frame.
                    Engine.Run(1);
                    break;
                case "wait":
                    Engine.Run(int.Parse(words[1]));
                    break;
                case "inspect":
                    // Every active object with the name is printed, so several clones sharing one
                    // name each appear.
                    Transform[] found = UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsSortMode.None)
                        .Where(t => t.name == words[1]).ToArray();
                    if (found.Length == 0)
                    {
                        return "error: no active object " + words[1];
                    }
                    foreach (Transform transform in found)
                    {
                        Inspect(transform);
                    }
                    break;
                default:
                    return "error: no command " + words[0];
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
        {
            return "error: wrong arguments: " + line;
        }
        return Status();
    }

    private static string Status()
    {
        // With no GameManager instance, the ?. operators leave gold, soulCoin and floor blank.
        GameManager gameManager = GameManager.Instance;
        GameObject player = GameObject.Find("Player");
        // The cast drops z, so the position prints as two values, for example (1.50, -2.00).
        string position = player == null ? "-" : ((Vector2)player.transform.position).ToString();
        return $"{SceneManager.GetActiveScene().name} player {position} gold {gameManager?.gold} " +
            $"soulCoin {gameManager?.soulCoin} floor {gameManager?.currentFloor}";
    }

    // The editor's debug inspector: every field, private ones too, of each project component.
    private static void Inspect(Transform transform)
    {
        Console.WriteLine($"{transform.name} at {transform.position}");
        // Only components from the game's own assembly (the one holding GameManager) are listed,
        // so Transform, Rigidbody2D and other engine components are skipped. DeclaredOnly also
        // leaves out fields inherited from base classes.
        foreach (Component component in transform.gameObject.GetComponents<Component>()
            .Where(c => c.GetType().Assembly == typeof(GameManager).Assembly))
        {
            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                Console.WriteLine($"  {component.GetType().Name}.{field.Name} = {Show(field.GetValue(component))}");
            }
        }
    }

    /// <summary>
    /// Case order matters. The `!= null` guards use Unity's null, so a destroyed Button or text
    /// falls through to the Object case and prints "null". The string case comes before IEnumerable
    /// because a string would otherwise print as a list of characters.
    /// </summary>
    private static string Show(object value) => value switch
    {
        Button button when button != null => $"{button.name} (interactable {button.interactable})",
        TMPro.TextMeshProUGUI text when text != null => $"{text.name} \"{text.text}\"",
        UnityEngine.Object obj => obj == null ? "null" : obj.name,
        null => "null",
        string text => text,
        IEnumerable items => "[" + string.Join(", ", items.Cast<object>().Select(Show)) + "]",
        _ => value.ToString()
    };
}
