// Small replacement for Mirror in host mode, in one process: every object is on the server, and
// with no weaver [Command], [ClientRpc], [ServerCallback] and [SyncVar] are plain attributes.
using System;
using UnityEngine;

namespace Mirror;

public class SyncVarAttribute : Attribute { }
public class CommandAttribute : Attribute { }
public class ClientRpcAttribute : Attribute { }
public class ServerCallbackAttribute : Attribute { }

public class NetworkConnection(int connectionId)
{
    public readonly int connectionId = connectionId;
    public NetworkIdentity identity;
}

public class NetworkIdentity : Component
{
    public NetworkConnection connectionToClient;
    public void AssignClientAuthority(NetworkConnection conn) => connectionToClient = conn;
}

public class NetworkBehaviour : MonoBehaviour
{
    // True only for objects that the host's own connection owns.
    public bool hasAuthority => GetComponent<NetworkIdentity>()?.connectionToClient is { } owner && owner == NetworkServer.localConnection;
    public bool isServer => true;
    public virtual void OnStartLocalPlayer() { }
}

public static class NetworkServer
{
    // The host's own client connection.
    public static NetworkConnection localConnection;

    public static void Spawn(GameObject obj) { }

    // Makes the object the connection's player; the host's own player starts as the local player.
    public static void ReplacePlayerForConnection(NetworkConnection conn, GameObject player)
    {
        conn.identity = player.GetComponent<NetworkIdentity>();
        if (conn == localConnection)
            foreach (var part in player.GetComponents<NetworkBehaviour>()) part.OnStartLocalPlayer();
    }
}

public class NetworkManager : MonoBehaviour
{
    public GameObject playerPrefab;

    // Starts the server, then joins the host's own client as connection 0.
    public void StartHost()
    {
        NetworkServer.localConnection = new NetworkConnection(0);
        OnStartServer();
        OnServerAddPlayer(NetworkServer.localConnection);
    }

    public virtual void OnStartServer() { }

    // Makes a copy of playerPrefab the connection's player.
    public virtual void OnServerAddPlayer(NetworkConnection conn) =>
        NetworkServer.ReplacePlayerForConnection(conn, Instantiate(playerPrefab, playerPrefab.transform.position, playerPrefab.transform.rotation));
}
