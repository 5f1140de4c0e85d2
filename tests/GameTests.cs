using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The engine stand-in keeps its scene in static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Field initializers run per instance, and xUnit builds a new instance for every test, so each
    /// test saves its settings in its own empty folder.
    /// </summary>
    string data = Directory.CreateTempSubdirectory().FullName;
    Scene scene;
    MatchController match;

    /// <summary>
    /// The store controller is a private static field, reached by reflection so tests can reset it
    /// and read its products.
    /// </summary>
    static readonly FieldInfo Store = typeof(PurchaseController).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static);

    public GameTests() => Load();

    // Loads the scene over this test's data folder and runs its first frame, as a new start of the game.
    void Load()
    {
        // Because the field is static, a controller left by an earlier test or an earlier Load
        // would still be set when the scene is built, unless it is cleared here.
        Store.SetValue(null, null);
        scene = Scene.Build(data);
        match = scene.Match;
        Engine.Frame(Scene.Step);
    }

    /// <summary>
    /// Settings.txt holds one number per line: the vertical and horizontal sensitivity, the scope
    /// magnification, the fire button's x and y, the scope button's x and y, then the button size.
    /// </summary>
    string[] Settings => File.ReadAllLines(Path.Combine(data, "Settings.txt"));
    /// <summary>
    /// Single throws unless exactly one object carries the Target tag, so any test using it fails
    /// if a hit target keeps its tag beside its replacement.
    /// </summary>
    static GameObject LiveTarget => GameObject.FindGameObjectsWithTag("Target").Single();

    // Swipes the camera onto the point, in steps that stay under MaxSwipe.
    void AimAt(Vector3 point)
    {
        Vector2 aim = Scene.AimAt(point);
        CameraSwipeRotate swipe = scene.Swipe;
        // A pixel turns 36 * speed / screen size degrees, as the swipe test shows: at speed 7.5 on
        // an 800-pixel width, 13.5 degrees to the right takes 13.5 * 800 / 270 = 40 pixels.
        float dx = (aim.x - swipe.xAngle) * Screen.width / (36 * swipe.speedx);
        // To raise yAngle to a larger aim.y the finger must move to a smaller y, so this
        // difference runs the other way from the x line.
        float dy = (swipe.yAngle - aim.y) * Screen.height / (18 * swipe.speedy);
        // One step for each full 15 degrees of the larger turn, plus one, so a 40-degree turn
        // gives 2 + 1 = 3 steps.
        int steps = (int)(Math.Max(Math.Abs(aim.x - swipe.xAngle), Math.Abs(aim.y - swipe.yAngle)) / 15) + 1;
        // Every path begins with a new touch at the same point, and step i lands at i / steps of
        // the whole offset from it.
        Scene.Touch(TouchPhase.Began, 400, 240);
        for (int i = 1; i <= steps; i++) Scene.Touch(TouchPhase.Moved, 400 + dx * i / steps, 240 + dy * i / steps);
    }

    /// <summary>
    /// Sets the custom options through the widgets, then starts the match and runs one frame, so
    /// the first target exists before the test looks for it.
    /// </summary>
    void StartCustom(int kills, bool moving = false, int stage = 0, int target = 0)
    {
        match.CustomPressed();
        match.SliderKills.value = kills;
        match.MovingToggle.isOn = moving;
        match.StageDropdown.value = stage;
        match.TargetDropdown.value = target;
        match.StartMatch();
        Engine.Frame(Scene.Step);
    }

    // The test's own receipt, then the store's purchase callback.
    void UnlockFullVersion()
    {
        // Gives the catalogue's fullversion product a receipt and passes it straight to
        // ProcessPurchase, so the unlock runs without going through BuyFull.
        Product full = ((IStoreController)Store.GetValue(null)).products.WithID("fullversion");
        full.receipt = "test receipt";
        match.GetComponent<PurchaseController>().ProcessPurchase(new PurchaseEventArgs(full));
    }

    [Fact]
    public void FirstStartWritesDefaultsStaysFreeAndAsksForConsent()
    {
        Assert.Equal(new[] { "75", "75", "3", "140", "140", "-140", "140", "100" }, Settings);
        Assert.Equal("", match.Title.text);
        Assert.False(match.TargetDropdown.interactable);
        Assert.True(match.FullVersionObject.activeSelf);
        // The menu opens on the ranked values, and the ranked test below wins after ten kills.
        Assert.Equal(("0", "10"), (match.TimeInput.text, match.KillsInput.text));
        Assert.False(match.TimedToggle.isOn);
        Assert.True(match.MovingToggle.isOn);
        Assert.False(match.TimeInput.interactable || match.KillsInput.interactable || match.StageDropdown.interactable);
        Assert.True(scene.Privacy.privacyUI.activeSelf);

        scene.Privacy.Consent();
        Assert.False(scene.Privacy.privacyUI.activeSelf);
        // Loading again counts as a second start: the consent is remembered and the file stays at
        // eight lines.
        Load();
        Assert.Equal(8, Settings.Length);
        Assert.False(scene.Privacy.privacyUI.activeSelf);
    }

    [Fact]
    public void OlderSettingsFileGetsOnlyTheMissingLines()
    {
        // The file is one line short, so its seven values must stay and only the button size
        // default, 100, is added.
        File.WriteAllLines(Path.Combine(data, "Settings.txt"), new[] { "50", "60", "2", "10", "20", "-30", "40" });
        Load();
        Assert.Equal(new[] { "50", "60", "2", "10", "20", "-30", "40", "100" }, Settings);
    }

    [Fact]
    public void CustomSetupUnlocksAndRankedRefusesChangedValues()
    {
        match.CustomPressed();
        // The custom preset switches to 20 and 5 and unlocks the fields that stay read-only under
        // ranked.
        Assert.Equal(("20", "5"), (match.TimeInput.text, match.KillsInput.text));
        Assert.True(match.TimedToggle.isOn && match.KillsInput.interactable && match.StageDropdown.interactable);
        match.SliderTime.value = 45;
        match.SliderKills.value = 7;
        Assert.Equal(("45", "7"), (match.TimeInput.text, match.KillsInput.text));
        match.MovingToggle.isOn = false;
        // The speed slider can only be used while moving targets are on.
        Assert.False(match.SliderSpeed.interactable);
        match.MovingToggle.isOn = true;
        Assert.True(match.SliderSpeed.interactable);

        match.RankedPressed();
        // Ranked values are fixed, so editing kills to 3 makes StartMatch refuse: MatchState stays
        // 0 and no target appears.
        match.KillsInput.text = "3";
        match.StartMatch();
        Assert.Equal(0, match.MatchState);
        Assert.False(match.GameUI.activeSelf);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Target"));

        match.CustomPressed();
        // An empty kills field is refused in custom too, and the camera swipe stays off because no
        // match started.
        match.KillsInput.text = "";
        match.StartMatch();
        Assert.Equal(0, match.MatchState);
        Assert.False(scene.Swipe.enabled);
    }

    [Fact]
    public void HittingEveryTargetWinsTheMatch()
    {
        StartCustom(2);
        GameObject first = LiveTarget;
        AimAt(first.transform.position);
        scene.Targets.Fire();
        Assert.Equal(1, scene.Targets.HitNum);
        // The hit target loses its tag at once, so LiveTarget now finds only the replacement,
        // which spawns somewhere else.
        Assert.Equal("Untagged", first.tag);
        GameObject second = LiveTarget;
        Assert.NotEqual(first.transform.position, second.transform.position);
        Scene.Run(0.15f);
        // At 0.15 s the hit target is part way through fading, and its green value equals red's,
        // which is 0.
        Assert.InRange(first.GetComponentInChildren<MeshRenderer>().material.color.a, 0.1f, 0.9f);
        Assert.Equal(Color.red.g, first.GetComponentInChildren<MeshRenderer>().material.color.g);
        Scene.Run(0.2f);
        // After 0.35 s in all the object is destroyed, which shows as equality with null.
        Assert.True(first == null);
        Assert.Equal("1", match.KillsText.text);

        AimAt(second.transform.position);
        scene.Targets.Fire();
        // The second of the two kills ends the match on the next frame.
        Engine.Frame(Scene.Step);
        Assert.Equal(0, match.MatchState);
        Assert.True(match.EndGameUI.activeSelf);
        Assert.Equal("Well Done", match.EndGameMainText.text);
        Assert.Equal("2", match.EndGameKillsText.text);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Target"));
    }

    [Fact]
    public void FireMissesAwayFromTheTargetOnADyingTargetAndOutsideAMatch()
    {
        StartCustom(5);
        GameObject target = LiveTarget;
        // A shot three units above the target misses and leaves HitNum at 0, though the shot sound
        // still plays.
        AimAt(target.transform.position + new Vector3(0, 3, 0));
        scene.Targets.Fire();
        Assert.Equal(0, scene.Targets.HitNum);
        Assert.True(match.GetComponent<AudioSource>().isPlaying);

        AimAt(target.transform.position);
        scene.Targets.Fire();
        // A second shot at the same target, already hit, adds nothing.
        scene.Targets.Fire();
        Assert.Equal(1, scene.Targets.HitNum);

        match.EndMatch();
        // After EndMatch a shot counts nothing.
        scene.Targets.Fire();
        Assert.Equal(1, scene.Targets.HitNum);
    }

    [Fact]
    public void TimeRunningOutLosesTheMatch()
    {
        match.CustomPressed();
        match.SliderTime.value = 12;
        match.StartMatch();
        Scene.Run(0.5f);
        // With 11.5 s left the clock shows only the whole seconds, 11, and is not yet red.
        Assert.Equal("11", match.TimeText.text);
        Assert.NotEqual(Color.red, match.TimeText.color);
        Scene.Run(2);
        // With 9.5 s left the clock turns red and shows a decimal point.
        Assert.Equal(Color.red, match.TimeText.color);
        Assert.Contains(".", match.TimeText.text);
        Scene.Run(9.6f);
        Assert.Equal("You Lost", match.EndGameMainText.text);
        // After 12.1 s in all the time is up, and the end screen shows the 12-second limit with
        // two decimals and no kills.
        Assert.Equal("12.00", match.EndGameTimeText.text);
        Assert.Equal("0", match.EndGameKillsText.text);
    }

    [Fact]
    public void RankedWinReportsItsTimeToTheLeaderboard()
    {
        // With no preset chosen the ranked values apply: moving targets, and ten kills to win.
        match.StartMatch();
        Engine.Frame(Scene.Step);
        Assert.True(scene.Targets.MovingTarget);
        for (int kill = 0; kill < 10; kill++)
        {
            AimAt(LiveTarget.transform.position);
            AimAt(LiveTarget.transform.position);
            scene.Targets.Fire();
        }
        Engine.Frame(Scene.Step);
        Assert.Equal("Well Done", match.EndGameMainText.text);
        // The board receives the time in hundredths, so 12.34 shown gives 1234, with one either
        // way allowed for float parsing.
        long expected = (long)(float.Parse(match.EndGameTimeText.text) * 100);
        Assert.InRange(PlayGamesPlatform.Instance.Boards["YOUR_LEADERBOARD_ID"].Last(), expected - 1, expected + 1);
    }

    [Fact]
    public void EscapeEndsAMatchAndQuitsFromTheMenu()
    {
        StartCustom(5);
        // Escape during a match returns to the menu and clears the targets, and a second Escape on
        // the menu asks to quit.
        Engine.KeysUp.Add(KeyCode.Escape);
        Engine.Frame(Scene.Step);
        Assert.Equal(0, match.MatchState);
        Assert.True(match.MenuUI.activeSelf && !match.GameUI.activeSelf);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Target"));
        Assert.False(Application.quitRequested);
        Engine.KeysUp.Add(KeyCode.Escape);
        Engine.Frame(Scene.Step);
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void SwipesTurnTheCameraWithinTheirLimits()
    {
        StartCustom(5);
        Transform cam = Camera.main.transform;
        Scene.Touch(TouchPhase.Began, 400, 240);
        // 40 pixels of 800 at speed 7.5 turn 40 * 270 / 800 degrees.
        Scene.Touch(TouchPhase.Moved, 440, 240);
        Assert.Equal(13.5f, scene.Swipe.xAngle, 3);
        Assert.Equal(13.5f, cam.eulerAngles.y, 2);
        // A further jump of 200 pixels in one move is ignored, so the angle stays at 13.5.
        Scene.Touch(TouchPhase.Moved, 640, 240);
        Assert.Equal(13.5f, scene.Swipe.xAngle, 3);
        // Moving the finger down in 60-pixel steps raises yAngle until it stops at 90, and moving
        // it up stops it at -90.
        for (int y = 180; y >= -180; y -= 60) Scene.Touch(TouchPhase.Moved, 640, y);
        Assert.Equal(90f, scene.Swipe.yAngle);
        for (int y = -120; y <= 900; y += 60) Scene.Touch(TouchPhase.Moved, 640, y);
        Assert.Equal(-90f, scene.Swipe.yAngle);

        for (int y = 840; y >= 600; y -= 60) Scene.Touch(TouchPhase.Moved, 640, y);
        float pitch = scene.Swipe.yAngle;
        scene.Targets.Fire();
        Engine.Frame(Scene.Step);
        // The shot kicks the camera 1 to 2 degrees upward against the stored pitch. AimAt of a
        // point just ahead of the camera reads the pitch the camera actually has.
        Assert.InRange(pitch - Scene.AimAt(cam.position + cam.forward).y, 1f, 2f);
        Scene.Run(0.3f);
        Assert.Equal(pitch, scene.Swipe.yAngle);
        // After 0.3 s the kick has settled to within half a degree, and yAngle itself never
        // changed.
        Assert.InRange(pitch - Scene.AimAt(cam.position + cam.forward).y, -0.01f, 0.5f);
    }

    [Fact]
    public void ScopeZoomsAndSlowsTheSwipeWithTheSavedMagnification()
    {
        StartCustom(5);
        scene.Scope.Toggle();
        Assert.Equal(20f, Camera.main.fieldOfView);
        // When scoped, the swipe speed drops to 0.3 of the saved 7.5.
        Assert.Equal(7.5f * 0.3f, scene.Swipe.speedx, 4);
        Assert.True(scene.Scope.CrossHairScope.activeSelf);
        scene.Scope.DeScope();
        Assert.Equal(60f, Camera.main.fieldOfView);
        Assert.Equal(7.5f, scene.Swipe.speedy, 4);
        Assert.True(scene.Scope.CrossHairNormal.activeSelf);

        match.EndMatch();
        match.OpenSettings();
        match.Magnification.value = 1;
        match.CloseSettings();
        scene.Scope.Toggle();
        Assert.Equal(40f, Camera.main.fieldOfView);
    }

    [Fact]
    public void SettingsShowAndSaveTheSensitivity()
    {
        match.OpenSettings();
        Assert.True(match.SettingsUI.activeSelf && !match.MenuUI.activeSelf);
        Assert.Equal((75f, 75f, 3f), (match.VerticalS.value, match.HorizontalS.value, match.Magnification.value));
        match.VerticalS.value = 40;
        match.HorizontalS.value = 60;
        match.CloseSettings();
        Assert.Equal(new[] { "40", "60", "3", "140", "140", "-140", "140", "100" }, Settings);
        // Swipe speeds are a tenth of the slider values: 40 gives speedx 4 and 60 gives speedy 6,
        // just as the default 75 gives 7.5.
        Assert.Equal((4f, 6f), (scene.Swipe.speedx, scene.Swipe.speedy));
        Assert.True(match.MenuUI.activeSelf);
    }

    [Fact]
    public void CustomizedButtonsAreSavedAndUsedInTheNextMatch()
    {
        match.OpenSettings();
        match.Customize();
        scene.Customize.ScopeDown();
        scene.Customize.FireDown();
        // Both buttons are pressed, but this single drag moves only the scope button, from (-140,
        // 140) to (-150, 250). The fire button stays at (140, 140).
        Scene.Touch(TouchPhase.Moved, 600, 300);
        scene.Customize.ScopeUp();
        scene.Customize.FireUp();
        Assert.Equal(new Vector2(-150, 250), match.CustomizeScopeButton.anchoredPosition);
        Assert.Equal(new Vector2(140, 140), match.CustomizeFireButton.anchoredPosition);
        match.ButtonSizeSlider.value = 80;
        match.CloseCustomize();
        // The sixth to eighth values now hold the dragged scope position and the size 80.
        Assert.Equal(new[] { "75", "75", "3", "140", "140", "-150", "250", "80" }, Settings);

        match.CloseSettings();
        StartCustom(5);
        Assert.Equal(new Vector2(-150, 250), match.ScopeButton.anchoredPosition);
        // The saved size becomes the fire button's sizeDelta in the next match.
        Assert.Equal(new Vector2(80, 80), match.FireButton.sizeDelta);

        // ResetPos restores the default positions and size in the customize view.
        scene.Customize.ResetPos();
        Assert.Equal(new Vector2(-140, 140), match.CustomizeScopeButton.anchoredPosition);
        Assert.Equal(new Vector2(100, 100), match.CustomizeFireButton.sizeDelta);
    }

    [Fact]
    public void MapsAndMovingTargets()
    {
        StartCustom(5, moving: true, stage: 2);
        // Stage index 2 shows only the map named Room.
        Assert.Equal(new[] { "Room" }, match.Maps.Where(m => m.activeSelf).Select(m => m.name));
        Vector3 start = LiveTarget.transform.position;
        Assert.Equal(24f, start.z);
        Scene.Run(1);
        // Left alone, a moving target covers about 2 units in one second.
        Assert.Equal(2f, (LiveTarget.transform.position - start).magnitude, 1);
    }

    [Fact]
    public void HumanoidTargetLosesHealthWalksAndDies()
    {
        // Humanoid targets need the full version, because without it the target dropdown is
        // locked.
        UnlockFullVersion();
        StartCustom(5, moving: true, target: 1);
        GameObject human = LiveTarget;
        HumanoidTargetScript health = human.GetComponent<HumanoidTargetScript>();
        Scene.Run(0.2f);
        Assert.True(human.GetComponentInChildren<Animator>().GetBool("Running"));
        AimAt(human.transform.position);
        AimAt(human.transform.position);
        scene.Targets.Fire();
        Engine.Frame(Scene.Step);
        // One hit takes 34 health: the bar shrinks to 0.66 and its red value rises to 1 - 0.66 =
        // 0.34.
        Assert.Equal(66f, health.Health);
        Assert.Equal(0.66f, health.HealthImg.rectTransform.localScale.x, 3);
        Assert.Equal(0.34f, health.HealthImg.color.r, 3);
        scene.Targets.Fire();
        scene.Targets.Fire();
        // Three hits take 102 of the 100 health, and only the kill is counted, so HitNum is 1.
        Assert.Equal(1, scene.Targets.HitNum);
        Engine.Frame(Scene.Step);
        Assert.True(human == null);
        // The next frame destroys the dead humanoid, and a new humanoid target takes its place.
        Assert.NotNull(LiveTarget.GetComponent<HumanoidTargetScript>());
    }

    [Fact]
    public void PurchaseIsRefusedUnpaidAndAReceiptUnlocksTheFullVersion()
    {
        // BuyFull alone, with no receipt, unlocks nothing.
        match.GetComponent<PurchaseController>().BuyFull();
        match.CustomPressed();
        Assert.False(match.TargetDropdown.interactable);
        Assert.True(match.FullVersionObject.activeSelf);

        UnlockFullVersion();
        match.CustomPressed();
        Assert.Equal("Aim Trainer +", match.Title.text);
        Assert.True(match.TargetDropdown.interactable);
        Assert.False(match.FullVersionObject.activeSelf);
    }

    [Fact]
    public void InfoToggleSwapsItsPanelAndClosesAtTheEnd()
    {
        StartCustom(5);
        match.InGameInfoToggle();
        Assert.True(match.InGameInfoUI.activeSelf);
        // The button shows the close sprite while the panel is open and the info sprite while it
        // is shut.
        Assert.Same(match.CloseSprite, match.InGameInfoButton.sprite);
        match.InGameInfoToggle();
        Assert.False(match.InGameInfoUI.activeSelf);
        Assert.Same(match.InfoSprite, match.InGameInfoButton.sprite);
        match.InGameInfoToggle();
        // The panel is left open here, and ending the match closes it.
        match.EndMatch();
        Assert.False(match.InGameInfoUI.activeSelf);
    }

    [Fact]
    public void OnlyPositiveStatusesSucceed()
    {
        Assert.True(CommonTypesUtil.StatusIsSuccess(ResponseStatus.Success));
        Assert.False(CommonTypesUtil.StatusIsSuccess(ResponseStatus.InternalError));
        Assert.False(CommonTypesUtil.StatusIsSuccess(ResponseStatus.NotAuthorized));
    }
}
