/*
 * Fills one leaderboard row from plain values. It shows the racer name, the score (rounded when it
 * parses as a number), the rank with a trailing parenthesis and the team name or "None". It also
 * turns on at most one placement marker chosen from the rank.
 */
using UnityEngine;

public class LeaderboardScore : MonoBehaviour
{
    public UILabel racerNameLabel;
    public UILabel scoreLabel;
    public UILabel rankLabel;
    public UILabel teamNameLabel;
    public GameObject firstPlace;
    public GameObject secondPlace;
    public GameObject thirdPlace;
    public GameObject defaultPlace;
    private int rank;
    private string scoreFormat;
    private string racerName;
    private string score;
    private string teamName;

    public void Populate(int rank, string scoreFormat, string racerName, string teamName, string score)
    {
        this.rank = rank;
        this.scoreFormat = scoreFormat;
        this.racerName = racerName;
        this.score = score;
        this.teamName = teamName;
        // All four markers are hidden first so a reused row never keeps a marker from an earlier
        // rank.
        this.firstPlace.SetActive(false);
        this.secondPlace.SetActive(false);
        this.thirdPlace.SetActive(false);
        this.defaultPlace.SetActive(false);
        float numericScore = 0f;
        // Only text that parses as a float is passed through Utility.Round to three places.
        // Anything else, such as an empty string, is shown unchanged.
        if (float.TryParse(score, out numericScore))
        {
            score = Utility.Round(numericScore, 3).ToString();
        }
        this.racerNameLabel.text = racerName;
        this.scoreLabel.text = score;
        // Rank 4, for example, shows as "4)".
        this.rankLabel.text = rank.ToString() + ")";
        if (teamName != null && teamName != string.Empty)
        {
            this.teamNameLabel.text = teamName;
        }
        else
        {
            this.teamNameLabel.text = "None";
        }
        if (rank == 1)
        {
            this.firstPlace.SetActive(true);
        }
        else if (rank == 2)
        {
            this.secondPlace.SetActive(true);
        }
        else if (rank == 3)
        {
            this.thirdPlace.SetActive(true);
        }
        else if (rank <= 10)
        {
            this.defaultPlace.SetActive(true);
        }
    }
}
