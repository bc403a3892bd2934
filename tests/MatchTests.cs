/*
 * Checks the game's match behaviour through the engine with xUnit. Each test instance calls
 * Match.Build in a field initializer, which empties the shared static engine; the test then starts
 * the host, drives frames, input and direct state changes, and asserts on scene objects. Because
 * the scene, Input and Physics state are static, tests in the assembly are not run in parallel.
 * The helpers encode the timings the assertions rely on, such as twelve frames of walking north to
 * take the ball and a two-frame hold for a click.
 */
using System.Linq;
using System.Reflection;
using Mirror;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the example's scene, starts the host and runs frames with input, as the program does.
public class MatchTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so Build runs once per test, before its body.
    /// </summary>
    readonly NetworkManagerFTC manager = Match.Build();
    GameObject Ball => GameObject.FindWithTag("Ball");
    GameObject Player => GameObject.Find("Player1");
    BallControl Control => Ball.GetComponent<BallControl>();
    /// <summary>
    /// The limit of 1e-4 on the squared distance allows a gap of about 0.01 units.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).sqrMagnitude < 1e-4f);

    static void Frames(int count, float vertical = 0)
    {
        // Only the vertical axis is set; Horizontal and Sprint keep what the test last set, and
        // Frames(n) with no second argument runs with no forward input.
        Input.axes["Vertical"] = vertical;
        for (var i = 0; i < count; i++) Engine.Frame();
    }

    void Start(bool takeBall = false)
    {
        manager.StartHost();
        // Twelve frames of forward input bring Player1 to the ball, as
        // TouchingPlayerTakesTheBallToItsActionController asserts.
        if (takeBall) Frames(12, 1);
    }

    // Player1's CmdBallAddForce as it reaches the server, aimed 5 units north.
    void Command(int speed) => typeof(PlayerActions).GetMethod("CmdBallAddForce", BindingFlags.Instance | BindingFlags.NonPublic)
        .Invoke(Player.GetComponent<PlayerActions>(), [speed, Vector3.zero, new Vector3(0, 0, 5)]);

    /// <summary>
    /// Two pressed frames then one released: the down edge falls on the first frame and the up edge
    /// on the third, since Input compares with the previous frame's buttons.
    /// </summary>
    void Click(int button)
    {
        Input.mouseButtons[button] = true;
        Frames(2);
        Input.mouseButtons[button] = false;
        Frames(1);
    }

    [Fact]
    public void HostStartSpawnsTheBallAtTheManager()
    {
        // Set before StartHost, because the ball is spawned at the manager's position while the
        // host starts.
        manager.transform.position = new Vector3(3, 0, 4);
        Start();
        Near(new Vector3(3, 0, 4), Ball.transform.position);
        Assert.False(Ball.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void EachConnectionGetsANamedOwnedPlayerAndAClientUser()
    {
        Start();
        manager.OnServerAddPlayer(new NetworkConnection(7));
        Frames(1);
        var second = GameObject.Find("Player2");
        Near(new Vector3(0, 0, -2), second.transform.position);
        Assert.Equal(7, second.GetComponent<NetworkIdentity>().connectionToClient.connectionId);
        var ids = GameObject.Find("Clients").transform.Cast<Transform>().Select(u => u.GetComponent<ClientUser>().uniqueID);
        // Both ClientUser copies report the same id, because deviceUniqueIdentifier here is the
        // one machine name for the whole process.
        Assert.Equal([SystemInfo.deviceUniqueIdentifier, SystemInfo.deviceUniqueIdentifier], ids);
    }

    [Fact]
    public void OwnPlayerStartSetsCameraBallAndPhysics()
    {
        Start();
        Assert.Same(Player.transform, Camera.main.GetComponent<CameraFollow>().target);
        Assert.Same(Ball, Player.GetComponent<PlayerActions>().Ball);
        Assert.False(Player.GetComponent<Rigidbody>().isKinematic);
    }

    [Theory]
    [InlineData(false, false, 300)]
    [InlineData(true, false, 400)]
    [InlineData(false, true, 260)]
    [InlineData(true, true, 360)]
    public void SpeedDependsOnSprintAndBall(bool sprint, bool holding, float speed)
    {
        Start();
        // Setting the holder directly skips the walk to the ball, so only sprint and holding
        // decide the speed.
        if (holding) Control.controller = Player;
        Input.buttons["Sprint"] = sprint;
        Frames(1, 1);
        // After one frame of full forward input the z velocity is speed × deltaTime; sprinting
        // without the ball gives 400 × 0.02 = 8, checked to three decimals.
        Assert.Equal(speed * Time.deltaTime, Player.GetComponent<Rigidbody>().velocity.z, 3);
    }

    [Fact]
    public void MovementTurnsInStepsOf45AndMovesOnlyTheOwnPlayer()
    {
        Start();
        manager.OnServerAddPlayer(new NetworkConnection(1));
        // With Horizontal 1 and Vertical 0.3 the input points about 73 degrees east of north,
        // which the 45-degree steps round to 90.
        Input.axes["Horizontal"] = 1;
        Frames(60, 0.3f);
        Assert.Equal(90, Player.transform.rotation.eulerAngles.y, 1);
        Near(new Vector3(0, 0, -2), GameObject.Find("Player2").transform.position);
    }

    [Fact]
    public void TouchingPlayerTakesTheBallToItsActionController()
    {
        Start(takeBall: true);
        Assert.Same(Player, Control.controller);
        Frames(30);
        // Thirty more frames with no input bring the held ball onto the ActionController point 0.8
        // units ahead of the player.
        Near(Player.transform.Find("ActionController").position, Ball.transform.position);
    }

    [Theory]
    [InlineData(0, "PassLine", 40)]
    [InlineData(1, "ShotLine", 60)]
    public void DragAndReleaseKicksAlongTheLine(int button, string material, int strength)
    {
        Start(takeBall: true);
        var line = Player.GetComponent<LineRenderer>();
        // With the camera straight over the player, screen (400, 400) is the pitch point 10 units
        // north of it: (400 - 400) / 10 = 0 across and (400 - 300) / 10 = 10 along z.
        Camera.main.transform.position = Player.transform.position + new Vector3(0, 20, 0);
        Input.mousePosition = new Vector3(400, 400, 0);
        Click(button);
        Assert.Equal(material, line.material.name);
        // The expected velocity is the 9.2-unit aim from the ActionController scaled by strength ×
        // deltaTime; a pass at 40 gives z = 9.2 × 40 × 0.02 = 7.36.
        Near(new Vector3(0, 0, 10 - 0.8f) * (strength * Time.deltaTime), Ball.GetComponent<Rigidbody>().velocity);
        // After the release the aim line is collapsed: both ends are the same point.
        Near(line.GetPosition(0), line.GetPosition(1));
    }

    [Fact]
    public void ReleaseOrCommandWithoutTheRightsKicksNothing()
    {
        Start();
        manager.OnServerAddPlayer(new NetworkConnection(1));
        Click(0);
        Command(40);
        Control.controller = Player;
        Command(50);
        Near(Vector3.zero, Ball.GetComponent<Rigidbody>().velocity);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BallIsRefusedDuringTheTimeoutAndTakenAfter(bool remote)
    {
        Start(takeBall: true);
        if (remote)
        {
            // A remote holder's kick reaches the server only as its command.
            Player.GetComponent<NetworkIdentity>().AssignClientAuthority(new NetworkConnection(1));
            Command(40);
        }
        else Click(0);
        // Touching right after the kick falls inside the timeout, so the ball is refused and has
        // no holder.
        Touch();
        Assert.Null(Control.controller);
        // The timeout still holds 46 frames after that touch and is over two frames later, when
        // the next touch is accepted.
        Frames(46);
        Assert.False(Player.GetComponent<PlayerControl>().canBallControl);
        Frames(2);
        Touch();
        Assert.Same(Player, Control.controller);
    }

    void Touch()
    {
        // Moving the ball away for one frame ends the overlap, so moving it back onto the player
        // next frame is a new contact and sends the enter message again.
        Ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Ball.transform.position = new Vector3(0, 0, 10);
        Frames(1);
        Ball.transform.position = Player.transform.position;
        Frames(1);
    }

    [Theory]
    [InlineData("GoalTriggerAway", "HomeScore", "AwayScore")]
    [InlineData("GoalTriggerHome", "AwayScore", "HomeScore")]
    public void GoalScoresForTheOtherSide(string goal, string scored, string other)
    {
        Start();
        // One frame on the goal trigger is enough: the overlap begins in that frame's physics
        // step.
        Ball.transform.position = GameObject.Find(goal).transform.position;
        Frames(1);
        Assert.Equal("1", Match.Text(scored));
        // The other side's text is still null, because nothing has written to it yet.
        Assert.Null(Match.Text(other));
    }

    [Fact]
    public void ClockCountsAMatchSecondEverySevenFramesAndRollsOver()
    {
        Start();
        Frames(7);
        Assert.Equal("00:01", Match.Text("TimeText"));
        // Seven frames make one match second, so 59 plus one second rolls over to 01:00.
        GameObject.Find("MatchManager").GetComponent<MatchManager>().sec = 59;
        Frames(7);
        Assert.Equal("01:00", Match.Text("TimeText"));
    }

    [Fact]
    public void CameraMovesAnEighthOfTheWayEachStep()
    {
        Start();
        // The followed point is (0, 20, -2); an eighth of the gap (8, 0, 8) moves the camera from
        // (8, 20, 6) to (7, 20, 5).
        Camera.main.transform.position = new Vector3(8, 20, 6);
        Frames(1);
        Near(new Vector3(7, 20, 5), Camera.main.transform.position);
    }

    [Fact]
    public void BallSeeThroughOnlyWhenSomethingIsInTheWay()
    {
        Start();
        Frames(1);
        Assert.Equal(Control.ballNormal, Ball.GetComponent<MeshRenderer>().material.shader);
        // The ball at the origin and the camera at (0, 20, -2) are joined by a straight line
        // through (0, 10, -1), which passes inside this unit box.
        new GameObject("Wall").AddComponent<Collider>().transform.position = new Vector3(0, 10, -1);
        Frames(1);
        Assert.Equal(Control.ballThrough, Ball.GetComponent<MeshRenderer>().material.shader);
    }

    [Fact]
    public void NameLabelEasesToTheHeadOnScreen()
    {
        Start();
        var label = Player.transform.Find("PlayernameText");
        var before = label.position;
        Frames(1);
        // The label covers 0.26 of the remaining distance to the head point's screen position in
        // each frame.
        Near(Vector3.Lerp(before, Camera.main.WorldToScreenPoint(Player.transform.Find("Text3DPos").position), 0.26f), label.position);
    }
}
