// Builds, in code, the scene that the game's scripts expect, as the engine would load it from the
// game's scene file: the camera, the controllers, every UI object that MatchController's fields
// name, the four maps with their spawn points and the two target models. No art: objects are blank.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Keeps the scripts the host needs after building: Program uses Match, Customize and Privacy for
/// set and show.
/// </summary>
public class Scene
{
    /// <summary>
    /// Seconds of game time per frame: 0.02 s gives 50 frames per simulated second.
    /// </summary>
    public const float Step = 0.02f;
    /// <summary>
    /// Maps[i] gets the i-th name; only index 0 starts active.
    /// </summary>
    public static readonly string[] MapNames = { "BuildingsStage", "ShootingRangeStage", "Room", "LongRange" };

    public MatchController Match;
    public TargetController Targets;
    public PrivacyManager Privacy;
    public CustomizeDragScript Customize;
    public CameraSwipeRotate Swipe;
    public ScopeToggle Scope;

    public static Scene Build(string dataPath)
    {
        // Reset empties Engine.Objects, so a second Build starts from an empty scene. The 800×480
        // screen is what RectTransform positions are computed against.
        Engine.Reset();
        // Set before any script runs, since Start is first called by the host's first
        // Engine.Frame.
        Application.persistentDataPath = dataPath;
        Screen.width = 800;
        Screen.height = 480;
        var scene = new Scene();

        var cam = new GameObject("Main Camera", typeof(Camera), typeof(AudioSource), typeof(CameraSwipeRotate), typeof(ScopeToggle), typeof(BlurOptimized));
        cam.tag = "MainCamera";
        scene.Swipe = cam.GetComponent<CameraSwipeRotate>();
        // Engine.Frame skips disabled scripts, so swiping neither starts nor updates until a
        // script enables it.
        scene.Swipe.enabled = false;
        scene.Swipe.MaxSwipe = 400;
        scene.Swipe.RecoilDist = 2;
        scene.Swipe.RecoilTime = 0.2f;
        scene.Scope = cam.GetComponent<ScopeToggle>();
        scene.Scope.CrossHairNormal = new GameObject("CrossHairNormal");
        scene.Scope.CrossHairScope = new GameObject("CrossHairScope");
        scene.Scope.CrossHairScope.SetActive(false);

        // MatchController and TargetController share this object because TargetController.Start
        // finds MatchController with GetComponent, and Fire and StopAudio use this object's
        // AudioSource.
        var controller = new GameObject("GameController", typeof(MatchController), typeof(TargetController), typeof(PurchaseController), typeof(SettingsFile), typeof(AudioSource));
        MatchController match = scene.Match = controller.GetComponent<MatchController>();
        scene.Targets = controller.GetComponent<TargetController>();

        // Each UI field gets its own blank object, named after the field.
        foreach (FieldInfo f in typeof(MatchController).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            // For example, a Slider field SliderTime gets an object "SliderTime" holding a
            // RectTransform and a Slider. Fields of other types, such as Maps, colours and floats,
            // are left for the lines below.
            if (f.FieldType == typeof(GameObject)) f.SetValue(match, new GameObject(f.Name));
            else if (f.FieldType == typeof(Sprite)) f.SetValue(match, new Sprite { name = f.Name });
            else if (typeof(Component).IsAssignableFrom(f.FieldType))
            {
                var ui = new GameObject(f.Name, typeof(RectTransform));
                // The GameObject constructor already made the RectTransform its transform, so a
                // RectTransform field takes that one rather than a second copy.
                f.SetValue(match, f.FieldType == typeof(RectTransform) ? ui.transform : ui.AddComponent(f.FieldType));
            }
        }
        foreach (GameObject panel in new[] { match.GameUI, match.SettingsUI, match.EndGameUI, match.CustomizeUI, match.InGameInfoUI })
            panel.SetActive(false);
        match.DisabledColor = new Color(0.5f, 0.5f, 0.5f);
        match.CameraSpeed = 5;
        match.InterstitialTime = 120;
        match.SliderTime.value = 20;
        match.SliderKills.value = 5;
        match.SliderSpeed.value = 2;
        match.VerticalS.value = match.HorizontalS.value = 75;
        match.Magnification.value = 3;
        match.ButtonSizeSlider.value = 100;
        // Fire buttons are anchored bottom-left, scope buttons bottom-right.
        foreach (RectTransform r in new[] { match.ScopeButton, match.CustomizeScopeButton, match.InfoTextScopeButton })
            r.anchorMin = new Vector2(1, 0);

        match.Maps = new GameObject[MapNames.Length];
        for (int i = 0; i < MapNames.Length; i++)
        {
            match.Maps[i] = new GameObject(MapNames[i]);
            // FindGameObjectsWithTag only finds active objects, so the spawn points of hidden maps
            // stay out of TargetController's list.
            match.Maps[i].SetActive(i == 0);
            for (int j = 0; j < 3; j++)
            {
                var spawn = new GameObject("Spawn" + j);
                spawn.tag = "Respawn";
                // j = 0, 1, 2 gives x = -8, 0, 8 and y = 0, 1, 2; z is 12 for map 0 and 30 for map
                // 3. The world position is set directly because a child's Transform does not
                // follow its parent.
                spawn.transform.position = new Vector3(8 * j - 8, j, 12 + 6 * i);
                spawn.transform.SetParent(match.Maps[i].transform);
            }
        }
        // Index 0 is the plain target, index 1 the humanoid.
        match.TargetModels = new[] { PlainTarget(), HumanoidTarget() };

        scene.Privacy = new GameObject("Privacy").AddComponent<PrivacyManager>();
        scene.Privacy.privacyUI = new GameObject("PrivacyUI");
        scene.Privacy.privacyUI.SetActive(false);

        scene.Customize = new GameObject("Customize").AddComponent<CustomizeDragScript>();
        // These are the same RectTransforms and slider as MatchController's customize fields, so
        // both scripts see one set of widgets.
        scene.Customize.FireButton = match.CustomizeFireButton;
        scene.Customize.ScopeButton = match.CustomizeScopeButton;
        scene.Customize.SizeSlider = match.ButtonSizeSlider;

        // The handlers that the scene wires to the menu's controls.
        match.SliderTime.onValueChanged.AddListener(match.SetSliderTime);
        match.SliderKills.onValueChanged.AddListener(match.SetSliderKills);
        match.MovingToggle.onValueChanged.AddListener(match.MovingToggleUpdate);
        match.StageDropdown.onValueChanged.AddListener(match.EnableCurrentMap);
        match.TargetDropdown.onValueChanged.AddListener(match.SwitchTarget);
        match.ButtonSizeSlider.onValueChanged.AddListener(scene.Customize.Resize);
        return scene;
    }

    /// <summary>
    /// A template: kept inactive, so Engine.Frame doesn't run it. Instantiate copies it, and the
    /// copy's Deleter.MainObj is repointed at the copy's root. TargetController.Fire deletes a
    /// plain target through that child Deleter.
    /// </summary>
    static GameObject PlainTarget()
    {
        var root = new GameObject("Target");
        root.tag = "Target";
        var mesh = new GameObject("Mesh", typeof(MeshRenderer), typeof(Deleter));
        mesh.GetComponent<Deleter>().MainObj = root;
        mesh.transform.SetParent(root.transform);
        root.SetActive(false);
        return root;
    }

    static GameObject HumanoidTarget()
    {
        // After Instantiate, HealthImg points at the copy's own Health image, since references
        // inside a copy are remapped.
        var root = new GameObject("Humanoid", typeof(HumanoidTargetScript), typeof(HumanoidMover));
        root.tag = "Target";
        new GameObject("Body", typeof(Animator)).transform.SetParent(root.transform);
        var canvas = new GameObject("Canvas", typeof(HumanCanvasLook));
        canvas.transform.SetParent(root.transform);
        var health = new GameObject("Health", typeof(RectTransform), typeof(Image));
        health.GetComponent<Image>().color = Color.green;
        health.transform.SetParent(canvas.transform);
        root.GetComponent<HumanoidTargetScript>().HealthImg = health.GetComponent<Image>();
        root.SetActive(false);
        return root;
    }

    // Runs the engine's frames for the given time.
    public static void Run(float seconds)
    {
        // Frames run while the accumulated time is below the request: 0.05 gives frames at t = 0,
        // 0.02 and 0.04, three in all. Zero or less runs none.
        for (float t = 0; t < seconds; t += Step) Engine.Frame(Step);
    }

    // One frame with the finger at that point of the screen.
    public static void Touch(TouchPhase phase, float x, float y)
    {
        // The touch exists for this one frame; Engine.Frame clears Touches afterwards.
        Engine.Touches.Add(new Touch { phase = phase, position = new Vector2(x, y) });
        Engine.Frame(Step);
    }

    // The camera angles (CameraSwipeRotate's xAngle, yAngle) that aim at a point.
    public static Vector2 AimAt(Vector3 point)
    {
        Vector3 d = (point - Camera.main.transform.position).normalized;
        // Yaw is atan2(dx, dz) and pitch is -asin(dy), the same convention as Transform.LookAt.
        // From the camera, a point straight ahead gives (0, 0), and one equally far right and
        // ahead gives yaw 45. A point above gives a negative pitch.
        return new Vector2(Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, -Mathf.Asin(d.y) * Mathf.Rad2Deg);
    }
}
