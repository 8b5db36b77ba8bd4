/*
 * Shows one leaderboard's name and, once an asynchronous request returns, its current leader. It
 * keeps the board's id, ordering and name so that ShowScores can hand them to the owning screen.
 */
using UnityEngine;

public class LeaderboardSummary : MonoBehaviour
{
    private string name;
    private int id;
    private string ordering;
    private string scoreField;
    private string scoreFormat;
    private LeaderboardScreen mainScreen;

    public UILabel nameLabel;
    public UILabel leaderLabel;

    public void Populate(string name, int id, string ordering, string scoreField, string scoreFormat, LeaderboardScreen mainScreen)
    {
        this.name = name;
        this.id = id;
        this.ordering = ordering;
        this.scoreField = scoreField;
        this.scoreFormat = scoreFormat;
        this.mainScreen = mainScreen;
        this.nameLabel.text = this.name;
        // The leader label stays as it was until the PopulateLeader callback arrives.
        UIController.Instance.cloudManager.GetLeaderboardLeader(ordering, id, this.PopulateLeader);
    }

    public void PopulateLeader(CloudRequest request)
    {
        // Only the first response entry is read. For example, display name X, team T and score
        // 12.5 become "Leader: X (T)  @ 12.5".
        if (!request.HadError && request.HasData)
        {
            string text = "Leader: " + request.Response[0]["DisplayName"].ToString();
            // The team part, with its surrounding parentheses, is added only when the team name is
            // not empty.
            if (request.Response[0]["TeamName"].ToString() != string.Empty)
            {
                text = text + " (" + request.Response[0]["TeamName"].ToString() + ") ";
            }
            string score = request.Response[0]["Score"].ToString();
            float numericScore = 0f;
            if (float.TryParse(score, out numericScore))
            {
                score = Utility.Round(numericScore, 3).ToString();
            }
            text = text + " @ " + score;
            this.leaderLabel.text = text;
        }
        else
        {
            // On an error or an empty response the leader line is cleared.
            this.leaderLabel.text = string.Empty;
        }
    }

    public void ShowScores()
    {
        // Passes the stored id, ordering and name to the screen, which switches to that board's
        // score list.
        this.mainScreen.ShowScores(this.id, this.ordering, this.name);
    }
}
