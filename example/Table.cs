/*
 * Builds a complete pool scene in the engine's object list and returns its GhostBallController.
 * Build first clears the scene. It then lays out a 6 by 12 table with cushions, racks fifteen
 * object balls and a cue ball, and places six pockets, each with a trigger and a jaw. Last it
 * creates the managers, guide lines, power bar, timer, camera, sound and hand, setting their
 * fields so the scripts reach one another. Wait then advances the engine in 0.02-second frames,
 * which runs the scripts' Start and Update and moves the balls that are not kinematic.
 */
using UnityEngine;
using UnityEngine.UI;

// the scene that Unity would load: the table, the balls and every script, wired
public static class Table
{
    /// <summary>
    /// Length of each frame that Wait runs: 50 frames to a second of game time.
    /// </summary>
    public const float FRAME = 0.02f;
    public const float BALL_RADIUS = 0.15f;
    /// <summary>
    /// Each engine step multiplies a moving ball's velocity by 1 - 0.5 × 0.02 = 0.99.
    /// </summary>
    public const float BALL_DRAG = 0.5f;

    // a portrait screen of 400 x 800 points, 50 points a unit, over a table 6 wide and 12 long
    public const int SCREEN_WIDTH = 400;
    public const int SCREEN_HEIGHT = 800;
    public const float POWER_BAR_X = 375f;
    public const float POWER_BAR_TOP = 700f;

    public static GhostBallController Build()
    {
        // Every new GameObject adds itself to the engine's list, so without this a second Build
        // would leave the previous table, balls and coroutines running alongside the new ones.
        Engine.Clear();
        GameObject table = new GameObject("Table");
        table.AddComponent<MeshRenderer>().bounds = new Bounds(Vector3.zero, new Vector3(6f, 0.1f, 12f));
        // four cushions on the long sides, two on the short ones, open at the pockets' mouths
        for (int side = -1; side <= 1; side += 2)
        {
            // Long cushions are 0.5 thick at x = ±3.25, so their inner faces lie on the table edge
            // at ±3. Each is 5.25 long and centred at z = ±2.975, so it covers z 0.35 to 5.6 on
            // its side, open at the middle pocket (-0.35 to 0.35) and near the corners.
            AddCushion(new Vector3(side * 3.25f, BALL_RADIUS, 2.975f), new Vector3(0.5f, 1f, 5.25f));
            AddCushion(new Vector3(side * 3.25f, BALL_RADIUS, -2.975f), new Vector3(0.5f, 1f, 5.25f));
            // End cushions at z = ±6.25 put their inner faces at ±6 and, 5.2 wide, span x -2.6 to
            // 2.6, leaving 0.4 open at each corner.
            AddCushion(new Vector3(0f, BALL_RADIUS, side * 6.25f), new Vector3(5.2f, 1f, 0.5f));
        }

        GameObject managers = new GameObject("GameController");
        BallManager ballManager = managers.AddComponent<BallManager>();
        PropertiesManager properties = managers.AddComponent<PropertiesManager>();
        GhostBallController ghost = managers.AddComponent<GhostBallController>();
        GameController gameController = managers.AddComponent<GameController>();
        AIController ai = managers.AddComponent<AIController>();
        CollisionController collisions = managers.AddComponent<CollisionController>();
        // One entry for each of two cues; player two is given index 1, the second entry.
        properties.cueTime = new float[] { 5f, 10f };
        properties.cueForce = new float[] { 5f, 10f };
        gameController.player2CueIndex = 1;
        gameController.ghostBallController = ghost;
        gameController.ballManager = ballManager;
        ai.ghostBallController = ghost;
        collisions.ghostBallController = ghost;

        // the rack: apex towards the cue ball, the black in its centre
        int[] rack = { 1, 9, 2, 10, 8, 3, 11, 4, 12, 5, 13, 6, 14, 7, 15 };
        // Row r holds r + 1 balls, so the five rows take 1 + 2 + 3 + 4 + 5 = 15 places and i walks
        // the rack array exactly once.
        for (int row = 0, i = 0; row < 5; row++)
        {
            for (int place = 0; place <= row; place++, i++)
            {
                // Number 8 is the black, 1 to 7 are full balls and 9 to 15 striped.
                int type = rack[i] == 8 ? GameController.BLACK_BALL : rack[i] < 8 ? GameController.FULL_BALLS : GameController.STRIPED_BALLS;
                // Balls in a row sit 2.02 radii apart, a little over a diameter, so none start
                // overlapping. The term place - row / 2 centres each row; row 2 gives -1, 0, 1.
                // Rows step 1.75 radii, about √3 × 1.01, so neighbouring rows nest. The apex row
                // sits at z = 3 and row 4 at z = 4.05.
                Vector3 position = new Vector3((place - row / 2f) * 2.02f * BALL_RADIUS, BALL_RADIUS, 3f + row * 1.75f * BALL_RADIUS);
                ballManager.ballsOnTable.Add(AddBall("Ball" + rack[i], type, position));
            }
        }
        GameObject cueBall = AddBall("CueBall", GameController.CUE_BALL, new Vector3(-1f, BALL_RADIUS, -3f));
        // AddBall leaves every body kinematic, and the engine's physics step skips kinematic
        // bodies, so at first only the cue ball moves and takes part in ball contacts.
        cueBall.GetComponent<Rigidbody>().isKinematic = false;

        GameObject pottedBalls = new GameObject("PottedBalls");
        // Potted balls gather at z = -7.5, beyond the bottom cushion.
        pottedBalls.transform.position = new Vector3(0f, BALL_RADIUS, -7.5f);
        // a pocket stands at its mouth, its trigger further out
        string[] pocketNames = { "PocketTopLeft", "PocketTopRight", "PocketMiddleLeft", "PocketMiddleRight", "PocketBottomLeft", "PocketBottomRight" };
        ai.pockets = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            ai.pockets[i] = new GameObject(pocketNames[i]);
            // Even i gives x = -3 and odd i gives 3; the integer i / 2 is 0, 1 or 2, for z = 6, 0
            // or -6. So i = 3 gives (3, 0.15, 0), the fourth name, PocketMiddleRight.
            ai.pockets[i].transform.position = new Vector3(i % 2 == 0 ? -3f : 3f, BALL_RADIUS, 6f * (1 - i / 2));
            PocketManager pocket = Child(ai.pockets[i], "Trigger").AddComponent<PocketManager>();
            // (x / 3, 0, z / 6) is (±1, 0, ±1) at a corner, which normalises to a diagonal, and
            // (±1, 0, 0) at a middle pocket. A middle trigger thus lands at x = ±3.35.
            pocket.transform.position += new Vector3(ai.pockets[i].transform.position.x / 3f, 0f, ai.pockets[i].transform.position.z / 6f).normalized * 0.35f;
            SphereCollider trigger = pocket.gameObject.AddComponent<SphereCollider>();
            trigger.radius = 0.35f;
            trigger.isTrigger = true;
            pocket.pottedBallsPosition = pottedBalls;
            pocket.ballManager = ballManager;
            pocket.gameController = gameController;
            pocket.propertiesManager = properties;
            GameObject jaw = Child(ai.pockets[i], "Jaw");
            jaw.AddComponent<SphereCollider>().radius = 0.1f;
            // The jaw's bounciness stays 0, so the engine sends OnCollisionEnter to its
            // PocketCollider without deflecting the ball.
            jaw.AddComponent<PocketCollider>();
        }

        GameObject cue = new GameObject("Cue");
        Child(cue, "CueSprite").AddComponent<SpriteRenderer>().transform.eulerAngles = new Vector3(90f, 0f, 0f);
        GameObject lines = new GameObject("GuideLines");
        ghost.cueBallLine = Child(lines, "CueBallLine").AddComponent<LineRenderer>();
        ghost.cueBallLineAfterCollision = Child(lines, "CueBallLineAfterCollision").AddComponent<LineRenderer>();
        ghost.ghostBallLineRenderer = Child(lines, "GhostBall").AddComponent<LineRenderer>();
        ghost.secondBallPathGO = Child(lines, "SecondBallPath");
        ghost.secondBallPath = ghost.secondBallPathGO.AddComponent<LineRenderer>();
        // Deactivating the parent also makes the four guide-line children inactive in the
        // hierarchy.
        lines.SetActive(false);

        ghost.powerBar = new GameObject("PowerBar").AddComponent<Image>();
        GameObject powerCue = new GameObject("PowerCue");
        RectTransform powerCueRect = powerCue.AddComponent<RectTransform>();
        powerCueRect.position = new Vector3(POWER_BAR_X, POWER_BAR_TOP, 0f);
        powerCueRect.rect = new Rect(0f, 0f, 30f, 300f);
        ghost.powerCue = powerCue.AddComponent<Image>();
        ghost.timerImage = new GameObject("Timer").AddComponent<Image>();

        Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
        cam.transform.position = new Vector3(0f, 10f, 0f);
        // A half-height of 800 / 100 = 8 makes the screen 16 units tall, 50 points to a unit,
        // leaving 2 units beyond each end of the table.
        cam.orthographicSize = SCREEN_HEIGHT / 100f;
        cam.pixelWidth = SCREEN_WIDTH;
        cam.pixelHeight = SCREEN_HEIGHT;

        GameObject sound = new GameObject("Sound");
        SoundController soundController = sound.AddComponent<SoundController>();
        soundController.backgroundSource = sound.AddComponent<AudioSource>();
        soundController.soundSource = sound.AddComponent<AudioSource>();
        soundController.ballHitBall = new AudioClip { name = SoundController.BALLHITBALL };
        soundController.ballInHole = new AudioClip { name = SoundController.BALLINHOLE };
        soundController.ballHitTable = new AudioClip { name = SoundController.BALLHITTABLE };
        soundController.cueHitBall = new AudioClip { name = SoundController.CUEHITBALL };
        soundController.bcMusic = new AudioClip { name = "music" };

        HandScript hand = new GameObject("Hand").AddComponent<HandScript>();
        hand.cueBall = cueBall;
        hand.gameController = gameController;

        ghost.collisionController = collisions;
        ghost.gameController = gameController;
        ghost.aiController = ai;
        ghost.propertiesManager = properties;
        ghost.lineRenderers = lines;
        ghost.cue = cue;
        ghost.cueBall = cueBall;
        ghost.ballManager = ballManager;
        ghost.tableSize = table;
        ghost.soundController = soundController;
        ghost.cam = cam;
        ghost.maxTimeColor = new Color(0f, 1f, 0f);
        ghost.midTimeColor = new Color(1f, 1f, 0f);
        ghost.minTimeColor = new Color(1f, 0f, 0f);
        ghost.guideLinesColor = new Color(1f, 1f, 1f);
        ghost.guideLinesColorWrongBall = new Color(1f, 0f, 0f);
        return ghost;
    }

    // lets the given seconds pass, a frame at a time
    public static void Wait(float seconds)
    {
        // The frame count is seconds / 0.02 rounded to a whole number: Wait(1) runs 50 frames and
        // Wait(0.005) runs none.
        for (int frame = 0; frame < System.Math.Round(seconds / FRAME); frame++)
        {
            Engine.Frame(FRAME);
        }
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        // Vector3 is a struct, so the child gets a copy of the position and can then be moved on
        // its own.
        child.transform.position = parent.transform.position;
        return child;
    }

    private static void AddCushion(Vector3 position, Vector3 size)
    {
        GameObject cushion = new GameObject("Cushion");
        cushion.tag = "TableCollider";
        cushion.transform.position = position;
        BoxCollider box = cushion.AddComponent<BoxCollider>();
        box.size = size;
        // The engine sends a ball back with 0.8 of its speed into the cushion: hitting head-on at
        // 2 units a second, it leaves at 1.6.
        box.bounciness = 0.8f;
    }

    private static GameObject AddBall(string name, int type, Vector3 position)
    {
        GameObject ball = new GameObject(name);
        ball.tag = "Ball";
        ball.transform.position = position;
        ball.AddComponent<Ball>().BallType = type;
        ball.AddComponent<SphereCollider>().radius = BALL_RADIUS;
        Rigidbody body = ball.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.drag = BALL_DRAG;
        return ball;
    }
}
