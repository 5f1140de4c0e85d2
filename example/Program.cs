// Starts the game: does the engine's part for the scripts in src/. It builds the scene, runs the
// engine's frames at a fixed step and delivers the player's actions, one a line from standard input.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// Printed whenever a line names no known command, names a component method or widget that isn't
// found, or has missing or unparsable words.
const string Usage = "usage: tap Component.Method | set Name value | touch began|moved|ended X Y | key Escape | wait SECONDS | show";
// The first argument names the data folder; with none, it is a ".touch-shooter" folder in the
// user's home. Scene.Build makes it Application.persistentDataPath.
string data = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".touch-shooter");
Directory.CreateDirectory(data);
Scene scene = Scene.Build(data);
// One frame before any input, so every active script's Start runs, and TargetController reads map
// 0's spawn points, before the first command reaches the scripts.
Engine.Frame(Scene.Step);

string line;
// The loop stops at the end of input, or before reading the next line once the game has called
// Application.Quit.
while (!Application.quitRequested && (line = Console.ReadLine()) != null)
{
    // Runs of spaces are dropped. A blank line gives an empty array, so FirstOrDefault is null,
    // Act returns false and the usage is printed.
    string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try
    {
        // A missing word throws IndexOutOfRangeException, a bad number FormatException, and an
        // unknown enum name ArgumentException. Each of these prints the usage and the loop goes
        // on; any other exception ends the run.
        if (!Act(w)) Console.WriteLine(Usage);
    }
    catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
    {
        Console.WriteLine(Usage);
    }
}

bool Act(string[] w)
{
    switch (w.FirstOrDefault())
    {
        case "tap":
            string[] call = w[1].Split('.');
            // Searches every object in creation order, inactive ones and target templates
            // included, and takes the first component whose type name matches. "tap Name" without
            // a dot fails on call[1].
            Component target = Engine.Objects.SelectMany(o => o.GetComponents<Component>()).FirstOrDefault(c => c.GetType().Name == call[0]);
            // Only a public method that takes no arguments matches.
            MethodInfo method = target?.GetType().GetMethod(call[1], Type.EmptyTypes);
            if (method == null) return false;
            // The method runs between frames. Anything that waits for Update shows only after the
            // next touch, key or wait.
            try { method.Invoke(target, null); }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
            return true;
        case "set":
            // The field is looked up by name on MatchController first, then on
            // CustomizeDragScript. A name on neither gives null, which falls through to the usage.
            object widget = typeof(MatchController).GetField(w[1])?.GetValue(scene.Match) ?? typeof(CustomizeDragScript).GetField(w[1])?.GetValue(scene.Customize);
            if (widget is Selectable s && !s.interactable) { Console.WriteLine(w[1] + " is locked"); return true; }
            // The value is parsed by the widget's type: text as typed, a float for a Slider,
            // "true" or "false" for a Toggle, an option index for a Dropdown.
            if (widget is InputField i) i.text = w[2];
            else if (widget is Slider sl) sl.value = float.Parse(w[2]);
            else if (widget is Toggle t) t.isOn = bool.Parse(w[2]);
            else if (widget is Dropdown d) d.value = int.Parse(w[2]);
            else return false;
            return true;
        case "touch":
            // The phase name is matched case-insensitively, so "began" works.
            Scene.Touch(Enum.Parse<TouchPhase>(w[1], true), float.Parse(w[2]), float.Parse(w[3]));
            return true;
        case "key":
            // KeyCode names are case-sensitive. The key counts as released during this one frame
            // only, because Frame clears KeysUp afterwards.
            Engine.KeysUp.Add(Enum.Parse<KeyCode>(w[1]));
            Engine.Frame(Scene.Step);
            return true;
        case "wait":
            Scene.Run(float.Parse(w[1]));
            return true;
        case "show":
            Show();
            return true;
    }
    return false;
}

void Show()
{
    // Fields that Describe can't render, such as sprites, arrays and RectTransforms, print
    // nothing.
    foreach (FieldInfo f in typeof(MatchController).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
    {
        string text = Describe(f.GetValue(scene.Match));
        if (text != null) Console.WriteLine(f.Name + ": " + text);
    }
    Console.WriteLine("PrivacyUI: " + Describe(scene.Privacy.privacyUI));
    Transform cam = Camera.main.transform;
    Console.WriteLine($"camera: angles {cam.eulerAngles}, field of view {Camera.main.fieldOfView}");
    foreach (RectTransform b in new[] { scene.Match.FireButton, scene.Match.ScopeButton })
        Console.WriteLine($"{b.gameObject.name}: at {b.anchoredPosition}, size {b.sizeDelta.x}");
    foreach (GameObject target in GameObject.FindGameObjectsWithTag("Target"))
    {
        // Yaw and pitch that would centre the target, to compare with the camera angles printed
        // above.
        Vector2 aim = Scene.AimAt(target.transform.position);
        HumanoidTargetScript human = target.GetComponent<HumanoidTargetScript>();
        Console.WriteLine($"target at {target.transform.position}: aim yaw {aim.x:F1} pitch {aim.y:F1}" + (human == null ? "" : $", health {human.Health}"));
    }
}

static string Describe(object widget)
{
    string Lock(Selectable s) => s.interactable ? "" : " (locked)";
    return widget switch
    {
        GameObject g => g.activeSelf ? "shown" : "hidden",
        Text t => "\"" + t.text + "\"",
        InputField i => i.text + Lock(i),
        Slider s => s.value + Lock(s),
        Toggle t => (t.isOn ? "on" : "off") + Lock(t),
        Dropdown d => d.value + Lock(d),
        _ => null,
    };
}
