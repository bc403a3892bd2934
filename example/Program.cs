/*
 * Runs a scripted host match on the engine and logs it to the console. A fixed sequence of Move
 * and Drag steps sets the shared Input state, advances the engine one frame at a time and prints,
 * tagged with the frame count, every watched value whose text changed since it was last printed.
 * watched pairs a label with a getter, and last holds each getter's previous text. Drag turns a
 * pitch point into a mouse position through the main camera and holds the button across frames, so
 * the game sees a press and a release edge.
 */
using System;
using System.Linq;
using Mirror;
using UnityEngine;

// Plays a short host match with a scripted input device and prints what the game's code does.
var frame = 0;
// StartHost joins the host's own connection 0, whose player the script then reads as Player1.
var manager = Match.Build();
manager.StartHost();
var ball = GameObject.FindWithTag("Ball");
var player = GameObject.Find("Player1");
var control = player.GetComponent<PlayerControl>();
var line = player.GetComponent<LineRenderer>();
Say($"ball spawned at {ball.transform.position}, kinematic: {ball.GetComponent<Rigidbody>().isKinematic}");
Say($"camera target: {Camera.main.GetComponent<CameraFollow>().target.gameObject.name}");
// Values are compared as printed text, so a change shows only when the text changes; a Vector3
// prints two decimals, so drift below 0.005 is not logged.
var watched = new (string Label, Func<object> Value)[]
{
    ("ball holder", () => ball.GetComponent<BallControl>().controller?.name ?? "nobody"),
    ("ball velocity", () => ball.GetComponent<Rigidbody>().velocity),
    ("ball shader", () => ball.GetComponent<MeshRenderer>().material.shader.name),
    ("Player1 speed", () => control.speed),
    ("Player1 may take the ball", () => control.canBallControl),
    ("aim line", () => $"{line.material?.name} {line.GetPosition(0)} -> {line.GetPosition(1)}"),
    ("HomeScore", () => Match.Text("HomeScore")),
    ("AwayScore", () => Match.Text("AwayScore")),
    ("TimeText", () => Match.Text("TimeText")),
};
// Starting values are taken before any frame, so the first Move prints only what the first frame
// changes.
var last = watched.Select(w => $"{w.Value()}").ToArray();

Move(0, 0, false, 1, "first frame: each component starts");
Who();
Drag(0, new Vector3(3, 0, -1), "left drag and release without the ball: nothing is kicked");
Move(0, 1, false, 12, "walk north to the ball");
Move(1, 1, true, 15, "sprint north-east with the ball");
Move(0, 1, true, 15, "sprint north with the ball");
Move(0, 0, false, 10, "stop");
// The target is read now, 5 units past the ActionController where the held ball sits.
Drag(0, player.transform.Find("ActionController").position + new Vector3(0, 0, 5), "pass north (left drag)");
Move(0, 0, false, 10, "stand");
Move(0, 1, true, 15, "sprint onto the ball during the timeout: it is refused");
Move(0, 0, false, 30, "stand while the ball rolls on");
Move(0, 1, true, 30, "sprint after the ball again");
Move(0, 0, false, 10, "stop");
Drag(1, new Vector3(0, 0, 22), "shoot at the away goal (right drag)");
// 440 - frame runs whatever frames remain up to frame 440, however long the earlier steps took; at
// seven frames a match second, 01:00 comes shortly before.
Move(0, 0, false, 440 - frame, "play on past 01:00");
// Connection 1 is not the host's local connection, so its player reports no authority here and
// ignores the host's input.
manager.OnServerAddPlayer(new NetworkConnection(1));
Move(0, 1, false, 5, "a second client joins; the host's input moves only its own player");
Who();

void Say(string text) => Console.WriteLine($"[{frame,3}] {text}");

void Who()
{
    // GameObject.Find gives null for a name not in the scene and Where drops it, so before the
    // second client joins only Player1 is listed.
    foreach (var part in new[] { "Player1", "Player2" }.Select(GameObject.Find).Where(p => p != null))
        Say($"{part.name} at {part.transform.position}, owner: connection {part.GetComponent<NetworkIdentity>().connectionToClient.connectionId}, has authority here: {part.GetComponent<PlayerControl>().hasAuthority}");
    // Enumerating a Transform walks its direct children, here the ClientUser objects placed under
    // Clients.
    foreach (Transform user in GameObject.Find("Clients").transform) Say($"under Clients: {user.gameObject.name}, id {user.GetComponent<ClientUser>().uniqueID}");
}

void Move(float horizontal, float vertical, bool sprint, int frames, string what)
{
    (Input.axes["Horizontal"], Input.axes["Vertical"], Input.buttons["Sprint"]) = (horizontal, vertical, sprint);
    Say(what);
    for (var i = 0; i < frames; i++)
    {
        Engine.Frame();
        frame++;
        for (var w = 0; w < watched.Length; w++)
        {
            var now = $"{watched[w].Value()}";
            // The assignment inside the message updates last[w], so the same value is not printed
            // again on the next frame.
            if (now != last[w]) Say($"  {watched[w].Label}: {last[w] = now}");
        }
    }
    // The label's position is in screen units, because the game eases it toward the head point's
    // screen position.
    Say($"  Player1 at {player.transform.position} facing {player.transform.rotation.eulerAngles.y:0}, ball at {ball.transform.position}, camera at {Camera.main.transform.position}, label at {player.transform.Find("PlayernameText").position}");
}

// Holds a mouse button over a point of the pitch for three frames, then lets it go.
void Drag(int button, Vector3 target, string what)
{
    // The camera looks straight down, so world x and z become screen x and y; for a camera at (0,
    // 20, -2), the point (3, 0, -1) maps to (430, 310, 20).
    Input.mousePosition = Camera.main.WorldToScreenPoint(target);
    // The press is a down edge on the first of the three frames, because the previous frame ended
    // with the button recorded as up.
    Input.mouseButtons[button] = true;
    Move(0, 0, false, 3, what);
    Input.mouseButtons[button] = false;
    // GetMouseButtonUp is true during this one frame only, since EndFrame then records the button
    // as up.
    Move(0, 0, false, 1, "release");
}
