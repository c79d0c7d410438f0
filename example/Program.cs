// The engine host's part: it sets the data folder, calls the start, runs frames, feeds typed input
// and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    static int Main(string[] args)
    {
        // The invariant culture makes float.Parse and ToString("F1") use '.' whatever the host's
        // locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // With no argument the folder is "saves" under the working directory. It is created if
        // missing and set as persistentDataPath before GameStart.Build and the first frame.
        string data = Path.GetFullPath(args.Length > 0 ? args[0] : "saves");
        Directory.CreateDirectory(data);
        Application.persistentDataPath = data;
        GameStart.Build();
        EngineHost.RunFrames(1);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without echo, so a script can hold
            // comments.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            // Bad numbers, missing arguments, unknown keys and missing UI objects raise these
            // three exception types and print "? message", and the loop goes on. Any other
            // exception ends the program.
            try
            {
                Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries), line);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("? " + e.Message);
            }
        }
        return 0;
    }

    static void Run(string[] words, string line)
    {
        // words has at least one entry, since Main passes only non-empty trimmed lines. type and
        // choose cut the target name off rest again, so their text may contain spaces.
        string rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "frames": EngineHost.RunFrames(int.Parse(words[1])); break;
            // press and click hold for one frame and release for another, so each spans two
            // frames. hold, release, mousedown and mouseup change input without running a frame.
            case "press": Key(words[1], true); EngineHost.RunFrames(1); Key(words[1], false); EngineHost.RunFrames(1); break;
            case "hold": Key(words[1], true); break;
            case "release": Key(words[1], false); break;
            case "click": Input.SetMouseButton(int.Parse(words[1]), true); EngineHost.RunFrames(1); Input.SetMouseButton(int.Parse(words[1]), false); EngineHost.RunFrames(1); break;
            case "mousedown": Input.SetMouseButton(int.Parse(words[1]), true); break;
            case "mouseup": Input.SetMouseButton(int.Parse(words[1]), false); break;
            // point takes world X and Z on the plane y = 0 and turns them into the matching screen
            // position of the active camera.
            case "point": Input.SetMousePosition(CameraManager.activeCamera.WorldToScreenPoint(new Vector3(float.Parse(words[1]), 0, float.Parse(words[2])))); break;
            case "screen": Input.SetMousePosition(new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0)); break;
            case "scroll": Input.SetScroll(new Vector2(0, float.Parse(words[1]))); EngineHost.RunFrames(1); break;
            // The listeners run at once, with no frame and no mouse event.
            case "button": Find<Button>(words[1]).onClick.Invoke(); break;
            case "type": Find<InputField>(words[1]).text = rest.Substring(words[1].Length).Trim(); break;
            case "choose":
                Dropdown dropdown = Find<Dropdown>(words[1]);
                string choice = rest.Substring(words[1].Length).Trim();
                // The option text is matched first, and with no match the text is read as an
                // index. Text that is neither throws FormatException. With options Easy and Hard,
                // "Hard" and "1" both pick 1.
                int index = dropdown.options.FindIndex(o => o.text == choice);
                dropdown.value = index >= 0 ? index : int.Parse(choice);
                break;
            case "print": Console.Write(Screen()); break;
            default: Console.WriteLine("? commands: frames N | press|hold|release KEY | click|mousedown|mouseup BUTTON | point X Z | screen X Y | scroll D | button NAME | type FIELD TEXT | choose DROPDOWN OPTION | print"); break;
        }
    }

    static void Key(string name, bool held)
    {
        // Key names match KeyCode members ignoring case, so "space" works. An unknown name throws
        // ArgumentException.
        Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), name, true), held);
    }

    static T Find<T>(string name) where T : Component
    {
        // Only objects active in the hierarchy count. When several of that name hold a T, the last
        // one SceneObjects yields is used.
        T found = EngineHost.SceneObjects().Where(o => o.activeInHierarchy && o.name == name).Select(o => o.GetComponent<T>()).LastOrDefault(c => c != null);
        if (found == null)
        {
            throw new ArgumentException("no visible " + typeof(T).Name + " named " + name);
        }
        return found;
    }

    /// <summary>
    /// Walks from the runtime type up through each base class, because a base class's private field
    /// is not found from a derived type. It returns the most derived declaration, or null when no
    /// class in the chain has the field.
    /// </summary>
    static object Field(object target, string name)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                return field.GetValue(target);
            }
        }
        return null;
    }

    // ------------------------------------------------------------------ the screen as text

    static string Screen()
    {
        StringBuilder screen = new StringBuilder();
        screen.AppendLine("=== screen ===");
        // Only the children of the object named Canvas are walked, each starting at depth 0. The
        // world view follows the UI.
        GameObject canvas = GameObject.Find("Canvas");
        for (int i = 0; i < canvas.transform.childCount; i++)
        {
            Element(canvas.transform.GetChild(i), 0, screen);
        }
        World(screen);
        screen.AppendLine("==============");
        return screen.ToString();
    }

    static void Element(Transform element, int depth, StringBuilder screen)
    {
        GameObject o = element.gameObject;
        // activeSelf is enough because the walk never enters an inactive parent. Health bars are
        // skipped, since World reports hearts per unit.
        if (!o.activeSelf || o.GetComponent<HPBar>() != null)
        {
            return;
        }
        // A null description marks a grouping object. Below the top level it gets no line and its
        // children keep its depth. At the top level it is still printed with an empty description.
        string what = Describe(o) ?? (depth == 0 ? "" : null);
        if (what != null)
        {
            screen.Append(new string(' ', 2 * depth)).Append(o.name).Append(what).AppendLine();
            depth++;
        }
        // A button's children, such as its label, are not listed.
        if (o.GetComponent<Button>() != null)
        {
            return;
        }
        for (int i = 0; i < element.childCount; i++)
        {
            Element(element.GetChild(i), depth, screen);
        }
    }

    /// <summary>What an element of the canvas shows, or null when it only groups others.</summary>
    static string Describe(GameObject o)
    {
        // The first component found decides, so an object with both Button and Image reads as a
        // button.
        if (o.GetComponent<UIPage>() != null) return "  [page]";
        if (o.GetComponent<Button>() != null) return "  [button]";
        if (o.GetComponent<InputField>() is InputField input) return "  [input] \"" + input.text + "\"";
        // For example, ">Easy | Hard" when the first option is chosen.
        if (o.GetComponent<Dropdown>() is Dropdown dropdown) return "  [dropdown] " + string.Join(" | ", dropdown.options.Select((x, i) => (i == dropdown.value ? ">" : "") + x.text));
        if (o.GetComponent<PlayerTransferTarget>() is PlayerTransferTarget target) return "  on " + (target.currentHighlight != null ? target.currentHighlight.name + " at " + Position(target.currentHighlight.transform.position) : "nobody");
        if (o.GetComponent<LevelEditorPrefabUI>() is LevelEditorPrefabUI block) return ": " + block.blockName + (Selected(o) ? "  <selected>" : "");
        if (o.GetComponent<LevelMenuLabel>() != null) return ": " + ((Text)Field(o.GetComponent<LevelMenuLabel>(), "nameText")).text + " (" + Colour(((Image)Field(o.GetComponent<LevelMenuLabel>(), "bg")).color) + ")" + (Selected(o) ? "  <selected>" : "");
        if (o.GetComponent<Text>() is Text text) return o.name == "Label" ? null : ": \"" + text.text + "\" (" + Colour(text.color) + ")";
        if (o.GetComponent<PathingDebugDisplay>() != null) return ": " + DebugDisplay(o);
        if (o.GetComponent<Image>() is Image image)
        {
            // For example, a disabled image with sprite Heart, white, half filled and 32 wide
            // gives ": hidden Heart white fill 0.50 size 32". Only the width is shown.
            return ": " + (image.enabled ? "" : "hidden ") + (image.sprite != null ? image.sprite.name + " " : "") + Colour(image.color)
                + (image.fillAmount < 1 ? " fill " + image.fillAmount.ToString("F2") : "")
                + (o.GetComponent<RectTransform>().sizeDelta != Vector2.zero ? " size " + o.GetComponent<RectTransform>().sizeDelta.x.ToString("F0") : "");
        }
        // With none of the components above, childless objects, Levels and names ending in Blocks
        // get a bare line, and other parents are treated as groups.
        return o.transform.childCount > 0 && o.name != "Levels" && !o.name.EndsWith("Blocks") ? null : "";
    }

    static bool Selected(GameObject item)
    {
        // The slot's parent must exist. The item is selected when its parent's sibling Selector
        // lies within 0.01 units of that slot.
        Transform slot = item.transform.parent;
        Transform selector = slot.parent.Find("Selector");
        return selector != null && Vector3.Distance(selector.position, slot.position) < 0.01f;
    }

    static string DebugDisplay(GameObject o)
    {
        Image image = o.GetComponent<Image>();
        if (image == null || image.sprite == null) return "(empty)";
        // Pixels are grouped by Colour name, most common first. For example, 6 white and 2 black
        // pixels on a 4x2 texture give "4x2 points: white 6, black 2".
        Texture2D texture = (Texture2D)image.sprite.texture;
        Dictionary<string, int> counts = new Dictionary<string, int>();
        for (int x = 0; x < texture.width; x++)
        {
            for (int y = 0; y < texture.height; y++)
            {
                string colour = Colour(texture.GetPixel(x, y));
                counts[colour] = counts.TryGetValue(colour, out int n) ? n + 1 : 1;
            }
        }
        return texture.width + "x" + texture.height + " points: " + string.Join(", ", counts.OrderByDescending(c => c.Value).Select(c => c.Key + " " + c.Value));
    }

    static void World(StringBuilder screen)
    {
        List<LevelLayerObject> blocks = EngineHost.SceneObjects().Where(o => o.activeInHierarchy).Select(o => o.GetComponent<LevelLayerObject>()).Where(b => b != null).ToList();
        if (blocks.Count > 0)
        {
            screen.AppendLine("world (x right, z up; 1 cell = 2 units; letters = ground kind, # = wall, @ = player, A/P = enemy):");
            int minX = blocks.Min(b => b.key.x), maxX = blocks.Max(b => b.key.x), minZ = blocks.Min(b => b.key.z), maxZ = blocks.Max(b => b.key.z);
            // Rows run from maxZ down so +z is at the top, and both loops step by 2 from the
            // minimum. The row's z is right-aligned in four characters.
            for (int z = maxZ; z >= minZ; z -= 2)
            {
                StringBuilder row = new StringBuilder(string.Format("{0,4} ", z));
                for (int x = minX; x <= maxX; x += 2)
                {
                    char cell = ' ';
                    // Units are placed by GetPosition and other blocks by transform, both snapped
                    // with GetTerrainPosition to the cell's key.
                    foreach (LevelLayerObject b in blocks.Where(b => LevelEditor.GetTerrainPosition(b.GetComponent<Unit>()?.GetPosition() ?? b.transform.position) == new Vector3Int(x, 0, z)))
                    {
                        char mark = b is Unit u ? (u.isPlayer ? '@' : b.name[0]) : b is TerrainObject ? char.ToLower(b.name[0]) : '#';
                        // A ground letter or blank gives way to any mark, and @ replaces anything;
                        // otherwise the first wall or unit mark stays. Ground Grass, then enemy
                        // Archer, then a wall gives g, then A, then A.
                        cell = char.IsLower(cell) || cell == ' ' || mark == '@' ? mark : cell;
                    }
                    row.Append(cell);
                }
                screen.AppendLine(row.ToString());
            }
            screen.AppendLine("     x from " + minX + " to " + maxX);
        }
        foreach (Unit unit in blocks.OfType<Unit>())
        {
            screen.Append("unit ").Append(unit.name).Append(unit.isPlayer ? " (player)" : " (AI)").Append(" at ").Append(Position(unit.transform.position));
            // The details below are read only for units loaded for play, through private fields
            // fetched with Field.
            if (unit.LoadedForPlay)
            {
                HPBar bar = (HPBar)Field(unit, "hpBar");
                // The active images from the bar's list plus its bonus heart. Three active images,
                // two with sprite HeartFull, print "hearts 2/3".
                List<Image> hearts = ((List<Image>)Field(bar, "components")).Concat(new[] { (Image)Field(bar, "bonusComponent") }).Where(h => h.gameObject.activeSelf).ToList();
                Image mallet = (Image)Field(bar, "malletImage");
                screen.Append(" hearts ").Append(hearts.Count(h => h.sprite.name == "HeartFull")).Append('/').Append(hearts.Count);
                screen.Append(mallet.gameObject.activeSelf ? " " + mallet.sprite.name : "").Append(unit.dead ? " dead" : "").Append(unit.Stunned() ? " stunned" : "");
                screen.Append(" facing ").Append(Heading(((FacingPivot[])Field(unit.pivotManager, "pivots"))[0].transform))
                    .Append(" legs ").Append(Heading(((FacingPivot)Field(unit.pivotManager, "legPivot")).transform));
                Animator arms = (Animator)Field(unit.animations, "armsAnimator");
                // Shows the pending state when there is one, else the current one, plus any queued
                // triggers in parentheses.
                screen.Append(" pose ").Append(arms.nextState ?? arms.currentState).Append(arms.triggers.Count > 0 ? " (" + string.Join(", ", arms.triggers) + ")" : "");
                if (unit.CurrentAction != null)
                {
                    // Any action that is not primary, secondary or primary combo prints as
                    // secondary combo.
                    screen.Append(" action ").Append(unit.CurrentAction == unit.PrimaryAction ? "primary" : unit.CurrentAction == unit.SecondaryAction ? "secondary" : unit.CurrentAction == unit.PrimaryCombo ? "primary combo" : "secondary combo");
                    screen.Append(" (").Append(unit.CurrentAction.currentStage.type).Append(')');
                }
            }
            screen.AppendLine();
        }
        foreach (GameObject o in EngineHost.SceneObjects().Where(o => o.activeInHierarchy && (o.GetComponent<Splat>() != null || o.GetComponent<Missile>() != null || o.GetComponent<AnimatedEffect>() != null)))
        {
            screen.Append("effect ").Append(o.name).Append(" at ").AppendLine(Position(o.transform.position));
        }
        Vector3 camera = CameraManager.activeCamera.transform.position;
        screen.AppendLine("camera " + CameraManager.activeCamera.name + " at (" + camera.x.ToString("F1") + ", " + camera.y.ToString("F1") + ", " + camera.z.ToString("F1") + ")");
        GameObject placement = GameObject.Find("BlockPlacementVisual");
        if (placement != null)
        {
            screen.AppendLine("editor cursor at " + Position(placement.transform.position));
        }
    }

    /// <summary>Where a pivot faces, in degrees clockwise from +z.</summary>
    static string Heading(Transform pivot)
    {
        Vector3 forward = pivot.rotation * Vector3.forward;
        // Atan2(x, z) measures from +z toward +x, and adding 360 before the remainder maps the
        // angle into 0 to 360. Forward (1,0,0) gives 90, and (-1,0,0) gives -90 + 360 = 270.
        return ((Math.Atan2(forward.x, forward.z) * 180 / Math.PI + 360) % 360).ToString("F0");
    }

    static string Position(Vector3 p)
    {
        // Only x and z are shown, one decimal each, and height is dropped.
        return "(" + p.x.ToString("F1") + ", " + p.z.ToString("F1") + ")";
    }

    static string Colour(Color c)
    {
        // The white and black below have alpha 1, so a translucent white falls through to hex.
        if (c == LevelTimer.goldTimeColor) return "gold";
        if (c == LevelTimer.silverTimeColor) return "silver";
        if (c == LevelTimer.bronzeTimeColor) return "bronze";
        if (c == new Color(1, 1, 1)) return "white";
        if (c == new Color(0, 0, 0)) return "black";
        return "#" + ColorUtilityHex(c);
    }

    static string ColorUtilityHex(Color c)
    {
        // Each channel is scaled by 255 and truncated, not rounded, and alpha is added only below
        // 1. (1, 0.5, 0, 0.5) gives FF7F007F.
        return ((int)(c.r * 255)).ToString("X2") + ((int)(c.g * 255)).ToString("X2") + ((int)(c.b * 255)).ToString("X2") + (c.a < 1 ? ((int)(c.a * 255)).ToString("X2") : "");
    }
}
