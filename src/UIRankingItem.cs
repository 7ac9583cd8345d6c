/*
 * Fills one ranking row from UserController's cached Ranking list at the given index, with the
 * score shortened by metric prefix up to 10^18.
 */
using EnhancedUI.EnhancedScroller;
using SoldeFen;
using UnityEngine.UI;

public class UIRankingItem : EnhancedScrollerCellView
{
    public Text txtRank;
    public Text txtName;
    public Text txtScore;

    public void SetData(int index)
    {
        var ranking = UserController.Ranking[index];
        txtRank.text = ranking.Rank.ToString();
        txtName.text = ranking.Name;
        txtScore.text = Utils.ToMetricPrefixString(ranking.Score, 18);
    }
}
