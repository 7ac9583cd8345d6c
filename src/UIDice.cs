/*
 * Drives a physics die from a hold-and-release roll button. While the button is held, a power bar
 * swings back and forth and moves a marker along an arc; on release the die is launched with a
 * velocity scaled by that power. FixedUpdate then waits for the body to rest, raycasts onto the
 * die layer to read the face it hits, plays a voice clip and passes the number to the single
 * registered handler. State runs Idle → Press → Roll → Result, and ShowDice or HideDice set it
 * back to Idle. Roll is a second entry point that skips the button and the roll cost and uses
 * random power.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDice : MonoBehaviour
{
    public enum eDiceState
    {
        Idle,
        Press,
        Roll,
        Result
    }

    public delegate void DiceHandler(int dice);

    /// <summary>
    /// Seconds the rigidbody must stay asleep without waking before the result is read; any wake-up
    /// resets the count.
    /// </summary>
    const float DiceSleepDelay = 0.1f;

    public Button btnRoll;
    public Transform tmDice;
    public Rigidbody bodyDice;
    public Slider barPower;
    public new Renderer renderer;
    public Material[] matDice;

    public Vector3 dicePosition;
    public Vector3 diceVelocity;

    public RectTransform rtmPower;
    /// <summary>
    /// Three arc points for the power marker: start, peak and end.
    /// </summary>
    public Vector2[] posPower;
    /// <summary>
    /// Marker rotation at power 0 and at power 1.
    /// </summary>
    public float[] anglePower;

    /// <summary>
    /// Launch velocity at zero power; DiceAddVelocity is scaled by power (0..1) and added, so power
    /// 0.5 gives (-11, 15, 10).
    /// </summary>
    private static Vector3 DiceInitialVelocity = new Vector3(-10f, 14f, 10f);
    private static Vector3 DiceAddVelocity = new Vector3(-2f, 2f, 0f);
    protected const float speed = 10f;
    protected bool direction = true;

    #region Property

    public static UIDice Instance { get; private set; }

    public eDiceState State { get; private set; }

    /// <summary>
    /// Holds one handler only, because SetOnDice assigns rather than adds.
    /// </summary>
    private event DiceHandler onDice;

    #endregion

    protected void Awake()
    {
        Instance = this;
        State = eDiceState.Idle;
    }

    protected void Start()
    {
        Player.Instance.AddOnMoved((room) => { });

        ChangeDice();
    }

    protected void FixedUpdate()
    {
        var deltaTime = Time.deltaTime;

        if (State == eDiceState.Press)
        {
            // Moves the bar 3 units per second. The flip below relies on the slider clamping to
            // exactly 0 or 1 at the ends of its range.
            barPower.value += (direction ? -3f : 3f) * deltaTime;

            var pos = rtmPower.anchoredPosition;

            // The two halves join at power 0.5, where sin(π/2) = 1 puts y on the peak point
            // posPower[1]. Power 0 sits at posPower[0] and power 1 at posPower[2]. For example,
            // power 0.25 gives x halfway from point 0 to point 1 and y about 0.71 of the way up.
            if (barPower.value < 0.5f)
            {
                pos.x = Mathf.Lerp(posPower[0].x, posPower[1].x, barPower.value * 2f);
                pos.y = Mathf.Lerp(posPower[0].y, posPower[1].y, Mathf.Sin(barPower.value * Mathf.PI));
            }
            else
            {
                pos.x = Mathf.Lerp(posPower[1].x, posPower[2].x, (barPower.value - 0.5f) * 2f);
                pos.y = Mathf.Lerp(posPower[2].y, posPower[1].y, Mathf.Sin((0.5f - (barPower.value - 0.5f)) * Mathf.PI));
            }

            rtmPower.anchoredPosition = pos;

            var rot = rtmPower.eulerAngles;
            rot.z = Mathf.Lerp(anglePower[0], anglePower[1], barPower.value);
            rtmPower.eulerAngles = rot;

            if (barPower.value == 1f || barPower.value == 0f)
                direction = !direction;
        }
        else if (State == eDiceState.Roll)
        {
            // Time is added only while the body sleeps, so a die that settles and is then nudged
            // awake starts its delay again.
            if (bodyDice.IsSleeping())
            {
                sleeping += Time.deltaTime;

                if (sleeping > DiceSleepDelay)
                {
                    // Result is set before the raycast, so a miss still leaves the state at Result
                    // and no handler is called.
                    State = eDiceState.Result;

                    // Casts from z = -10 straight toward the die, masked to the "Dice" layer, so
                    // the first face collider in front of the camera side is the one read.
                    RaycastHit hit;
                    var position = tmDice.position;
                    position.z = -10f;
                    if (Physics.Raycast(position, tmDice.position - position, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Dice")) && onDice != null)
                    {
                        // Face colliders must be named with their integer value, because the name
                        // is parsed as the rolled number.
                        var dice = int.Parse(hit.collider.name);

                        // Pads the number to two digits, so a 3 plays "voice_dice_03" or
                        // "voice_dice_en_03".
                        SSingleton<SoundManager>.Instance.Play(string.Format(GoogleDocsLocalization.Instance.IsKorean ? "voice_dice_{0:00}" : "voice_dice_en_{0:00}", dice));

                        if (onDice != null)
                            onDice(dice);
                    }
                }
            }
            else
                sleeping = 0f;
        }
    }

    #region Drag

    public void OnBtnRollPress()
    {
        // Only an idle die can start a press, which ignores repeated presses during a roll.
        if (State != eDiceState.Idle)
            return;

        if (UserData.Current.Rolls == 0)
        {
            // With no rolls left, interstitial slot 2 is requested if it is not already loaded,
            // then the refill notice is shown and the press is rejected.
            if (!SSingleton<AdMob>.Instance.InterstitialIsLoaded(2))
                SSingleton<AdMob>.Instance.LoadInterstitial(2);

            ShowNotEnoughRolls();
            return;
        }

        UserData.Current.Rolls--;

        State = eDiceState.Press;
        // A random starting direction means the bar does not always begin moving the same way.
        direction = Random.value > 0.5f;

        // Increments the lifetime roll count and reports milestones. 1, 5 and 50–90 by tens send
        // both calls, 10–45 by fives send Retention only, and 100 uses the fixed "Rolls_100over"
        // key.
        switch (++UserData.Current.DoRoll)
        {
            case 1:
            case 5:
            case 50:
            case 60:
            case 70:
            case 80:
            case 90:
                IgaworksManager.FirstTimeExperience(string.Format("Rolls_{0}", UserData.Current.DoRoll), string.Empty);
                IgaworksManager.Retention(string.Format("Rolls_{0}", UserData.Current.DoRoll), string.Empty);
                break;
            case 100:
                IgaworksManager.FirstTimeExperience("Rolls_100over", string.Empty);
                IgaworksManager.Retention("Rolls_100over", string.Empty);
                break;
            case 10:
            case 15:
            case 20:
            case 25:
            case 30:
            case 35:
            case 40:
            case 45:
                IgaworksManager.Retention(string.Format("Rolls_{0}", UserData.Current.DoRoll), string.Empty);
                break;
        }
    }

    public static void ShowNotEnoughRolls()
    {
        // The wait shown is RollsTime + RollsInterval − CurrentTime, the time left until the next
        // refill, formatted as minutes and seconds.
        SSingleton<UIMessage>.Instance.Show(GoogleDocsLocalization.Instance.Get("not_enough_rolls"), GoogleDocsLocalization.Instance.Format("not_enough_rolls_time", TimeManager.ToString(UserData.Current.RollsInterval - TimeManager.CurrentTime + UserData.Current.RollsTime, TimeManager.TimeFormat.MS)));
        SSingleton<ShopPopup>.Instance.Show(ShopData.eType.Rolls);
    }

    public void OnBtnRollRelease()
    {
        // Release counts only after a press began, so a release without a valid press does
        // nothing.
        if (State != eDiceState.Press)
            return;

        // Resets the die to its launch point before applying velocity, so each throw starts from
        // the same place.
        tmDice.localPosition = dicePosition;
        bodyDice.velocity = DiceInitialVelocity + DiceAddVelocity * barPower.value;
        // Random spin of up to 180 on each axis makes the landing face vary even at equal power.
        bodyDice.angularVelocity = new Vector3(Random.Range(-180f, 180f), Random.Range(-180f, 180f), Random.Range(-180f, 180f));

        State = eDiceState.Roll;

        SSingleton<SoundManager>.Instance.Play("dice_roll_up");
    }

    #endregion

    #region AI

    float sleeping;

    public void SetOnDice(DiceHandler callback)
    {
        onDice = callback;
    }

    /// <summary>
    /// Launches without taking a roll from UserData and without the launch sound, using a random
    /// power in place of the bar. It still counts toward the milestone reports below.
    /// </summary>
    public void Roll()
    {
        tmDice.localPosition = dicePosition;
        bodyDice.velocity = DiceInitialVelocity + DiceAddVelocity * Random.value;
        bodyDice.angularVelocity = new Vector3(Random.Range(-180f, 180f), Random.Range(-180f, 180f), Random.Range(-180f, 180f));

        State = eDiceState.Roll;

        switch (++UserData.Current.DoRoll)
        {
            case 1:
            case 5:
            case 50:
            case 60:
            case 70:
            case 80:
            case 90:
                IgaworksManager.FirstTimeExperience(string.Format("Rolls_{0}", UserData.Current.DoRoll), string.Empty);
                IgaworksManager.Retention(string.Format("Rolls_{0}", UserData.Current.DoRoll), string.Empty);
                break;
            case 100:
                IgaworksManager.FirstTimeExperience("Rolls_100over", string.Empty);
                IgaworksManager.Retention("Rolls_100over", string.Empty);
                break;
            case 10:
            case 15:
            case 20:
            case 25:
            case 30:
            case 35:
            case 40:
            case 45:
                IgaworksManager.Retention(string.Format("Rolls_{0}", UserData.Current.DoRoll), string.Empty);
                break;
        }
    }

    #endregion

    #region Show

    public void ShowDice()
    {
        if (TutorialPopup.Instance.IsTutorial)
            TutorialPopup.Instance.WakeUp();

        State = eDiceState.Idle;
        btnRoll.interactable = true;
        // Places the die at the negated launch position until the next throw moves it.
        tmDice.localPosition = dicePosition * -1f;
    }

    public void HideDice()
    {
        State = eDiceState.Idle;
        btnRoll.interactable = false;
    }

    public void ChangeDice()
    {
        // matDice needs a material for every value of the dice upgrade level.
        renderer.material = matDice[UserData.Current.UpgradeLevel[UserData.UPGRADE_DICE]];
    }

    #endregion
}
