/*
 * Extends Mirror's network manager. When the server starts it spawns one ball at the manager's
 * position. Each connecting client gets a team player that is spawned 2 units behind the manager
 * on z, owned by that connection and named from a running count.
 */
using UnityEngine;
using Mirror;

public class NetworkManagerFTC : NetworkManager
{
    public string PlayerName;
    public GameObject playerTeamPrefab;
    public GameObject ballPrefab;

    public int playerNumb;

    public override void OnStartServer()
    {
        base.OnStartServer();
        GameObject ball = Instantiate(ballPrefab, this.transform.position, Quaternion.identity);
        NetworkServer.Spawn(ball);
        ball.GetComponent<Rigidbody>().isKinematic = false;

    }

    public override void OnServerAddPlayer(NetworkConnection conn)
    {
        base.OnServerAddPlayer(conn);
        GameObject player = Instantiate(playerTeamPrefab, new Vector3(this.transform.position.x, 0, this.transform.position.z - 2), Quaternion.identity);
        // Makes this team object the connection's player in place of the one that
        // base.OnServerAddPlayer set up.
        NetworkServer.ReplacePlayerForConnection(conn, player);
        player.GetComponent<NetworkIdentity>().AssignClientAuthority(conn);

        // The count starts at 0, so the first player is named Player1.
        playerNumb = playerNumb + 1;
        player.name = "Player" + playerNumb;
    
    }
}
