/*
 * Drives a two-level leaderboard screen. On enable it fetches the list of leaderboards from the
 * cloud manager and builds one summary row per board. A summary row calls back into ShowScores,
 * which fetches or reuses that board's scores and builds ranked score rows. A single load
 * timestamp, refreshed every 60 seconds, governs when both the list and the per-board scores are
 * fetched again. Results arrive through callbacks that hide the waiting icon.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardScreen : MonoBehaviour
{
    /// <summary>
    /// Starts empty, so building the list before any load creates no rows.
    /// </summary>
    private Dictionary<string, object>[] leaderboards = new Dictionary<string,object>[0];
    /// <summary>
    /// Zero means no successful load has happened yet.
    /// </summary>
    private float leaderboardsLoadedTime = 0f;
    /// <summary>
    /// Maps a leaderboard id, as a string, to the last score array stored for it.
    /// </summary>
    private Dictionary<string, Dictionary<string, object>[]> scoreCache = new Dictionary<string,Dictionary<string,object>[]>();
    private Dictionary<int, GameObject> leaderboardEntries = new Dictionary<int,GameObject>();
    private Dictionary<int, GameObject> scoreEntries = new Dictionary<int, GameObject>();

    public GameObject leaderboardSummary;
    public GameObject leaderboardScore;

    public GameObject leaderboardsMain;
    public GameObject scoresMain;

    public GameObject waitingIcon;

    public UIGrid leaderboardsGrid;
    public UIGrid scoresGrid;

    public UILabel title;

    public GameObject backButton;
    
    void OnEnable()
    {
        this.leaderboardsMain.SetActive(false);
        this.scoresMain.SetActive(false);
        this.backButton.SetActive(false);
        this.LoadLeaderboards();
        this.title.text = "Leaderboards";
    }

    private void LoadLeaderboards()
    {
        // The list is refetched when more than 60 seconds have passed since the last successful
        // load, or when it was never loaded. Otherwise the rows already built are shown again
        // without being rebuilt.
        if ((Time.time - this.leaderboardsLoadedTime > 60f) || (this.leaderboardsLoadedTime == 0f))
        {
            this.waitingIcon.SetActive(true);
            UIController.Instance.cloudManager.GetLeaderboards(this.LeaderboardsLoaded);
        }
        else
        {
            this.ShowLeaderboards(false);
            Debug.Log("Not time to load leaderboards yet");
        }
    }

    private void LeaderboardsLoaded(CloudRequest response)
    {
        this.waitingIcon.SetActive(false);
        // An error leaves the timestamp untouched, so the next open retries. A successful response
        // with no data stamps the time but leaves the list panel hidden.
        if (!response.HadError)
        {
            this.leaderboardsLoadedTime = Time.time;
            if (response.HasData)
            {
                Debug.Log("Got leaderboards: " + response.Response.Length);
                this.leaderboards = response.Response;
                this.ShowLeaderboards(true);
            }
        }
        else
        {
            Debug.Log("Error loading leaderboards: " + response.Error);
        }
    }

    public void ShowLeaderboards()
    {
        this.ShowLeaderboards(false);
    }

    public void ShowLeaderboards(bool refresh)
    {
        this.title.text = "Leaderboards";
        if (refresh)
        {
            // Old rows are destroyed before new ones are built, so repeated refreshes do not stack
            // duplicates.
            foreach (Transform entry in this.leaderboardsGrid.transform)
            {
                Destroy(entry.gameObject);
            }
            for (int i = 1; i <= this.leaderboards.Length; i++)
            {
                Dictionary<string, object> leaderboard = this.leaderboards[i - 1];
                // A board is shown only when its ListOrder equals its 1-based position in the
                // response. For example, the first element must have ListOrder 1. An element with
                // ListOrder 3 in second place is skipped.
                if (int.Parse(leaderboard["ListOrder"].ToString()) == i)
                {
                    GameObject child = Instantiate(this.leaderboardSummary);
                    child.transform.parent = this.leaderboardsGrid.transform;
                    child.transform.localScale = new Vector3(1f, 1f, 1f);
                    child.transform.localPosition = Vector3.zero;
                    child.SetActive(true);
                    LeaderboardSummary summary = child.GetComponent<LeaderboardSummary>();
                    summary.Populate(leaderboard["Name"].ToString(), int.Parse(leaderboard["LeaderboardId"].ToString()), leaderboard["Ordering"].ToString(), leaderboard["ScoreField"].ToString(), leaderboard["ScoreFormat"].ToString(), this);
                }
            }
        }
        // Asks the UIGrid to lay out its children again after rows were added or removed.
        this.leaderboardsGrid.repositionNow = true;
        this.leaderboardsMain.SetActive(true);
        this.scoresMain.SetActive(false);
        this.backButton.SetActive(false);
    }

    public void ShowScores(int leaderboardId, string sortOrder, string leaderboardName)
    {
        Debug.Log("Showing scores for: " + leaderboardId);
        this.title.text = leaderboardName;
        this.leaderboardsMain.SetActive(false);
        // Scores are refetched when the shared timestamp is older than 60 seconds, when nothing
        // was ever loaded, or when this id has no cached scores. Otherwise the cached array is
        // shown without a request.
        if ((Time.time - this.leaderboardsLoadedTime > 60f) || ((this.leaderboardsLoadedTime == 0f) || !this.scoreCache.ContainsKey(leaderboardId.ToString())))
        {
            this.waitingIcon.SetActive(true);
            UIController.Instance.cloudManager.GetLeaderboardScores(sortOrder, leaderboardId, this.HandleScoresResult);
        }
        else
        {
            this.ShowScoresList(this.scoreCache[leaderboardId.ToString()]);
        }
    }

    public void ShowScoresList(Dictionary<string, object>[] scores)
    {
        foreach (Transform entry in this.scoresGrid.transform)
        {
            Destroy(entry.gameObject);
        }
        // The rank is the entry's 1-based position in the array, so the order of the response
        // decides the ranks.
        for (int i = 1; i <= scores.Length; i++)
        {
            Dictionary<string, object> score = scores[i - 1];
            GameObject child = Instantiate(this.leaderboardScore);
            child.transform.parent = this.scoresGrid.transform;
            child.transform.localScale = new Vector3(1f, 1f, 1f);
            child.transform.localPosition = Vector3.zero;
            child.SetActive(true);
            LeaderboardScore scoreLine = child.GetComponent<LeaderboardScore>();
            scoreLine.Populate(i, "0.000", score["DisplayName"].ToString(), score["TeamName"].ToString(), score["Score"].ToString());
        }
        this.scoresGrid.repositionNow = true;
        this.scoresMain.SetActive(true);
        this.backButton.SetActive(true);
        this.waitingIcon.SetActive(false);
    }

    /// <summary>
    /// Callback for a score request. It shows the scores on success and falls back to the
    /// leaderboard list on an error or an empty response.
    /// </summary>
    public void HandleScoresResult(CloudRequest request)
    {
        this.waitingIcon.SetActive(false);
        if (!request.HadError && request.Response != null)
        {
            this.ShowScoresList(request.Response);
            // The cache key is the value of the request's second data entry, which ShowScores
            // looks up as leaderboardId.ToString(). The first array stored for a key is kept, and
            // later results are shown but not cached.
            if (!this.scoreCache.ContainsKey(request.RequestData[1].Value.ToString()))
            {
                this.scoreCache.Add(request.RequestData[1].Value.ToString(), request.Response);
            }
        }
        else if (request.HadError)
        {
            Debug.Log("Couldn't get scores: " + request.Error);
            this.ShowLeaderboards(false);
        }
        else
        {
            Debug.Log("Couldn't get scores - No data");
            this.ShowLeaderboards(false);
        }
    }
}
