/*
 * Drives a scripted, text-controlled run of the game. Start resets the shared engine state, points
 * PlayerPrefs and Resources at their paths, registers the scenes, builds a Managers object, loads
 * MapPage and steps one frame. Execute reads one command per line, echoes it, and turns it into
 * one of three things: pointer changes with frame steps, simulated waiting, or a dump of the
 * active hierarchy. Point and Find turn a command's argument into a point or an object, and report
 * misses on the same writer. Describe gives the one-line text printed for each object in a dump.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Bone2D;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Stands in for the engine's player: creates the long-lived objects, registers the scenes and
/// prefabs, loads the map, runs frames and turns typed commands into touches.
/// </summary>
public class GameHost
{
    /// <summary>
    /// Receives command echoes, error reports and hierarchy dumps, and, once Start runs, the
    /// engine's Debug lines.
    /// </summary>
    readonly TextWriter output;
    /// <summary>
    /// Handed to PlayerPrefs on every Start, which is how saved preferences carry from one run to
    /// the next.
    /// </summary>
    readonly string prefsPath;

    public GameHost(TextWriter output, string prefsPath)
    {
        this.output = output;
        this.prefsPath = prefsPath;
    }

    /// <summary>A fresh start of the player: nothing of an earlier run is kept but the PlayerPrefs file.</summary>
    public void Start()
    {
        // Debug lines go to the same writer as the echoes, so a log shows each message after the
        // command that caused it.
        Debug.output = line => output.WriteLine(line);
        Engine.Reset();
        // A fixed seed, so that a session replays the same.
        UnityEngine.Random.InitState(0);
        // Plugin and shared page data are cleared here, so a second Start does not see the last
        // run's values.
        PluginManager.Reset();
        BasePageManager.sharedData.Clear();
        PlayerPrefs.path = prefsPath;
        // Resolved against the application's base directory, so the working directory does not
        // matter.
        Resources.folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        Scenes.Register();
        Engine.Build(() =>
        {
            var managers = new GameObject("Managers");
            managers.AddComponent<UnlockManager>();
            managers.AddComponent<AudioManager>();
        });
        SceneManager.LoadScene("MapPage");
        // One step runs the map's first frame before any command arrives.
        Engine.Step();
    }

    public void Execute(string line)
    {
        // Splits into at most two pieces, the command word and everything after it, so an argument
        // may hold spaces.
        var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and comment lines starting with # are skipped without an echo.
        if (parts.Length == 0 || parts[0].StartsWith("#"))
        {
            return;
        }
        // Trimmed because the two-way split can leave spaces after the command word; a bare
        // command gives null.
        string arg = parts.Length > 1 ? parts[1].Trim() : null;
        output.WriteLine("> " + line.Trim());
        switch (parts[0])
        {
            // Press and release each get their own frame, so code reading the button state sees a
            // full down, then up.
            case "tap":
                if (Point(arg, out var tap))
                {
                    Input.SetPointer(tap, true);
                    Engine.Step();
                    Input.SetPointer(tap, false);
                    Engine.Step();
                }
                break;
            case "down":
                if (Point(arg, out var down))
                {
                    Input.SetPointer(down, true);
                    Engine.Step();
                }
                break;
            case "move":
                if (Point(arg, out var to))
                {
                    // The button state is kept: a move after down drags, and a move without it
                    // only moves the pointer.
                    Input.SetPointer(to, Input.GetMouseButton(0));
                    Engine.Step();
                }
                break;
            case "up":
                // Releases where the pointer already is, so a drag ends at its last move.
                Input.SetPointer(Input.mousePosition, false);
                Engine.Step();
                break;
            case "wait":
                // Invariant culture makes "0.5" parse the same on any locale; a missing or bad
                // number only prints the hint.
                if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
                {
                    Engine.Run(seconds);
                }
                else
                {
                    output.WriteLine("wait needs seconds");
                }
                break;
            case "show":
                Show(arg);
                break;
            default:
                output.WriteLine("unknown command: " + parts[0]);
                break;
        }
    }

    /// <summary>An active object's name (its collider's centre, else its position) or "x,y".</summary>
    bool Point(string name, out Vector2 point)
    {
        point = Vector2.zero;
        var xy = (name ?? "").Split(',');
        // "1.5,-2" gives (1.5, -2). "1.5,abc" fails a parse and falls through to a name lookup,
        // which then reports it missing.
        if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
            && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
        {
            point = new Vector2(x, y);
            return true;
        }
        var go = Find(name);
        if (go == null)
        {
            return false;
        }
        var collider = go.GetComponent<Collider2D>();
        // The collider's offset goes through the object's transform, so a tap lands on the hit
        // box's centre even when the box is shifted. With no collider, this is the object's own
        // position.
        point = go.transform.TransformPoint(collider != null ? (Vector3)collider.offset : Vector3.zero);
        return true;
    }

    void Show(string name)
    {
        if (name == null)
        {
            foreach (var root in Engine.ActiveObjects.Where(g => g.transform.parent == null))
            {
                Show(root.transform, 0);
            }
            return;
        }
        var go = Find(name);
        if (go != null)
        {
            Show(go.transform, 0);
        }
    }

    /// <summary>The active object of that name; a missing one is reported.</summary>
    GameObject Find(string name)
    {
        // GameObject.Find returns active objects only, so an inactive object is reported missing
        // just like an absent one.
        var go = name == null ? null : GameObject.Find(name);
        if (go == null)
        {
            output.WriteLine("no active object named " + name);
        }
        return go;
    }

    void Show(Transform t, int depth)
    {
        // An inactive object is skipped together with its whole subtree.
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        output.WriteLine(new string(' ', depth * 2) + Describe(t));
        foreach (Transform child in t)
        {
            Show(child, depth + 1);
        }
    }

    /// <summary>What a screen would show of an object.</summary>
    public static string Describe(Transform t)
    {
        // Position is in world space and scale is local; the cast to Vector2 drops z from both.
        var s = t.name + " pos " + (Vector2)t.position + " scale " + (Vector2)t.localScale;
        var sprite = t.GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            // "0.##" prints 0.5 as "0.5" and 1 as "1".
            s += " sprite " + (sprite.sprite != null ? sprite.sprite.name : "none") + " alpha " + sprite.color.a.ToString("0.##", CultureInfo.InvariantCulture);
        }
        var image = t.GetComponent<Image>();
        if (image != null)
        {
            s += " image " + (image.sprite != null ? image.sprite.name : "none") + " alpha " + image.color.a.ToString("0.##", CultureInfo.InvariantCulture);
        }
        var text = t.GetComponent<Text>();
        if (text != null)
        {
            s += " text \"" + text.text + "\"";
        }
        var armature = t.GetComponent<Armature>();
        if (armature != null)
        {
            s += " animation " + armature.currentAnimation;
        }
        var collider = t.GetComponent<Collider2D>();
        if (collider != null)
        {
            // An enabled collider shows as tappable and a disabled one as locked.
            s += collider.enabled ? " tappable" : " locked";
        }
        var particles = t.GetComponent<ParticleSystem>();
        if (particles != null && particles.isPlaying)
        {
            s += " playing";
        }
        return s;
    }
}
