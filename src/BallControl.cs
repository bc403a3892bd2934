/*
 * Keeps a networked ball that sticks to a player who touches it while that player's PlayerControl
 * allows ball control, reports goals to MatchManager, and swaps its shader when the camera's view
 * of it is blocked. Control is assigned only on the server through BallChangeControl. The synced
 * isControlled and controller fields carry it to clients, whose Update then pulls the ball toward
 * the controller's "ActionController" child every frame.
 */
using UnityEngine;
using Mirror;

public class BallControl : NetworkBehaviour
{


    [SyncVar] public bool isControlled;
    [SyncVar] public GameObject controller;

    public Shader ballNormal;
    public Shader ballThrough;

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Player" && collision.gameObject.GetComponent<PlayerControl>().canBallControl == true
            )
        {
            BallChangeControl(collision.gameObject);
        }

    }

    void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject.name == "GoalTriggerHome")
        {
            // The home goal's trigger credits the away team and the away goal's trigger credits
            // home.
            GameObject.Find("MatchManager").GetComponent<MatchManager>().Score("away");
        }
        if (collision.gameObject.name == "GoalTriggerAway")
        {
            GameObject.Find("MatchManager").GetComponent<MatchManager>().Score("home");
        }
    }


    void Update()
    {
        if (isControlled == true)
        {
            var controllerPos = controller.transform.Find("ActionController").position;
            // A factor of 0.26 closes about a quarter of the gap each frame, so a 1 m gap becomes
            // 0.74 m and the ball trails the player instead of snapping to it.
            transform.position = Vector3.Lerp(this.transform.position, controllerPos, 0.26f);
        }


        Vector3 direction = this.gameObject.transform.position - Camera.main.transform.position;
        RaycastHit hit;
        if (Physics.Raycast(Camera.main.transform.position, direction, out hit, 1000))
        {

            // If the first collider on the camera-to-ball ray is not tagged Ball, something is in
            // front of it, so the see-through shader is used.
            if (hit.collider.tag != "Ball")
            {
                GetComponent<MeshRenderer>().material.shader = ballThrough;
            }
            else
            {
                GetComponent<MeshRenderer>().material.shader = ballNormal;
            }
        }
    }


    [ServerCallback]
    void BallChangeControl(GameObject player)
    {
        controller = player;
        isControlled = true;
    }
}
