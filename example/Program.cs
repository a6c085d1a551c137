/*
 * Drives the game from typed console commands with no player window. It loads the first scene and
 * steps frames in real time. Each line read from standard input becomes a UI click, text entry,
 * slider move, key press, tile press, mouse or scroll input, a wait, or a printed snapshot. A
 * background thread only queues the lines; the main thread applies each one through Execute and
 * then lets a tenth of a second of frames pass. Show walks each active canvas and prints the
 * board, whose turn it is and the sounds played since the previous snapshot.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using MutatorNamespace;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Does Unity's player's part: loads the first scene, runs the frame loop in real time and passes typed input on.
/// </summary>
public static class Host
{
    /// <summary>
    /// This is only the sleep between frames, about 16.7 ms; the delta passed to each step is
    /// measured, so it grows when frames run slow.
    /// </summary>
    private const float frameTime = 1 / 60f;
    private static readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// This is the clock reading at the previous step; because it starts at 0, the first step's
    /// delta is the whole time since the clock started.
    /// </summary>
    private static double lastFrame;
    /// <summary>
    /// Set by the application's quitting event, which ends the loop in Main.
    /// </summary>
    public static bool Quit { get; private set; }

    public static void Main()
    {
        Start();
        // Lines cross from the reader thread through this queue, so a blocking console read never
        // holds up frame stepping.
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;)
            {
                lines.Add(line);
            }
            // At end of input the queue is marked complete; once it is also empty, IsCompleted
            // ends the loop below.
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (!Quit && !lines.IsCompleted)
        {
            // A few frames pass between two commands, as between a person's actions.
            if (lines.TryTake(out string line))
            {
                Console.Write(Execute(line));
                Run(0.1);
            }
            // Run(0) still steps one frame, so frames keep advancing while no command is waiting.
            Run(0);
        }
    }

    /// <summary>Registers the scenes, loads the first and runs its first frame.</summary>
    public static void Start()
    {
        Scenes.Register();
        Application.quitting += () => Quit = true;
        SceneManager.LoadScene(0);
        // Step one frame so the scene loaded above takes effect before the first command arrives.
        Run(0);
    }

    /// <summary>Runs frames in real time for the given seconds, at least one.</summary>
    public static void Run(double seconds)
    {
        // The do-while runs at least one frame even for 0 seconds; for 0.1 seconds with sleeps of
        // 1/60 s, about six frames run.
        double end = clock.Elapsed.TotalSeconds + seconds;
        do
        {
            Thread.Sleep(TimeSpan.FromSeconds(frameTime));
            double now = clock.Elapsed.TotalSeconds;
            PlayerLoop.Step((float)(now - lastFrame));
            lastFrame = now;
        }
        while (clock.Elapsed.TotalSeconds < end);
    }

    /// <summary>Applies one typed command and returns what it prints.</summary>
    public static string Execute(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string argument = string.Join(' ', words.Skip(1));
        string allButLast = string.Join(' ', words.Skip(1).SkipLast(1));
        // For example, "slide Music Volume 0.5" gives argument "Music Volume 0.5", allButLast
        // "Music Volume" and number 0.5; with a single word there is no last argument, so
        // hasNumber is false.
        bool hasNumber = float.TryParse(words.Length > 1 ? words[^1] : "", NumberStyles.Float, CultureInfo.InvariantCulture, out float number);
        // Each case's when-guard must hold, or the command falls to default; GameObject.Find
        // returns only active objects, so inactive targets are reported as not understood.
        switch (words.FirstOrDefault())
        {
            case "click" when GameObject.Find(argument)?.GetComponent<Selectable>() is Selectable selectable and (Button or Toggle):
                return Click(selectable);
            case "type" when InputFieldAndText(words) is (TMP_InputField field, string text):
                field.text = text;
                return "";
            case "slide" when hasNumber && GameObject.Find(allButLast)?.GetComponent<Slider>() is Slider slider:
                slider.value = number;
                return "";
            case "key" when Enum.TryParse(argument, out KeyCode key):
                Input.PressKey(key);
                return "";
            // The index is checked against the board before the tile's mouse-down handler is sent,
            // as a real click would send it.
            case "tile" when int.TryParse(argument, out int index) && Object.FindAnyObjectByType<GameManager>() is GameManager gameManager && index >= 0 && index < gameManager.Cells.Length:
                gameManager.Cells[index].gameObject.SendMessage("OnMouseDown");
                return "";
            // "mouse x y" needs exactly two numbers; y is the last word, already parsed into
            // number.
            case "mouse" when words.Length == 3 && hasNumber && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x):
                Input.mousePosition = new Vector3(x, number, 0);
                return "";
            case "scroll" when hasNumber:
                Input.mouseScrollDelta = new Vector2(0, number);
                return "";
            case "wait" when hasNumber:
                Run(number);
                return "";
            case "show":
                return Show();
            case "quit":
                Application.Quit();
                return "";
            default:
                return $"Not understood, or no such active object: {line}\n";
        }
    }

    /// <summary>A button's press, or a toggle's, with the mouse moved onto its graphic first.</summary>
    private static string Click(Selectable selectable)
    {
        if (!selectable.interactable)
        {
            return $"{selectable.name} is not interactable\n";
        }
        Graphic graphic = selectable.GetComponent<Graphic>();
        // The mouse is placed at the graphic's rect centre first, so code reading the mouse
        // position sees it there; a zero-width rect leaves the mouse where it was.
        if (graphic && graphic.rect.width > 0)
        {
            Input.mousePosition = graphic.rect.center;
        }
        // A toggle flips its state; a button runs onClick, and the cast holds because Execute only
        // passes buttons and toggles.
        if (selectable is Toggle toggle)
        {
            toggle.isOn = !toggle.isOn;
        }
        else
        {
            ((Button)selectable).onClick.Invoke();
        }
        return "";
    }

    /// <summary>The input field named by the most words after "type", and the words after it.</summary>
    private static (TMP_InputField, string)? InputFieldAndText(string[] words)
    {
        // The longest name is tried first: for "type Player Name Bob", "Player Name Bob" is tried,
        // then "Player Name", which leaves "Bob" as the text; if the whole remainder names a
        // field, the text is empty.
        for (int count = words.Length - 1; count > 0; count--)
        {
            if (GameObject.Find(string.Join(' ', words.Skip(1).Take(count)))?.GetComponent<TMP_InputField>() is TMP_InputField field)
            {
                return (field, string.Join(' ', words.Skip(1 + count)));
            }
        }
        return null;
    }

    /* ---------- SHOW ---------- */
    private static string Show()
    {
        var text = new StringBuilder();
        // UI is drawn only under a Canvas.
        foreach (Transform root in Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Where(t => t.parent == null && t.GetComponent<Canvas>()))
        {
            // Only parentless objects with a Canvas start a walk, so each canvas tree is printed
            // once, from its root.
            Describe(root, 0, text);
        }
        if (Object.FindAnyObjectByType<GameManager>() is GameManager gameManager)
        {
            // Cells are printed in index order, Scenes.BoardWidth to a row, one Symbol each.
            for (int row = 0; row < Scenes.BoardWidth; row++)
            {
                text.AppendLine(string.Concat(gameManager.Cells.Skip(row * Scenes.BoardWidth).Take(Scenes.BoardWidth).Select(cell => Symbol(cell.Counter))));
            }
            Player player = gameManager.WhoseTurnIsIt;
            text.AppendLine($"{player.Name} to play, selected power-up: {player.SelectedPowerUp?.InteractiveType.ToString() ?? "none"}");
        }
        AudioSource.Played.ForEach(sound => text.AppendLine("Sound: " + sound));
        // The list is cleared after printing, so each sound appears in one snapshot only.
        AudioSource.Played.Clear();
        return text.ToString();
    }

    /// <summary>Prints the active UI under the object, indented under the menu or widget it belongs to.</summary>
    private static void Describe(Transform transform, int depth, StringBuilder text)
    {
        GameObject gameObject = transform.gameObject;
        // An inactive object hides its whole subtree.
        if (!gameObject.activeSelf)
        {
            return;
        }
        // The background's counters are summarised by count instead of being walked.
        if (gameObject.GetComponent<MainMenuBackground>())
        {
            text.AppendLine($"{new string(' ', 2 * depth)}{gameObject.name}: {transform.childCount} counters");
            return;
        }

        Selectable selectable = gameObject.GetComponent<Selectable>();
        string line = Line(gameObject, selectable);
        if (line != null)
        {
            text.AppendLine(new string(' ', 2 * depth) + line + (selectable && !selectable.interactable ? " (not interactable)" : ""));
        }
        for (int index = 0; index < transform.childCount; index++)
        {
            // Children are indented one level deeper only under an object that printed a line, so
            // unprinted containers add no indentation.
            Describe(transform.GetChild(index), line != null ? depth + 1 : depth, text);
        }
    }

    /// <summary>
    /// The first match wins: a Menu, then a text label, then the selectable's kind, then an enabled
    /// image with a sprite. Null means the object itself is not printed.
    /// </summary>
    private static string Line(GameObject gameObject, Selectable selectable)
    {
        if (gameObject.GetComponent<Menu>())
        {
            return $"[{gameObject.name}]";
        }
        if (gameObject.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI label)
        {
            return $"{gameObject.name}: {label.text}";
        }
        Image image = gameObject.GetComponent<Image>();
        return selectable switch
        {
            TMP_InputField field => $"{gameObject.name}: [{field.text}]",
            Toggle toggle => $"{gameObject.name}: {(toggle.isOn ? "[x]" : "[ ]")}",
            Slider slider => $"{gameObject.name}: {slider.value:0.##}",
            Button => $"({gameObject.name})",
            _ => image && image.enabled && image.sprite ? $"{gameObject.name}: <{image.sprite.name}>" : null
        };
    }

    /// <summary>Cross and Circle, in lower case when inactive; a letter per pickup; '.' for a free tile.</summary>
    public static char Symbol(Counter counter)
    {
        // A missing or destroyed counter reads as false and gives the free-tile dot.
        if (!counter)
        {
            return '.';
        }
        if (counter.PowerUpIndex >= 0)
        {
            // PowerUpIndex 0, 1 and 2 map to 'G', 'B' and 'F'.
            return "GBF"[counter.PowerUpIndex];
        }
        char symbol = counter.CompareTag("Cross") ? 'X' : 'O';
        return counter.IsActive.Value ? symbol : char.ToLower(symbol);
    }
}
