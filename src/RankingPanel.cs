/*
 * Shows ranking lists in a scroller with three tabs, each mapped to a ranking type. Switching tabs
 * saves and restores each tab's scroll position, then either fetches the ranking or sends a score
 * update. The view reloads whenever UserController raises its ranking-changed event.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class RankingPanel : SSingleton<RankingPanel>, IEnhancedScrollerDelegate
{
    public EnhancedScroller scroller;
    public EnhancedScrollerCellView prefab;
    public Toggle[] buttons;
    public Text txtDesc;

    public static int Current { get { return current; } private set { current = value; } }
    /// <summary>
    /// Maps the tab index to a ranking type: tab 0 is 3, tab 1 is 1 and tab 2 is 4. The default tab
    /// is 1.
    /// </summary>
    public static int RankingType { get { return rankingtype[Current]; } }

    private static int current = 1;
    private static int[] rankingtype = new int[] { 3, 1, 4 };
    private float[] scrollPosition = new float[3];

    void Awake()
    {
        UserController.onRankingChanged += delegate
        {
            scroller.ReloadData(true);
            if (RankingType == 4)
                scroller.ScrollPosition = Mathf.Max(0.0f, UserController.UserIndex - 4) * 60.0f;
        };
        scroller.Delegate = this;
    }

    public void OnBtnTab(int index)
    {
        // The scroll position is saved for the tab being left before Current changes.
        scrollPosition[Current] = scroller.ScrollPosition;
        Current = index;
        scroller.ReloadData(true);
        scroller.ScrollPosition = scrollPosition[Current];
        // Fetches the whole ranking when none is loaded; otherwise it only sends the score update.
        if(UserController.Ranking.Count == 0)
            UserController.GetRanking(new pBase(), null);
        else
            UserController.UpdateScore(new pBase(), null);
        txtDesc.gameObject.SetActive(index == 0);
    }

    void OnEnable()
    {
        IgaworksManager.Retention("Ranking", string.Empty);
    }

    #region EnhancedScroller Callbacks
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return UserController.Ranking.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Fixed row height, matching the 60 per row used for the scroll offset in Awake.
        return 60.0f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        UIRankingItem view = scroller.GetCellView(prefab) as UIRankingItem;
        view.SetData(dataIndex);
        return view;
    }
    #endregion
}
