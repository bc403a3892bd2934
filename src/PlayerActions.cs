/*
 * Handles the local player's passes and shots. Holding the left or right mouse button draws a line
 * from ActionCtrl to the point under the cursor. Releasing the button sends that line to the
 * server as a kick of strength 40 (pass) or 60 (shot) if this player holds the ball. The command
 * checks ownership and strength again, releases the ball and pushes it along the line. Both client
 * and server start the kicker's control timeout so the ball is not caught again at once.
 */
using UnityEngine;
using Mirror;
using TMPro;

public class PlayerActions : NetworkBehaviour
{
    public GameObject PlayernameText;
    public Transform Text3DPos;

    private Ray raycastPos;
    private Ray initialHit;
    private Ray hit;

    private Vector3 firsthit;

    public GameObject Player; //Self
    public GameObject Ball;

    public GameObject ActionCtrl;
    public LineRenderer lineRenderer;
    public Material PassLine;
    public Material ShotLine;


    public override void OnStartLocalPlayer()
    {
        base.OnStartLocalPlayer();

        Player = this.gameObject;
        // Only the local player's object reaches here, so the camera follows this machine's own
        // player.
        Camera.main.GetComponent<CameraFollow>().target = Player.transform;

        Ball = GameObject.FindWithTag("Ball");

        // A field set on this copy does not reach the server's or other clients' copies, so the
        // ball reference is relayed through a command and then an RPC.
        CmdReferenceBall(Player, Ball);
    }

    void FixedUpdate()
    {
        
        
        // Converts the 3D name anchor to screen coordinates and eases the label 26% of the way
        // there each physics step.
        Vector3 namePosition = Camera.main.WorldToScreenPoint(Text3DPos.position);
        PlayernameText.transform.position = Vector3.Lerp(PlayernameText.transform.position, namePosition, 0.26f);
    }

    void Update()
    {
        // Set beginposition
        RaycastHit rpHit;
        if (Input.GetMouseButtonDown(0))
        {
            lineRenderer.material = PassLine;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out rpHit))
            {
                firsthit = rpHit.point;
            }
        }

        RaycastHit BLClickHit;
        // Update runs on every player object in the scene. The hasAuthority check stops other
        // players' copies from drawing lines from this machine's mouse.
        if (Input.GetMouseButton(0) &&  Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out BLClickHit) && hasAuthority)
        {
            lineRenderer.SetPosition(0, ActionCtrl.transform.position);
            lineRenderer.SetPosition(1, BLClickHit.point);

        }
        if (Input.GetMouseButtonUp(0))
        {

            // set dir & go
            if (hasAuthority && Ball.GetComponent<BallControl>().controller == Player)
            {
                // The server pushes with (end − start) × 40, so a longer drag kicks harder. For
                // example, a 3-unit line gives a force of 120.
                CmdBallAddForce(40, lineRenderer.GetPosition(0), lineRenderer.GetPosition(1));
                // canBallControl and controlTimeout are not synced, so the owning client sets its
                // own copy here and the command sets the server's copy.
                Player.GetComponent<PlayerControl>().canBallControl = false;
                Player.GetComponent<PlayerControl>().controlTimeout = true;
            }
            // Reset point
            if (hasAuthority)
            {
                // Putting both ends at ActionCtrl shrinks the line to zero length, which hides it
                // until the next drag.
                lineRenderer.SetPosition(0, ActionCtrl.transform.position);
                lineRenderer.SetPosition(1, ActionCtrl.transform.position);
            }
        }

        RaycastHit rpHit2;
        if (Input.GetMouseButtonDown(1))
        {
            lineRenderer.material = ShotLine;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out rpHit2))
            {
                firsthit = rpHit2.point;
            }
        }

        RaycastHit BLClickHit2;
        if (Input.GetMouseButton(1) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out BLClickHit2) && hasAuthority)
        {
            lineRenderer.SetPosition(0, ActionCtrl.transform.position);
            lineRenderer.SetPosition(1, BLClickHit2.point);

        }
        if (Input.GetMouseButtonUp(1))
        {

            // set dir & go
            if (hasAuthority && Ball.GetComponent<BallControl>().controller == Player)
            {
                // A shot uses the same line as a pass but a larger multiplier, so the same drag
                // gives 1.5 times the force.
                CmdBallAddForce(60, lineRenderer.GetPosition(0), lineRenderer.GetPosition(1));
                Player.GetComponent<PlayerControl>().canBallControl = false;
                Player.GetComponent<PlayerControl>().controlTimeout = true;
            }
            // Reset point
            if (hasAuthority)
            {
                lineRenderer.SetPosition(0, ActionCtrl.transform.position);
                lineRenderer.SetPosition(1, ActionCtrl.transform.position);
            }
        }


    }


    // series of actions that make the ball move
    [Command]
    void CmdBallAddForce(int speed, Vector3 pos0, Vector3 pos1)
    {
        // Ignores a kick from any player the server does not see as the ball's controller.
        if (Ball == null || Ball.GetComponent<BallControl>().controller != this.gameObject)
        {
            return;
        }
        // Only the two strengths this script sends are accepted.
        if (speed != 40 && speed != 60)
        {
            return;
        }

        // The server's copy of the kicker is blocked too, as the server decides who takes the ball.
        GetComponent<PlayerControl>().canBallControl = false;
        GetComponent<PlayerControl>().controlTimeout = true;

        // Clearing control stops every BallControl.Update from pulling the ball back to the kicker
        // once the force moves it.
        Ball.GetComponent<BallControl>().isControlled = false;
        Ball.GetComponent<BallControl>().controller = null;

        Ball.GetComponent<Rigidbody>().AddForce((pos1 - pos0) * speed);
    }


    // Reference ball to player
    [Command]
    void CmdReferenceBall(GameObject Player, GameObject Ball)
    {
        // This runs on the server and sets the server's copy of the player; the RPC then sets each
        // client's copy.
        Player.GetComponent<PlayerActions>().Ball = Ball;
        RpcReferenceBall(Player, Ball);
    }
    [ClientRpc]
    void RpcReferenceBall(GameObject Player, GameObject Ball)
    {
        Player.GetComponent<PlayerActions>().Ball = Ball;
    }

}
