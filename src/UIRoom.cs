/*
 * Draws one board tile whose integer type code picks its colour set, icon, label and reward value.
 * The tens digit selects the category and the units digit selects the icon sprite and scales the
 * value. Setting Type does all the visual work, so Index must be set first; a tile at index 0
 * always becomes type 0. Money tiles recompute their value when the high score changes, and Turn
 * and Pass animate the tile's image vertically with a fade or a dip.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIRoom : MonoBehaviour
{
    public const int TYPE_START = 1;
    public const int TYPE_MONEY_PLUS_1 = 11;
    public const int TYPE_MONEY_PLUS_2 = 12;
    public const int TYPE_MONEY_PLUS_3 = 13;
    public const int TYPE_MONEY_PLUS_4 = 14;
    public const int TYPE_MONEY_PLUS_5 = 21;
    public const int TYPE_MONEY_PLUS_6 = 22;
    public const int TYPE_MONEY_PLUS_7 = 23;
    public const int TYPE_MONEY_PLUS_8 = 24;
    public const int TYPE_MONEY_MINUS_1 = 31;
    public const int TYPE_MONEY_MINUS_2 = 32;
    public const int TYPE_MONEY_MINUS_3 = 33;
    public const int TYPE_MONEY_MINUS_4 = 34;
    public const int TYPE_ROLL_2 = 41;
    public const int TYPE_ROLL_5 = 42;
    public const int TYPE_GEM_1 = 43;
    public const int TYPE_BATTLE = 51;
    public const int TYPE_BUILD = 61;
    public const int TYPE_UPGRADE = 62;

    /// <summary>
    /// Vertical anchored positions of the tile image: Y_START is its resting spot and Y_END is the
    /// hidden or dipped spot.
    /// </summary>
    const float Y_START = -3f;
    const float Y_END = -9f;

    Transform tm;

    public Image imgRoom;
    public Image imgIcon;
    public Text txtValue;

    RectTransform rtmRoom;
    CanvasGroup groupRoom;

    #region Property

    public double Value { get; private set; }

    int index = -1;
    public int Index
    { 
        get { return index; } 
        set { index = value; } 
    }

    /// <summary>
    /// Keeps the requested code even when the live type is swapped between build and upgrade.
    /// </summary>
    public int OrigType { get; private set; }
    int type = -1;
    public int Type
    {
        get { return type; }
        set
        {
            // Reads index, so Index must already be assigned; index 0 forces type 0, which matches
            // no drawing case and keeps its current sprites.
            type = OrigType = index == 0 ? 0 : value;

            // With no buildings an upgrade tile acts as build, and with all buildings placed a
            // build tile acts as upgrade; OrigType keeps the request so the tile can be
            // re-evaluated.
            if (UserData.Current.BuildingCount == 0 && OrigType == TYPE_UPGRADE)
                type = TYPE_BUILD;
            else if (UserData.Current.BuildingCount == DataManager.Building.GetCount() && OrigType == TYPE_BUILD)
                type = TYPE_UPGRADE;

            switch (type / 10)
            {
                case 0:
                    break;
                case 1:
                    imgRoom.sprite = RoomManager.Instance.texWhite[0];
                    imgIcon.sprite = RoomManager.Instance.texWhite[type % 10];
                    // Type 12, League 1, player upgrade 2 and HighScore 5000 give
                    // 2*100*10*2*5000/10000 = 2000.
                    Value = (type % 10 * 100 * Mathf.Pow(10, UserData.Current.League) * (1f + UserData.Current.UpgradeLevel[UserData.UPGRADE_PLAYER] * 0.5f) * UserData.Current.HighScore) / 10000d;
                    txtValue.text = string.Format("+${0:N0}", Value);
                    break;
                case 2:
                    imgRoom.sprite = RoomManager.Instance.texWhite[0];
                    imgIcon.sprite = RoomManager.Instance.texWhite[type % 10];
                    // Type 22 with player upgrade 2 gives 3*0.01*2 = 0.06, shown as "+6%".
                    Value = (((type % 10) + 1) * 0.01f) * (1f + UserData.Current.UpgradeLevel[UserData.UPGRADE_PLAYER] * 0.5f);
                    txtValue.text = string.Format("+{0:N0}%", Value * 100);
                    break;
                case 3:
                    imgRoom.sprite = RoomManager.Instance.texBlack[0];
                    imgIcon.sprite = RoomManager.Instance.texBlack[type % 10];
                    // Same formula as the gain tiles but without the player upgrade factor: type
                    // 32, League 1 and HighScore 5000 give 2*100*10*5000/10000 = 1000, shown as
                    // "-$1,000".
                    Value = (type % 10 * 100 * Mathf.Pow(10, UserData.Current.League) * UserData.Current.HighScore) / 10000d;
                    txtValue.text = string.Format("-${0:N0}", Value);
                    break;
                case 4:
                    imgRoom.sprite = RoomManager.Instance.texGreen[0];
                    imgIcon.sprite = RoomManager.Instance.texGreen[type % 10];
                    // Reward tiles show only text here; the amounts are not stored in Value.
                    switch (type % 10)
                    {
                        case 1: txtValue.text = "+2 Roll"; break;
                        case 2: txtValue.text = "+5 Rolls"; break;
                        case 3: txtValue.text = "+1 Gem"; break;
                    }
                    break;
                case 5:
                    imgRoom.sprite = RoomManager.Instance.texViolet[0];
                    imgIcon.sprite = RoomManager.Instance.texViolet[type % 10];
                    txtValue.text = "Battle";
                    break;
                case 6:
                    // Unit 1 is build with gold icon 6; any other unit is upgrade with gold icon
                    // 5.
                    if (type % 10 == 1)
                    {
                        imgRoom.sprite = RoomManager.Instance.texGold[0];
                        imgIcon.sprite = RoomManager.Instance.texGold[6];
                        txtValue.text = "Build";
                    }
                    else
                    {
                        imgRoom.sprite = RoomManager.Instance.texGold[0];
                        imgIcon.sprite = RoomManager.Instance.texGold[5];
                        txtValue.text = "Upgrade";
                    }
                    break;
            }
        }
    }

    #endregion

    void Awake()
    {
        tm = transform;

        rtmRoom = imgRoom.rectTransform;
        groupRoom = imgRoom.GetComponent<CanvasGroup>();
    }

    void Start()
    {
        // Recomputes the displayed amount for gain (1x) and loss (3x) tiles whenever the high
        // score changes; other categories keep their text.
        UserDataManager.AddDoubleValueChangedHandler(UserData.KEY_HIGH_SCORE, (value) =>
        {
            switch (type / 10)
            {
                case 1: 
                    Value = (type % 10 * 100 * Mathf.Pow(10, UserData.Current.League) * (1f + UserData.Current.UpgradeLevel[UserData.UPGRADE_PLAYER] * 0.5f) * value) / 10000d;
                    txtValue.text = string.Format("+${0:N0}", Value);
                    break;
                case 3:
                    Value = (type % 10 * 100 * Mathf.Pow(10, UserData.Current.League) * UserData.Current.HighScore) / 10000d;
                    txtValue.text = string.Format("-${0:N0}", Value);
                    break;
            }
        });
    }

    public void Turn(bool front)
    {
        StartCoroutine(TurnAnimation(front));
    }

    /// <summary>
    /// Front slides the image from Y_END up to Y_START while fading in, and back does the reverse,
    /// over 0.25 seconds.
    /// </summary>
    IEnumerator TurnAnimation(bool front)
    {
        float time = 0f;
        float duration = 0.25f;
        float start = front ? Y_END : Y_START;
        float end = front ? Y_START : Y_END;
        var pos = rtmRoom.anchoredPosition;
        pos.y = start;
        rtmRoom.anchoredPosition = pos;
        groupRoom.alpha = front ? 0f : 1f;

        while (time < duration)
        {
            yield return new WaitForEndOfFrame();

            var value = time / duration;
            time += Time.deltaTime;

            groupRoom.alpha = front ? value : 1f - value;
            pos.y = Mathf.Lerp(start, end, value);
            rtmRoom.anchoredPosition = pos;
        }

        // Snaps to the exact end values, because the loop stops on a fraction short of 1.
        groupRoom.alpha = front ? 1f : 0f;
        pos.y = end;
        rtmRoom.anchoredPosition = pos;
    }

    public void Pass()
    {
        SSingleton<SoundManager>.Instance.Play("step");

        StartCoroutine(PassAnimation());
    }

    /// <summary>
    /// Dips the image from Y_START toward Y_END and back over 0.25 seconds; sin peaks at half time,
    /// so at 0.125 s the image is at -9.
    /// </summary>
    IEnumerator PassAnimation()
    {
        float time = 0f;
        float duration = 0.25f;
        var pos = rtmRoom.anchoredPosition;

        while (time < duration)
        {
            yield return new WaitForEndOfFrame();

            time += Time.deltaTime;
            pos.y = Y_START + (Y_END - Y_START) * Mathf.Sin(time / duration * Mathf.PI);
            rtmRoom.anchoredPosition = pos;
        }

        // Restores the resting position, because the last frame's sine value is not exactly zero.
        pos.y = Y_START;
        rtmRoom.anchoredPosition = pos;
    }
}
