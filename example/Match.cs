/*
 * Builds a fresh match scene in the engine: scoreboard texts, a pitch with a goal trigger at each
 * end, a camera that follows a target, and three templates (ball, team player and client user)
 * wired to the game's components. Build empties the engine first and leaves all input neutral, so
 * it can be called before each run or test. The templates are marked as prefabs, so
 * GameObject.Find and the engine's frames ignore them until NetworkManagerFTC instantiates them.
 * Text reads a scoreboard string back by object name.
 */
using Mirror;
using TMPro;
using UnityEngine;

// The part of the engine's scene and templates that the game's code looks up.
public static class Match
{
    // Empties the engine and builds the scene; the host is not started yet.
    public static NetworkManagerFTC Build()
    {
        // Removes every object from an earlier Build and releases the mouse, so each run starts
        // from an empty scene.
        Engine.Reset();
        new GameObject("MatchManager").AddComponent<MatchManager>();
        foreach (var text in new[] { "TimeText", "HomeScore", "AwayScore" }) new GameObject(text).AddComponent<TextMeshProUGUI>();
        new GameObject("Clients");
        // The pitch's top face is at y = 0: a box 1 unit high centred at y = -0.5 spans -1 to 0.
        Box(new GameObject("Pitch"), new Vector3(0, -0.5f, 0), new Vector3(40, 1, 60));
        // Each goal is an 8 by 2 by 2 trigger box; centred at z = -25 it spans z from -26 to -24,
        // inside the pitch's range of -30 to 30.
        Box(new GameObject("GoalTriggerHome"), new Vector3(0, 0.5f, -25), new Vector3(8, 2, 2)).isTrigger = true;
        Box(new GameObject("GoalTriggerAway"), new Vector3(0, 0.5f, 25), new Vector3(8, 2, 2)).isTrigger = true;

        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 20, -2);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraFollow>().offset = new Vector3(0, 20, 0);

        // isPrefab keeps this template and its children out of the scene, so FindWithTag("Ball")
        // finds only the spawned copy.
        var ball = new GameObject("Ball") { tag = "Ball", isPrefab = true };
        ball.AddComponent<NetworkIdentity>();
        var ballControl = ball.AddComponent<BallControl>();
        ballControl.ballNormal = new Shader { name = "BallNormal" };
        ballControl.ballThrough = new Shader { name = "BallThrough" };
        ball.AddComponent<Rigidbody>().isKinematic = true;
        ball.AddComponent<Collider>();
        // The material starts with the normal shader; BallControl swaps it between its two
        // shaders, which the tests compare by reference.
        ball.AddComponent<MeshRenderer>().material = new Material { name = "Ball", shader = ballControl.ballNormal };

        var player = new GameObject("Player") { tag = "Player", isPrefab = true };
        player.AddComponent<NetworkIdentity>();
        var body = player.AddComponent<Rigidbody>();
        body.isKinematic = true;
        player.AddComponent<Collider>();
        // Instantiate remaps fields that point into the template, so each copy's PlayerControl
        // gets that copy's own Rigidbody.
        player.AddComponent<PlayerControl>().rb = body;
        var actions = player.AddComponent<PlayerActions>();
        actions.Player = player;
        // A held ball is brought to this point 0.8 units ahead of the player; the kick tests
        // subtract this 0.8 from the aim distance.
        actions.ActionCtrl = Child(player, "ActionController", new Vector3(0, 0, 0.8f));
        actions.Text3DPos = Child(player, "Text3DPos", new Vector3(0, 2, 0)).transform;
        actions.PlayernameText = Child(player, "PlayernameText", Vector3.zero);
        actions.PlayernameText.AddComponent<TextMeshProUGUI>();
        actions.lineRenderer = player.AddComponent<LineRenderer>();
        actions.PassLine = new Material { name = "PassLine" };
        actions.ShotLine = new Material { name = "ShotLine" };

        var user = new GameObject("ClientUser") { isPrefab = true };
        user.AddComponent<NetworkIdentity>();
        user.AddComponent<ClientUser>();

        // GetAxis and GetButton read these dictionaries and throw on a missing key, so every name
        // the game reads needs an entry before the first frame.
        Input.axes["Horizontal"] = Input.axes["Vertical"] = 0;
        Input.buttons["Sprint"] = false;

        var manager = new GameObject("NetworkManager").AddComponent<NetworkManagerFTC>();
        manager.playerPrefab = user;
        manager.playerTeamPrefab = player;
        manager.ballPrefab = ball;
        return manager;
    }

    // What a scoreboard text in the scene shows.
    public static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;

    /// <summary>
    /// The size is the box's full extent, not half of it; the collider is returned so callers can
    /// make it a trigger.
    /// </summary>
    static Collider Box(GameObject obj, Vector3 position, Vector3 size)
    {
        obj.transform.position = position;
        var collider = obj.AddComponent<Collider>();
        collider.size = size;
        return collider;
    }

    /// <summary>
    /// The parent is set first, so localPosition is measured in the parent's frame and turns with
    /// it.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        return child;
    }
}
