/*
 * Turns each text line into one call on Engine or on a named scene object, and can print a text
 * snapshot of what is visible and audible. Execute splits the line into words, dispatches on the
 * first and reads the rest as arguments through Number, int.Parse or Enum.Parse. Click and Type
 * look objects up by name with GameObject.Find. Show walks every root from Engine.Roots depth
 * first through ShowObject, which appends one line per drawn object and collects playing sounds
 * into a shared list. Only quit makes Execute return false.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The commands the start reads, each driving the engine's host as a phone and its player would.</summary>
public static class Commands
{
    /// <summary>Runs one command line; false once the app has quit.</summary>
    public static bool Execute(string line, TextWriter output)
    {
        // A null separator array splits on any whitespace, and empty entries are dropped, so "
        // tap 1 2 " gives three words.
        string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # are skipped and keep the loop going.
        if (words.Length == 0 || words[0].StartsWith("#")) return true;
        try
        {
            // A missing argument makes words[n] throw IndexOutOfRangeException, which is caught
            // below; extra words are ignored.
            switch (words[0])
            {
                case "wait": Engine.Run(Number(words[1])); break;
                case "touch": Engine.Touch(int.Parse(words[1]), Number(words[2]), Number(words[3])); break;
                case "lift": Engine.Lift(int.Parse(words[1])); break;
                case "tap": Engine.Tap(Number(words[1]), Number(words[2])); break;
                // Key names match case-insensitively, so "space" finds KeyCode.Space; an unknown
                // name throws ArgumentException.
                case "key": Engine.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); break;
                case "click": Click(words[1], output); break;
                // Everything after the field name is rejoined with single spaces, so "type Name
                // hello   there" sets "hello there". With no words after the name, the field is
                // set to an empty string.
                case "type": Type(words[1], string.Join(" ", words.Skip(2)), output); break;
                case "background": Engine.ApplicationPause(true); break;
                case "foreground": Engine.ApplicationPause(false); break;
                case "screen":
                    Screen.width = int.Parse(words[1]);
                    Screen.height = int.Parse(words[2]);
                    // A frame is run at once after the size changes, rather than waiting for the
                    // next wait command.
                    Engine.Frame();
                    break;
                case "show": output.Write(Show()); break;
                case "quit":
                    Engine.Quit();
                    // Returning false is the only way Execute tells the caller to stop reading.
                    return false;
                default: output.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            // Only bad or missing arguments land here; any other exception type passes out of
            // Execute.
            output.WriteLine("cannot read: " + line.Trim());
        }
        return true;
    }

    static float Number(string word)
    {
        // Invariant culture makes "0.5" read as a half, whatever the machine's locale.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static void Click(string name, TextWriter output)
    {
        GameObject button = GameObject.Find(name);
        // An object of that name without a Button component counts as not found.
        if (button == null || button.GetComponent<Button>() == null)
        {
            output.WriteLine("no button on screen named " + name);
        }
        else if (!Engine.Click(button))
        {
            // When Engine.Click reports false, this is shown as blocked input, not as a missing
            // button.
            output.WriteLine("input is blocked: " + name + " not clicked");
        }
    }

    static void Type(string name, string text, TextWriter output)
    {
        GameObject field = GameObject.Find(name);
        // A missing object and an object without an InputField give the same message.
        InputField inputField = field == null ? null : field.GetComponent<InputField>();
        if (inputField == null) output.WriteLine("no input field on screen named " + name);
        else inputField.text = text;
    }

    /// <summary>What is on screen and heard: each active object with an enabled text, image or sprite.</summary>
    public static string Show()
    {
        var text = new StringBuilder();
        // A target of zero or below is printed as 60.
        int frameRate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
        // Autorotation reads on only when both landscape sides are allowed.
        text.AppendFormat(CultureInfo.InvariantCulture, "time {0:0.00} s, screen {1}x{2}, {3} fps, autorotation {4}\n",
            Time.time, Screen.width, Screen.height, frameRate,
            Screen.autorotateToLandscapeLeft && Screen.autorotateToLandscapeRight ? "on" : "off");
        var heard = new System.Collections.Generic.List<string>();
        foreach (GameObject root in Engine.Roots) ShowObject(root, root.name, text, heard);
        // Sounds from the whole walk are printed last, on a single line.
        text.Append("heard: " + (heard.Count == 0 ? "nothing" : string.Join(", ", heard)) + "\n");
        return text.ToString();
    }

    static void ShowObject(GameObject gameObject, string path, StringBuilder text, System.Collections.Generic.List<string> heard)
    {
        // activeSelf is tested, and returning here skips the children too, so nothing under an
        // inactive object is listed.
        if (!gameObject.activeSelf) return;
        var label = gameObject.GetComponent<Text>();
        var image = gameObject.GetComponent<Image>();
        var sprite = gameObject.GetComponent<SpriteRenderer>();
        var rectTransform = (RectTransform)gameObject.transform;
        // Each object gets at most one line. An enabled Text wins over an Image, which wins over a
        // SpriteRenderer, and a disabled one falls through to the next.
        if (label != null && label.enabled)
        {
            text.Append(path + " " + rectTransform.anchoredPosition + " \"" + label.text + "\"\n");
        }
        else if (image != null && image.enabled)
        {
            text.Append(path + " " + rectTransform.anchoredPosition + " " + (image.sprite == null ? "-" : image.sprite.name) + "\n");
        }
        else if (sprite != null && sprite.enabled)
        {
            // Sprites give their world position cut to x and y; UI elements give their anchored
            // position.
            text.Append(path + " " + (Vector2)gameObject.transform.position + " " + (sprite.sprite == null ? "-" : sprite.sprite.name) + "\n");
        }
        var source = gameObject.GetComponent<AudioSource>();
        // A muted source that is playing is still listed, marked as muted.
        if (source != null && source.isPlaying) heard.Add(source.clip.name + (source.mute ? " (muted)" : string.Empty));
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            GameObject child = gameObject.transform.GetChild(i).gameObject;
            // The path grows by slash-separated names, such as UI/Canvas/MainMenu.
            ShowObject(child, path + "/" + child.name, text, heard);
        }
    }
}
