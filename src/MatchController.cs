/*
 * Runs a single-player shooting-practice loop. The menu offers ranked rules, which are fixed, or
 * custom rules. StartMatch reads those settings, Update ends the match when the kill goal or time
 * limit is reached, and OpenEndGame shows the results and reports ranked times to the Google Play
 * Games leaderboard. MatchState tracks the flow, and TargetController's HitNum is the kill count.
 * The control layout and aim settings are re-read from the line-based settings file on each menu
 * or match transition, and purchase state gates ads and full-version options.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms;
using UnityStandardAssets.ImageEffects;
using GooglePlayGames;

public class MatchController : MonoBehaviour
{
    /// <summary>
    /// Tint given to whichever of the Ranked and Custom buttons is not selected.
    /// </summary>
    public Color DisabledColor;

    public int MatchState; //0 = in menus, 1 = in game
    public GameObject GameUI;
    public GameObject MenuUI;
    public GameObject SettingsUI;
    public GameObject EndGameUI;
    public GameObject CustomizeUI;
    public GameObject InGameInfoUI;

    //Ingame Menu Variables
    public InputField TimeInput;
    public InputField KillsInput;
    public Toggle TimedToggle;
    public Toggle MovingToggle;

    public Slider SliderTime;
    public Slider SliderKills;
    public Slider SliderSpeed;

    public Image RankedButtonImage;
    public Image CustomButtonImage;

    public RectTransform RankedButtonRect;
    public RectTransform CustomButtonRect;

    public Slider VerticalS;
    public Slider HorizontalS;
    public Slider Magnification;

    public RectTransform CustomizeFireButton;
    public RectTransform CustomizeScopeButton;

    public RectTransform FireButton;
    public RectTransform ScopeButton;

    public Slider ButtonSizeSlider;


    //Endgame Menu

    public Text EndGameMainText;
    public Text EndGameTimeText;
    public Text EndGameKillsText;

    //Match Controller
    public float CameraSpeed;
    /// <summary>
    /// Time limit in seconds, parsed from TimeInput; it is only checked when Timed is on.
    /// </summary>
    public float TimeToDo;
    /// <summary>
    /// Kills needed to win, parsed from KillsInput. Zero or less, including a failed parse, stops
    /// StartMatch from starting.
    /// </summary>
    public int KillsToDo;
    /// <summary>
    /// Copy of TargetController.HitNum, refreshed every match frame and at match end for the
    /// results screen.
    /// </summary>
    public int Kills;

    /// <summary>
    /// Time.time values at the start and end of the match; their difference is the shown and
    /// reported duration.
    /// </summary>
    float StartTime;
    float EndTime;

    bool Timed;
    bool Moving;


    /// <summary>
    /// Selects ranked rules. StartMatch refuses a ranked match unless the menu still holds the
    /// locked ranked values.
    /// </summary>
    bool RankedMatch;
    //ADS FULL
    public Button FullVersionButton;
    public GameObject FullVersionObject;

    /// <summary>
    /// Set by SetFullVersion and cleared by SetFreeVersion; it gates banners, interstitials and the
    /// target choice.
    /// </summary>
    bool IsFullVersion;
    //maps
    public Text Title;
    public Dropdown StageDropdown;
    /// <summary>
    /// Stage objects, matched to the dropdown choice by GameObject name in EnableCurrentMap.
    /// </summary>
    public GameObject[] Maps;

    public Dropdown TargetDropdown;

    public GameObject OfflineText;

    //interstitial ads
    float LastInterstitialTime;
    public float InterstitialTime;
    /// <summary>
    /// Records whether this match requested an interstitial, so only those matches show one and
    /// later delete it.
    /// </summary>
    bool InterstitialRequested;

    //time to display
    public GameObject TimeTextObject;
    public Text TimeText;
    public Text TimeTextTitle;
    public Text KillsText;

    public GameObject[] TargetModels;
    /// <summary>
    /// Index into TargetModels, taken from TargetDropdown; index 1 is treated as the humanoid
    /// target.
    /// </summary>
    int SelectedTarget;

    public Image InGameInfoButton;
    public Sprite InfoSprite;
    public Sprite CloseSprite;

    public RectTransform InfoTextFireButton;
    public RectTransform InfoTextScopeButton;

    TargetController TargetContrObj;

    /// <summary>
    /// Makes sure the countdown text turns red only once per match; StartMatch resets it.
    /// </summary>
    bool ColorChanged;

    AudioSource cameraAudio;

    void Start()
    {
        Advertisement.Initialize("YOUR_ADS_GAME_ID");
        TargetContrObj = GetComponent<TargetController>();
        SetupSettingsFile();
        // Backdates the last request past the interval so the first match qualifies. For example,
        // with InterstitialTime 120 and startup at 0, the value is -121, and a match started at 5
        // passes the check because -1 < 5.
        LastInterstitialTime = Time.time - InterstitialTime - 1.0F;
        IsFullVersion = false;

        MatchState = 0;

        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate((bool success) => {
            
        });
        cameraAudio = Camera.main.GetComponent<AudioSource>();
        // Starts in ranked mode, so Ranked locks the menu inputs to the ranked values.
        RankedMatch = true;
        Ranked();
    }
    /// <summary>
    /// Whether the in-game info panel is open; only InGameInfoToggle flips it.
    /// </summary>
    bool InGameInfo;
    void Update()
    {
        

        // Escape, which is also the Android back button, quits from the menus and aborts a running
        // match back to the menu.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if(MatchState == 0)
            {
                Application.Quit();
            }
            if (MatchState == 1)
            {
                EndMatch();
            }
        }
        
        // Outside matches the camera spins slowly as a menu backdrop.
        if (MatchState != 1) {
            Camera.main.transform.localEulerAngles = Camera.main.transform.localEulerAngles + new Vector3(0, CameraSpeed * Time.deltaTime, 0); }

        //Match Ends
        if (MatchState == 1 && TargetContrObj.HitNum >= KillsToDo)
        {
            EndTime = Time.time;
            Kills = TargetContrObj.HitNum;
            Debug.Log("Match won");
            MatchState = 0;
            Camera.main.gameObject.GetComponent<BlurOptimized>().enabled = true;
            Camera.main.gameObject.GetComponent<ScopeToggle>().DeScope();
            TargetContrObj.EndMatch();

            OpenEndGame(true);
        }

        // Fires on the first frame after the limit passes, so EndTime can run slightly past
        // StartTime + TimeToDo; OpenEndGame clamps the shown time.
        if (MatchState == 1 && Timed && StartTime + TimeToDo < Time.time)
        {
            EndTime = Time.time;
            Kills = TargetContrObj.HitNum;
            Debug.Log("Match lost");
            MatchState = 0;
            Camera.main.gameObject.GetComponent<BlurOptimized>().enabled = true;
            Camera.main.gameObject.GetComponent<ScopeToggle>().DeScope();
            TargetContrObj.EndMatch();

            OpenEndGame(false);
        }
        if (MatchState == 1)
        {
            if (Timed)
            {
                // With more than 10 seconds left the countdown shows whole seconds; after that it
                // shows one decimal in red. For example, with TimeToDo 20 and 12.34 s elapsed,
                // 7.66 s remain and the text reads 7.7.
                if (TimeToDo - (Time.time - StartTime) > 10)
                {
                    TimeText.text = "" + Mathf.Floor(TimeToDo - (Time.time - StartTime));
                }
                else
                {
                    if (!ColorChanged)
                    {
                        ColorChanged = true;
                        TimeText.color = Color.red;
                    }
                    TimeText.text = "" + (TimeToDo - (Time.time - StartTime)).ToString("F1");
                }
            }
            else
            {
                // Untimed matches count the elapsed time upward instead.
                TimeText.text = "" + (Time.time - StartTime).ToString("F1");
            }

            Kills = TargetContrObj.HitNum;

            // Shows the kills still needed rather than the kills made.
            KillsText.text = "" + (KillsToDo - Kills);
        }
    }

    /// <summary>
    /// Validates the menu values, reads the control layout from the settings file and passes the
    /// target setup to TargetController. Any rejection returns without changing MatchState, so the
    /// menu stays open.
    /// </summary>
    public void StartMatch()
    {
        if (!IsFullVersion)
        {
            DeleteBanner();
        }

        // Requests an interstitial only if InterstitialTime seconds have passed since the last
        // request. The flag set here decides whether OpenEndGame shows one.
        if (LastInterstitialTime + InterstitialTime < Time.time)
        {
            LastInterstitialTime = Time.time;

            RequestInterstitial();

            InterstitialRequested = true;
        }
        else
        {
            InterstitialRequested = false;
        }

        // TryParse sets the out value to 0 for invalid text, and the KillsToDo and TimeToDo checks
        // below then reject it.
        int.TryParse(KillsInput.text, out KillsToDo);
        float.TryParse(TimeInput.text, out TimeToDo);

        Timed = TimedToggle.isOn;
        Moving = MovingToggle.isOn;


        if (RankedMatch)
        {
            // A ranked match must keep what Ranked locks in: 10 kills, untimed, moving targets,
            // the first stage and the first target.
            if (KillsToDo != 10 || Timed || !Moving || StageDropdown.value != 0 || SelectedTarget != 0)
            {
                Debug.Log("Error");
                return;
            }
        }
        if (Timed) { TimeTextTitle.text = "Time Left"; } else { TimeTextTitle.text = "Time"; }

        if (KillsToDo > 0)
        {
            // The time limit only has to be positive when the match is timed.
            if (TimeToDo > 0 || !Timed)
            {

                
                string file = SettingsFile.ReadString();
                string[] lines = file.Split("\n"[0]);



                Camera.main.gameObject.GetComponent<BlurOptimized>().enabled = false;
                MatchState = 1;
                StartTime = Time.time;
                GameUI.SetActive(true);
                MenuUI.SetActive(false);

                FireButton.anchoredPosition = new Vector2(int.Parse(lines[3]), int.Parse(lines[4]));
                ScopeButton.anchoredPosition = new Vector2(int.Parse(lines[5]), int.Parse(lines[6]));
                FireButton.sizeDelta = new Vector2(int.Parse(lines[7]), int.Parse(lines[7]));
                ScopeButton.sizeDelta = new Vector2(int.Parse(lines[7]), int.Parse(lines[7]));


                
                // Places each info label at its button's inner lower corner, 5 units below. With
                // fire at (140,140), scope at (-140,140) and size 100, the labels land at (190,85)
                // and (-190,85).
                InfoTextFireButton.anchoredPosition = new Vector2(int.Parse(lines[3]) + int.Parse(lines[7]) / 2, int.Parse(lines[4]) - int.Parse(lines[7]) / 2 - 5 );
                InfoTextScopeButton.anchoredPosition = new Vector2(int.Parse(lines[5]) - int.Parse(lines[7]) / 2, int.Parse(lines[6]) - int.Parse(lines[7]) / 2 - 5 );

                TargetContrObj.TargetModel = TargetModels[SelectedTarget];
                if(SelectedTarget == 1) { TargetContrObj.HumanoidTarget = true; } else { TargetContrObj.HumanoidTarget = false; }

                // The target model and humanoid flag are set before InitMatch; MovingTarget is
                // assigned after it.
                TargetContrObj.InitMatch();
                TargetContrObj.MovingTarget = Moving;

                Kills = 0;

                // Resets the timer colour that the previous countdown may have turned red.
                TimeText.color = new Color(0.196F, 0.196F, 0.196F);
                ColorChanged = false;
                Camera.main.gameObject.GetComponent<CameraSwipeRotate>().enabled = true;
                // Replaces the menu spin with the angles held by CameraSwipeRotate, using its
                // yAngle as pitch and its xAngle as yaw.
                Camera.main.transform.rotation = Quaternion.Euler(Camera.main.gameObject.GetComponent<CameraSwipeRotate>().yAngle, Camera.main.gameObject.GetComponent<CameraSwipeRotate>().xAngle, 0);
            }
            
        }
    }

    /// <summary>
    /// Aborts a running match straight back to the menu without the results screen. It also turns
    /// off swipe aiming and closes the info panel and the scope.
    /// </summary>
    public void EndMatch()
    {
        Camera.main.gameObject.GetComponent<CameraSwipeRotate>().enabled = false;
        if (!IsFullVersion)
        {
            RequestBanner();
        }
        if (InGameInfo)
        {
            InGameInfoToggle();
        }
        Kills = TargetContrObj.HitNum;
        Debug.Log("Match lost");
        MatchState = 0;
        Camera.main.gameObject.GetComponent<BlurOptimized>().enabled = true;
        Camera.main.gameObject.GetComponent<ScopeToggle>().DeScope();
        GameUI.SetActive(false);
        MenuUI.SetActive(true);

        TargetContrObj.EndMatch();
    }

    public void OpenSettings()
    {
        SettingsUI.SetActive(true);

        string file = SettingsFile.ReadString();
        string[] lines = file.Split('\n');
        VerticalS.value = float.Parse(lines[0]);
        HorizontalS.value = float.Parse(lines[1]);
        Magnification.value = int.Parse(lines[2]);

        MenuUI.SetActive(false);
    }

    /// <summary>
    /// Copies the stored button positions and size onto the draggable preview buttons.
    /// </summary>
    public void Customize()
    {
        SettingsUI.SetActive(false);
        CustomizeUI.SetActive(true);

        string file = SettingsFile.ReadString();
        string[] lines = file.Split('\n');

        CustomizeFireButton.anchoredPosition = new Vector2(int.Parse(lines[3]), int.Parse(lines[4]));
        CustomizeScopeButton.anchoredPosition = new Vector2(int.Parse(lines[5]), int.Parse(lines[6]));
        CustomizeFireButton.sizeDelta = new Vector2(int.Parse(lines[7]), int.Parse(lines[7]));
        CustomizeScopeButton.sizeDelta = new Vector2(int.Parse(lines[7]), int.Parse(lines[7]));
    }

    public void CloseCustomize()
    {
        string file = SettingsFile.ReadString();
        string[] lines = file.Split('\n');

        SettingsFile.WriteString(lines[0], false);
        SettingsFile.WriteString(lines[1], true);
        SettingsFile.WriteString(lines[2], true);
        SettingsFile.WriteString(Mathf.Floor(CustomizeFireButton.anchoredPosition.x) + "", true);
        SettingsFile.WriteString(Mathf.Floor(CustomizeFireButton.anchoredPosition.y) + "", true);

        SettingsFile.WriteString(Mathf.Floor(CustomizeScopeButton.anchoredPosition.x) + "", true);
        SettingsFile.WriteString(Mathf.Floor(CustomizeScopeButton.anchoredPosition.y) + "", true);

        SettingsFile.WriteString((int)ButtonSizeSlider.value + "", true);

        SettingsUI.SetActive(true);
        CustomizeUI.SetActive(false);
    }

    public void CloseSettings()
    {
        string file = SettingsFile.ReadString();
        string[] lines = file.Split('\n');
        SettingsFile.WriteString(VerticalS.value + "", false);
        SettingsFile.WriteString(HorizontalS.value + "", true);
        SettingsFile.WriteString(Magnification.value + "", true);

        SettingsFile.WriteString(lines[3], true);
        SettingsFile.WriteString(lines[4], true);
        SettingsFile.WriteString(lines[5], true);
        SettingsFile.WriteString(lines[6], true);
        SettingsFile.WriteString(lines[7], true);

        SettingsUI.SetActive(false);
        MenuUI.SetActive(true);
        Camera.main.SendMessage("UpdateSettings");
    }

    /// <summary>
    /// Shows the results after a win or timeout. By this point Update has already set MatchState to
    /// 0 and ended the match in TargetController.
    /// </summary>
    void OpenEndGame(bool Won)
    {
        // Mutes camera audio while the results and any interstitial are shown; CloseEndGame
        // restores it.
        cameraAudio.volume = 0;
        if (InGameInfo)
        {
            InGameInfoToggle();
        }

        if (InterstitialRequested && !IsFullVersion)
        {
            ShowInterstitial();
        }
        Camera.main.gameObject.GetComponent<CameraSwipeRotate>().enabled = false;
        GameUI.SetActive(false);
        EndGameUI.SetActive(true);
        if (Timed)
        {
            // Timed durations are capped at the limit. With TimeToDo 20 and a measured 20.016 s,
            // the text reads 20.00.
            EndGameTimeText.text = "" + (Mathf.Min(EndTime - StartTime, TimeToDo)).ToString("F2");
        }
        else
        {
            EndGameTimeText.text = "" + (EndTime - StartTime).ToString("F2");
        }

        EndGameKillsText.text = "" + (Kills);
        if (RankedMatch)
        {
            // Ranked matches are untimed, so the score is the time taken to reach 10 kills, in
            // hundredths of a second and truncated; 12.345 s is reported as 1234.
            Social.ReportScore((int)((EndTime - StartTime) * 100), "YOUR_LEADERBOARD_ID", (bool success) => {
            });
        }
        if (Won)
        {
            EndGameMainText.text = "Well Done";
        }
        else
        {
            EndGameMainText.text = "You Lost";
        }
    }

    public void CloseEndGame()
    {
        cameraAudio.volume = 1;
        if (InterstitialRequested && !IsFullVersion)
        {
            DeleteInterstitial();
        }
        RequestBanner();
        EndGameUI.SetActive(false);
        MenuUI.SetActive(true);
    }

    void RequestBanner()
    {

    }

    void DeleteBanner()
    {

    }

    void RequestInterstitial()
    {
        Debug.Log("Requesting ad");
    }

    /// <summary>
    /// Shows the ad only if the "video" placement is ready, and silences target audio first so it
    /// doesn't play over the ad.
    /// </summary>
    void ShowInterstitial()
    {
        if (Advertisement.IsReady("video"))
        {
            TargetContrObj.StopAudio();

            Debug.Log("Showing ad");
            Advertisement.Show("video");
        }
    }

    void DeleteInterstitial()
    {
        Debug.Log("Deleting ad");

    }

    /// <summary>
    /// Applies either the locked ranked rules or the editable custom defaults, depending on
    /// RankedMatch. It is called after every mode or version change.
    /// </summary>
    void Ranked()
    {
        if (RankedMatch)
        {
            TimeInput.text = "0";
            KillsInput.text = "10";
            TimedToggle.isOn = false;
            MovingToggle.isOn = true;
            TimeInput.interactable = false;
            KillsInput.interactable = false;
            TimedToggle.interactable = false;
            MovingToggle.interactable = false;
            StageDropdown.value = 0;
            StageDropdown.interactable = false;
            Debug.Log("yaya");

            TargetDropdown.value = 0;
            TargetDropdown.interactable = false;

            SliderKills.interactable = false;
            SliderTime.interactable = false;
            SliderSpeed.interactable = false;
        }
        else
        {
            TimeInput.text = "20";
            KillsInput.text = "5";
            TimedToggle.isOn = true;
            TimeInput.interactable = true;
            KillsInput.interactable = true;
            TimedToggle.interactable = true;
            MovingToggle.interactable = true;
            RankedMatch = false;
            StageDropdown.value = 0;
            StageDropdown.interactable = true;
            TargetDropdown.value = 0;

            SliderKills.interactable = true;
            SliderTime.interactable = true;
            SliderSpeed.interactable = true;

            // In custom mode the target choice is unlocked only for the full version.
            if (IsFullVersion)
            {
                TargetDropdown.interactable = true;
            }

        }
    }
    public void ShowLeaderboards()
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
    }

    /// <summary>
    /// Called from PurchaseController when a full-version receipt is found. It hides the purchase
    /// offer and unlocks stage and target choice, then Ranked reapplies the current mode's locks.
    /// </summary>
    public void SetFullVersion()
    {

        DeleteBanner();
        OfflineText.SetActive(false);
        Debug.Log("SetFull");
        IsFullVersion = true;
        FullVersionObject.SetActive(false);
        Title.text = "Aim Trainer +";

        StageDropdown.interactable = true;
        TargetDropdown.interactable = true;

        Ranked();

    }
    /// <summary>
    /// Called from PurchaseController when no receipt is found; a banner is requested only while in
    /// the menus.
    /// </summary>
    public void SetFreeVersion()
    {
        OfflineText.SetActive(false);
        IsFullVersion = false;
        FullVersionObject.SetActive(true);

        StageDropdown.interactable = true;
        TargetDropdown.interactable = false;

        if (MatchState == 0)
        {
            RequestBanner();
        }
        Ranked();
    }

    /// <summary>
    /// Activates the map whose GameObject name matches the dropdown choice and deactivates the
    /// rest; unknown indices fall back to BuildingsStage. Spawns are refreshed afterwards so
    /// TargetController uses the active map.
    /// </summary>
    public void EnableCurrentMap()
    {
        string MapName;
        switch(StageDropdown.value)
        {
            case 0:
                MapName = "BuildingsStage";
                break;
            case 1:
                MapName = "ShootingRangeStage";
                break;
            case 2:
                MapName = "Room";
                break;
            case 3:
                MapName = "LongRange";
                break;
            default:
                MapName = "BuildingsStage";
                break;
        }

        foreach (GameObject Map in Maps)
        {
            Debug.Log(Map.name);
            if (Map.name != MapName)
            {
                Map.SetActive(false);
            }
            else
            {
                Map.SetActive(true);
            }
        }

        TargetContrObj.UpdateSpawns();
    }

    public void SwitchTarget()
    {
        SelectedTarget = TargetDropdown.value;
    }

    void SetupSettingsFile()
    {
        string file = SettingsFile.ReadString();
        string[] lines = file.Split("\n" [0] );


        try
        {
            int.Parse(lines[6]);
        }
        catch(System.Exception)
        {
            SettingsFile.WriteString("140", true);
            SettingsFile.WriteString("140", true);
            SettingsFile.WriteString("-140", true);
            SettingsFile.WriteString("140", true);
        }

        try
        {
            int.Parse(lines[7]);
        }
        catch (System.Exception)
        {
            SettingsFile.WriteString("100", true);
        }
    }

    /// <summary>
    /// The slider callbacks copy the slider value, truncated to an integer, into the text field
    /// that StartMatch parses.
    /// </summary>
    public void SetSliderTime()
    {
        TimeInput.text = (int)SliderTime.value + "";
    }

    public void SetSliderKills()
    {
        KillsInput.text = (int)SliderKills.value + "";
    }

    /// <summary>
    /// The speed slider can only be used while targets move.
    /// </summary>
    public void MovingToggleUpdate()
    {
        if(MovingToggle.isOn)
        {
            SliderSpeed.interactable = true;
        }
        else
        {
            SliderSpeed.interactable = false;
        }
    }

    /// <summary>
    /// Shows the selected mode button in white and 10 units taller than the other one.
    /// </summary>
    public void RankedPressed()
    {
        RankedMatch = true;
        RankedButtonImage.color = Color.white;
        CustomButtonImage.color = DisabledColor;

        RankedButtonRect.sizeDelta = new Vector2(250, 80);
        CustomButtonRect.sizeDelta = new Vector2(250, 70);

        Ranked();
    }

    public void CustomPressed()
    {
        RankedMatch = false;
        RankedButtonImage.color = DisabledColor;
        CustomButtonImage.color = Color.white;

        RankedButtonRect.sizeDelta = new Vector2(250, 70);
        CustomButtonRect.sizeDelta = new Vector2(250, 80);
        Ranked();
    }

    /// <summary>
    /// Switches the info panel's visibility and swaps the button's icon between info and close.
    /// </summary>
    public void InGameInfoToggle()
    {
        if(InGameInfo)
        {
            InGameInfoUI.SetActive(false);
            InGameInfoButton.sprite = InfoSprite;
        }
        else
        {
            InGameInfoUI.SetActive(true);
            InGameInfoButton.sprite = CloseSprite;
        }
        InGameInfo = !InGameInfo;
    }
}
