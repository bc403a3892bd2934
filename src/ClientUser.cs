using UnityEngine;
using Mirror;

public class ClientUser : NetworkBehaviour
{
    public string uniqueID;
    public GameObject playerPrefab;
    public GameObject ballPrefab;

    // Start is called before the first frame update
    void Start()
    {
        // The device identifier stays the same across sessions on one machine.
        uniqueID = UnityEngine.SystemInfo.deviceUniqueIdentifier;

        // Needs an object named "Clients" in the scene, or Find returns null and this throws.
        this.transform.parent = GameObject.Find("Clients").transform;
    }
}
