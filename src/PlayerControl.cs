/*
 * Drives the owning player's rigidbody from input each physics step and handles the short lockout
 * after a kick. Speed depends on sprinting and on whether this player controls the ball. Movement
 * is clamped to unit length and facing snaps to 45° steps. controlTimeout is set by PlayerActions
 * after a kick; it counts cTime down and then restores canBallControl, which BallControl checks
 * when a player touches the ball.
 */
using UnityEngine;
using Mirror;

[RequireComponent(typeof(Rigidbody))]
public class PlayerControl : NetworkBehaviour
{
    public Rigidbody rb;
    public float speed = 300f;
    private float rotationSpeed = 10f;
    private float vertical;
    private float horizontal;
    private float verticalRaw;
    private float horizontalRaw;
    private Vector3 targetRotation;


    public bool canBallControl = true;
    public bool controlTimeout;
    public float cTime = 1f; //Lasts 1 second

    public override void OnStartLocalPlayer()
    {
        base.OnStartLocalPlayer();
        // Enabling physics on the local player's body lets the velocity set in FixedUpdate move
        // it; the ball is enabled the same way on this client.
        rb.isKinematic = false;
        GameObject.FindGameObjectWithTag("Ball").GetComponent<Rigidbody>().isKinematic = false;
    }

    void FixedUpdate()
    {
        if (hasAuthority)
        {
            // Four cases set the speed: sprinting without the ball 400, walking without it 300,
            // walking with it 260, sprinting with it 360.
            if (Input.GetButton("Sprint") && GameObject.FindGameObjectWithTag("Ball").GetComponent<BallControl>().controller != this.gameObject)
            {
                speed = 400;
            }
            else if (Input.GetButton("Sprint") == false && GameObject.FindGameObjectWithTag("Ball").GetComponent<BallControl>().controller != this.gameObject)
            {
                speed = 300;
            }
            else if (Input.GetButton("Sprint") == false && GameObject.FindGameObjectWithTag("Ball").GetComponent<BallControl>().controller == this.gameObject)
            {
                speed = 260;
            }
            else if (Input.GetButton("Sprint") && GameObject.FindGameObjectWithTag("Ball").GetComponent<BallControl>().controller == this.gameObject)
            {
                speed = 360;
            }

            horizontal = Input.GetAxis("Horizontal");
            vertical = Input.GetAxis("Vertical");
            horizontalRaw = Input.GetAxisRaw("Horizontal");
            verticalRaw = Input.GetAxisRaw("Vertical");

            Vector3 movement = new Vector3(horizontal, 0f, vertical);
            Vector3 movementRaw = new Vector3(horizontalRaw, 0f, verticalRaw);

            // Diagonal input such as (1,0,1) has sqrMagnitude 2 and is scaled back to length 1, so
            // diagonal moves are not about 1.41 times faster.
            if (movement.sqrMagnitude > 1f)
            {
                movement.Normalize();
            }

            if (movementRaw.sqrMagnitude > 1f)
            {
                movementRaw.Normalize();
            }

            // The check uses raw input, so the facing updates only while a key is held and stays
            // put while the smoothed axes fade out.
            if (movementRaw != Vector3.zero)
            {
                targetRotation = Quaternion.LookRotation(movement).eulerAngles;
            }


            // Yaw is rounded to the nearest 45°, so 100° gives round(2.22)·45 = 90°. The Slerp
            // factor deltaTime×10 moves about a fifth of the way each step.
            rb.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(targetRotation.x, Mathf.Round(targetRotation.y / 45) * 45, targetRotation.z), Time.deltaTime * rotationSpeed);

            var moveDirection = (movement * speed) * Time.deltaTime;




            // Velocity is set directly, so 300 × a 0.02 s fixed step gives 6 units per second, and
            // other forces are overwritten each step.
            rb.velocity = moveDirection;
        }
    }

    void Update()
    {
    
        // Both the owner and the server set the lockout flags, so the timer runs on both.
        if ((hasAuthority || isServer) && controlTimeout)
        {
            cTime -= Time.deltaTime;
            if (cTime <= 0)
            {
                timerEnded();
            }

        }
    }


    /// <summary>
    /// Restores ball control and resets the timer to 1 s for the next kick.
    /// </summary>
    void timerEnded()
    {
        controlTimeout = false;
        cTime = 1f;
        canBallControl = true;
    }



}
