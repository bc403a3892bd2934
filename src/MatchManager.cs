/*
 * Runs the match clock and the score. Update counts timer down nine times faster than real time,
 * so one clock second passes in about 0.11 real seconds. AddSecond then advances the synced sec
 * and min on the server only, and TimeText is redrawn from the synced values. Score raises a
 * team's synced count on the server and pushes the new number to every client's HomeScore or
 * AwayScore label by RPC.
 */
using Mirror;
using UnityEngine;
using TMPro;
using UnityEngine.SocialPlatforms;

public class MatchManager : NetworkBehaviour
{
    [SyncVar] public int min;
    [SyncVar] public int sec;
    [SyncVar] public int matchspeed = 1;
    public float timer = 1f;
    public GameObject GUI;

    [SyncVar] public int scorehome;
    [SyncVar] public int scoreaway;

    // Update is called once per frame
    void Update()
    {
        if (timer <= 0)
        {
            ScoreboardTimer();
        }
        else
        {
            timer -= Time.deltaTime * 9;
        }
    }
    void ScoreboardTimer()
    {
        AddSecond();
        timer = 1f;

        GameObject.Find("TimeText").GetComponent<TextMeshProUGUI>().text = min.ToString("00") + ":" + sec.ToString("00");
    }
    [ServerCallback]
    void AddSecond()
    {
        sec = sec + 1;
        // At 59 seconds the next tick rolls over, so 02:59 becomes 03:00.
        if (sec == 60)
        {
            sec = 0; // add one minute
            min = min + 1;
        }
    }


    [ServerCallback]
    public void Score(string Team)
    {
        // Any team string other than "home" or "away" changes nothing.
        if (Team == "home")
        {
            scorehome = scorehome + 1;
            RpcChangeScore("HomeScore", scorehome);
        }
        if (Team == "away")
        {
            scoreaway = scoreaway + 1;
            RpcChangeScore("AwayScore", scoreaway);
        }
    }

    [ClientRpc]
    void RpcChangeScore(string textName, int Score)                     // RPC
    {
        GameObject.Find(textName).GetComponent<TextMeshProUGUI>().text = Score.ToString();

    }



}
