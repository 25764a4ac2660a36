/*
 * Drives a HUD compass from the local render character. Each frame it turns the dial by the
 * character's yaw, and it rewrites the coordinate and height text only when their floored values
 * change. Every 1.25 seconds it turns the game's day fraction into a quarter-hour clock and swaps
 * the sun and moon icons, labelled with the time of the next switch. Once the solar panel research
 * is finished, it also shows when solar panels turn on or off. The last* fields cache what is on
 * screen, so text and sprites are set only on change; Awake styles the widget and hides the solar
 * block before the first Update.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Compass : MonoBehaviour
{
    private void Awake()
    {
        this.applyStyle();

        // Both solar slots share one sprite; the two states differ only by the colors Update gives
        // them.
        this.uiImage_SPContainerState0.sprite = this.sprite_solarPanel;
        this.uiImage_SPContainerState1.sprite = this.sprite_solarPanel;

        // Stays hidden until Update finds the solar research finished.
        this.solarPanelContainer.SetActive(false);
    }

    private void Update()
    {
        // The character may not exist yet when the HUD starts. On this frame the code only fetches
        // it, and the next frame does the work with every cache still at its start value.
        if (this.character == null)
        {
            this.character = GameRoot.getClientRenderCharacter();
            return;
        }
        int x = Mathf.FloorToInt(this.character.transform.position.x);
        int y = Mathf.FloorToInt(this.character.transform.position.y);
        int z = Mathf.FloorToInt(this.character.transform.position.z);
        // X and Z share one label, so a change in either redraws both. The int.MaxValue start
        // values make the first pass always write.
        if (x != this.lastX || z != this.lastZ)
        {
            this.uiText_coords.setText(x.ToString() + " / " + z.ToString());
            this.lastX = x;
            this.lastZ = z;
        }
        if (y != this.lastY)
        {
            this.uiText_height.setText(PoMgr._po("COMPASS_HEIGHT", "Height: {0}", new object[]
            {
                y
            }));
            this.lastY = y;
        }
        // The rotor and the text container turn by the same yaw about the screen Z axis, so the
        // labels stay lined up with the dial.
        this.uiImage_rotor.transform.rotation = Quaternion.Euler(0f, 0f, this.character.transform.eulerAngles.y);
        this.compassRotationTextContainer.rotation = Quaternion.Euler(0f, 0f, this.character.transform.eulerAngles.y);
        // The timer starts at the interval, so the clock fills in on the first frame with a
        // character and then every 1.25 seconds.
        if (this.timeRefreshTimer >= CLOCK_REFRESH_INTERVAL_SECONDS)
        {
            // After dividing by 10000 the value is compared with fractions such as 0.25, so it is
            // used as 0..1 of a day. Example: 5625 gives 0.5625, time 13.5, hours 13 and minutes
            // 30, shown as "13:30".
            float dayPercentage = GameRoot.getDayPercentageFPM() / 10000f;
            this.time = dayPercentage * 24f;
            this.hours = (int)this.time;
            this.minutes = (int)((this.time - (float)this.hours) * 60f);
            // Minutes round down to a quarter hour: 12 becomes 0 and 44 becomes 30.
            if (this.minutes >= 0 && this.minutes < 15)
            {
                this.minutes = 0;
            }
            else if (this.minutes >= 15 && this.minutes < 30)
            {
                this.minutes = 15;
            }
            else if (this.minutes >= 30 && this.minutes < 45)
            {
                this.minutes = 30;
            }
            else
            {
                this.minutes = 45;
            }
            if (this.lastHours != this.hours || this.lastMinutes != this.minutes)
            {
                if (this.hours < 10)
                {
                    this.hours_string = "0" + this.hours;
                }
                else
                {
                    this.hours_string = this.hours.ToString();
                }
                // Only 0 needs padding, since 15, 30 and 45 already have two digits. Hours below
                // 10 get a leading zero above, so 7 becomes "07".
                if (this.minutes == 0)
                {
                    this.minutes_string = "00";
                }
                else
                {
                    this.minutes_string = this.minutes.ToString();
                }
                this.uiText_time.setText(this.hours_string + ":" + this.minutes_string);
                this.lastHours = this.hours;
                this.lastMinutes = this.minutes;
            }
            // 0.25 and 0.875 of 24 hours are 06:00 and 21:00, and both ends count as day.
            if (dayPercentage >= this.sunriseTimePercentage && dayPercentage <= this.sunsetTimePercentage)
            {
                this.newDayNightCycleState = 0;
            }
            else
            {
                this.newDayNightCycleState = 1;
            }
            if (this.lastDayNightCycleState != this.newDayNightCycleState)
            {
                // The first slot shows the current phase and the second the next one; the label
                // gives the time of the switch.
                if (this.newDayNightCycleState == 0)
                {
                    this.uiImage_sunContainerState0.sprite = this.sprite_sun;
                    this.uiImage_sunContainerState1.sprite = this.sprite_moon;
                    this.uiText_sunContainer.setText("21:00");
                }
                else
                {
                    this.uiImage_sunContainerState0.sprite = this.sprite_moon;
                    this.uiImage_sunContainerState1.sprite = this.sprite_sun;
                    this.uiText_sunContainer.setText("06:00");
                }
                this.lastDayNightCycleState = this.newDayNightCycleState;
            }
            // Research is polled on each refresh until it reports finished. After that the flag
            // stays true and is never checked again.
            if (!this.solarPowerIsResearched)
            {
                this.solarPowerIsResearched = ResearchSystem.isFinished(ItemTemplateManager.getResearchTemplateById(ResearchTemplate.generateStringHash("_base_solar_panel_i")), -1);
            }
            if (this.solarPowerIsResearched)
            {
                if (!this.solarPanelContainer.activeSelf)
                {
                    this.solarPanelContainer.SetActive(true);
                }
                // 0.33333334 and 0.7916667 of 24 hours are 08:00 and 19:00, the times written on
                // the label.
                if (dayPercentage >= this.solarPanelStartTimePercentage && dayPercentage <= this.solarPanelEndTimePercentage)
                {
                    this.newSolarPanelState = 0;
                }
                else
                {
                    this.newSolarPanelState = 1;
                }
                if (this.lastSolarPanelState != this.newSolarPanelState)
                {
                    // Green marks the active slot. Inside the window the first slot is green, and
                    // the label shows when the window ends.
                    if (this.newSolarPanelState == 0)
                    {
                        this.uiText_SPContainer.setText("19:00");
                        this.uiImage_SPContainerState0.color = ResourceDB.resourceLinker.color_green;
                        this.uiImage_SPContainerState1.color = ResourceDB.resourceLinker.color_red;
                    }
                    else
                    {
                        this.uiText_SPContainer.setText("08:00");
                        this.uiImage_SPContainerState0.color = ResourceDB.resourceLinker.color_red;
                        this.uiImage_SPContainerState1.color = ResourceDB.resourceLinker.color_green;
                    }
                    this.lastSolarPanelState = this.newSolarPanelState;
                }
            }
            // The reset runs only after a refresh, while the increment below runs on every frame
            // that has a character.
            this.timeRefreshTimer = 0f;
        }
        this.timeRefreshTimer += Time.deltaTime;
    }

    /// <summary>
    /// Makes the compass square and places and sizes the coordinate and height texts from the
    /// global UI preset; it is called once from Awake.
    /// </summary>
    private void applyStyle()
    {
        UIPresetTemplate uipresetTemplate = GlobalStateManager.getUIPreset();
        this.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2((float)uipresetTemplate.compass_sizePx, (float)uipresetTemplate.compass_sizePx);
        this.uiText_coords.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, (float)uipresetTemplate.compass_coordsYOffset);
        this.uiText_height.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, (float)uipresetTemplate.compass_heightYOffset);
        this.uiText_coords.tmp.fontSize = uipresetTemplate.compass_coordFontSize;
        this.uiText_height.tmp.fontSize = uipresetTemplate.compass_heightFontSize;
    }

    public Image uiImage_rotor;

    public Image uiImage_stator;

    public UIText uiText_coords;

    public UIText uiText_height;

    public UIText uiText_time;

    public Image uiImage_sunContainerState0;

    public Image uiImage_sunContainerState1;

    public Image uiImage_SPContainerState0;

    public Image uiImage_SPContainerState1;

    public UIText uiText_sunContainer;

    public UIText uiText_SPContainer;

    public Sprite sprite_sun;

    public Sprite sprite_moon;

    public Sprite sprite_solarPanel;

    public GameObject solarPanelContainer;

    private RenderCharacter character;

    public Transform compassRotationTextContainer;

    /// <summary>
    /// Starts at int.MaxValue so the first floored position differs and the labels get written.
    /// </summary>
    private int lastX = int.MaxValue;

    private int lastY = int.MaxValue;

    private int lastZ = int.MaxValue;

    private float time;

    private int hours;

    private int minutes;

    private string hours_string = "";

    private string minutes_string = "";

    /// <summary>
    /// -1 is outside every hour, minute and state value the code produces, so the first refresh
    /// always redraws.
    /// </summary>
    private int lastHours = -1;

    private int lastMinutes = -1;

    private int lastDayNightCycleState = -1;

    private int newDayNightCycleState;

    private int lastSolarPanelState = -1;

    private int newSolarPanelState;

    private float sunriseTimePercentage = 0.25f;

    private float sunsetTimePercentage = 0.875f;

    private float solarPanelStartTimePercentage = 0.33333334f;

    private float solarPanelEndTimePercentage = 0.7916667f;

    private const float CLOCK_REFRESH_INTERVAL_SECONDS = 1.25f;

    private float timeRefreshTimer = CLOCK_REFRESH_INTERVAL_SECONDS;

    private bool solarPowerIsResearched = false;
}
