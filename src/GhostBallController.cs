/*
 * Drives a pool turn for both the human and the AI: it aims the cue, predicts the first contact,
 * draws guide lines, runs the turn timer and the power bar, and fires the cue ball. Aim is held as
 * a yaw angle, cueDegree, which SetGhostBallPosition turns into a ray from the cue ball; a sphere
 * cast along that ray sets collisionCenter, and AddForce later shoots toward that point. Each
 * frame, Update reads gameController's PlayerPlaying and PlayingMode and runs one branch: human
 * aiming, human ball placing, AI ball placing or AI aiming. The power bar callbacks set lockUpdate
 * to freeze aiming during a pull, and pendingShot so that the next Update fires the shot. Start or
 * InitGame must run first, because they cache the cue ball radius, rigidbody and cue sprite that
 * the other methods read.
 */
using UnityEngine;
using UnityEngine.UI;

public class GhostBallController : MonoBehaviour
{

    #region TableInfo
    /// <summary>
    /// Table edges on the x/z plane, taken in Start from the table mesh's world bounds;
    /// IsOutOfTable keeps the cue ball a little inside them.
    /// </summary>
    private float tableMinX;
    private float tableMaxX;
    private float tableMinZ;
    private float tableMaxZ;
    #endregion
    /// <summary>
    /// Divisor that scales AI shot power. Start sets it to twice tableMaxX, which is the full table
    /// width only when the table is centred at x = 0.
    /// </summary>
    private float maxAIDistance;
    /// <summary>
    /// Aim yaw in degrees about the up axis. At 0 the shot points along +x, and
    /// SetGhostBallPosition rotates that base direction by this angle.
    /// </summary>
    public float cueDegree;
    /// <summary>
    /// Impulse size for the next shot. The power bar sets it for the human and TurnCueToGhostBall
    /// sets it for the AI; Start and InitGame reset it to 2.6.
    /// </summary>
    public float forceMagnitude;
    private Vector3 targetPosition;
    private Vector3 raycastHitObjPosition;

    private Quaternion rotateByAngle;

    public CollisionController collisionController;

    public GameController gameController;
    public AIController aiController;

    public PropertiesManager propertiesManager;
    public LineRenderer cueBallLine;
    public LineRenderer cueBallLineAfterCollision;
    public LineRenderer secondBallPath;
    public GameObject secondBallPathGO;
    public LineRenderer ghostBallLineRenderer;
    public GameObject lineRenderers;

    private Ray cueBallGuideLine;
    private Ray cueBallReboundLine;
    private Ray collidedBallLine;
    public Vector3 force;
    /// <summary>
    /// Position of the cue ball's centre at first contact (the ghost ball). SetGhostBallPosition
    /// sets it only when the sphere cast hits something, and the AI overwrites it with its own
    /// ghost position just before shooting. AddForce aims at it.
    /// </summary>
    public Vector3 collisionCenter;
    public RaycastHit raycastHit;
    public GameObject cue;
    public GameObject objectToHit;
    public GameObject cueBall;
    public BallManager ballManager;

    public Image powerBar;
    public Image powerCue;
    /// <summary>
    /// Progress of the AI cue turn, running from 0 to just over 1. It is static, so every instance
    /// of this class shares it.
    /// </summary>
    private static float t = 0.0f;
    private SpriteRenderer cueGraphics;
    /// <summary>
    /// Half the width of the cue ball collider in world units. It serves as the ball radius for
    /// spacing checks, sphere casts and cue placement.
    /// </summary>
    private float cueRadius;

    public GameObject tableSize;
    private Vector3 cueRotation;
    float LerpAICueAngle;
    float AICueAngle;
    float prevAngle;

    private GhostBall aiGhostBall = new GhostBall();

    private Rigidbody cueBallRigidBody;

    private Vector3 direction;

    /// <summary>
    /// True while the AI cue is sweeping toward its target angle. While it is set, the AI does not
    /// choose a new ghost ball each frame.
    /// </summary>
    private bool lerp;

    private bool getGhostBall;

    /// <summary>
    /// Set on the human's turn when the aimed ball is not a legal first hit; it switches the guide
    /// lines to guideLinesColorWrongBall.
    /// </summary>
    private bool onWrongBall;

    #region Colors
    public Color maxTimeColor, midTimeColor, minTimeColor;
    public Color guideLinesColor;
    public Color guideLinesColorWrongBall;
    #endregion

    #region Aiming
    /// <summary>
    /// Touch offsets from the cue ball centre, flattened to the ball's height: one taken at the
    /// press, one at the current drag frame.
    /// </summary>
    Vector3 fromTouch, toTouch;
    /// <summary>
    /// cueDegree at the moment of the press, so that dragging rotates the aim relative to it
    /// instead of snapping to the finger.
    /// </summary>
    float prevCueDegree;
    #endregion

    #region Timer
    public float timeLeft;
    /// <summary>
    /// Full length of the turn timer. timeLeft counts down from it, and their ratio drives the
    /// timer fill.
    /// </summary>
    public float timerTime;
    public float timerBasic = 20.0f;
    float actualClipValue;
    public Image timerImage;
    #endregion
    public SoundController soundController;
    #region PowerBar
    /// <summary>
    /// Resting y position of the power bar handle, read in Start. Every release and every shot
    /// moves the handle back to this height.
    /// </summary>
    float powerCueY;
    /// <summary>
    /// Travel range of the handle: the rect height times its world scale, so it is in the same
    /// units as the rect position.
    /// </summary>
    float powerCueMaxY;
    /// <summary>
    /// While true, Update skips the human aiming branch, so pressing the power bar or dragging the
    /// cue ball does not also rotate the aim.
    /// </summary>
    private bool lockUpdate;
    /// <summary>
    /// Armed by OnPowerbarUp after a pull. The next Update in human aiming calls AddForce and
    /// clears it.
    /// </summary>
    private bool pendingShot;
    private RectTransform rectPowerCue;
    #endregion
    public Camera cam;

    public SpriteRenderer CueGraphics { get => cueGraphics; set => cueGraphics = value; }

    public void Start()
    {
        cueRadius = cueBall.GetComponent<SphereCollider>().bounds.extents.x;

        targetPosition = new Vector3(0, cueBall.transform.position.y, cueBall.transform.position.z);

        forceMagnitude = 2.6f;

        cueDegree = 0.0f;

        //Initialize the Force vector to zero
        force = Vector3.zero;

        //get the spriteRenderer childcomponent of the cue.

        cueGraphics = cue.GetComponentInChildren<SpriteRenderer>();

        //get the cue initial rotation
        cueRotation = cueGraphics.transform.rotation.eulerAngles;

        cueBallRigidBody = cueBall.GetComponent<Rigidbody>();

        cue.SetActive(true);


        // SetGhostBallPosition must come after the caching above, because it reads cueRadius,
        // cueGraphics and cueRotation. It also builds the guide ray and places the cue behind the
        // ball.
        SetCuePosition();
        SetGhostBallPosition();

        // Each edge is the table transform position plus or minus half the world bounds size; for
        // example, position x 0 with size 4 gives -2 and 2.
        tableMinX = tableSize.transform.position.x - tableSize.GetComponent<MeshRenderer>().bounds.size.x / 2;
        tableMaxX = tableSize.transform.position.x + tableSize.GetComponent<MeshRenderer>().bounds.size.x / 2;
        tableMinZ = tableSize.transform.position.z - tableSize.GetComponent<MeshRenderer>().bounds.size.z / 2;
        tableMaxZ = tableSize.transform.position.z + tableSize.GetComponent<MeshRenderer>().bounds.size.z / 2;

        maxAIDistance = tableMaxX * 2f;

        // Limits input to one touch at a time.
        Input.multiTouchEnabled = false;

        //AIMING RELATED

        rectPowerCue = powerCue.GetComponent<RectTransform>();
        powerCueY = rectPowerCue.position.y;
        powerCueMaxY = rectPowerCue.rect.height * rectPowerCue.lossyScale.y;
    }

    /// <summary>
    /// Repeats Start's set-up for a new game, without re-reading the table or power bar data, and
    /// resets the turn timer.
    /// </summary>
    public void InitGame()
    {
        cueRadius = cueBall.GetComponent<SphereCollider>().bounds.extents.x;

        targetPosition = new Vector3(0, cueBall.transform.position.y, cueBall.transform.position.z);

        forceMagnitude = 2.6f;

        cueDegree = 0.0f;

        //Initialize the Force vector to zero
        force = Vector3.zero;

        //get the spriteRenderer childcomponent of the cue.

        cueGraphics = cue.GetComponentInChildren<SpriteRenderer>();

        //get the cue initial rotation
        cueRotation = cueGraphics.transform.rotation.eulerAngles;

        cueBallRigidBody = cueBall.GetComponent<Rigidbody>();

        cue.SetActive(true);


        SetCuePosition();
        SetGhostBallPosition();

        timerBasic = 30.0f;
        // Timer length is the 30 s base plus the selected cue's bonus; for example, a cueTime of 5
        // gives 35 s. timeLeft starts full, so the fill shows 1.
        timerTime = timerBasic + propertiesManager.cueTime[propertiesManager.GetCueIndex()];
        timeLeft = timerBasic + propertiesManager.cueTime[propertiesManager.GetCueIndex()];
        timerImage.fillAmount = 1;
    }


    // Update is called once per frame
    void Update()
    {
        // Runs only on the in-game screen, and is skipped while PlayingMode is -1.
        if (gameController.screen == GameController.screenInGame)
        {
            if (gameController.PlayingMode != -1)
            {
                if (gameController.PlayerPlaying == GameController.PLAYER_HUMAN)
                {
                    if (gameController.PlayingMode == GameController.MODE_AIMING || gameController.PlayingMode == GameController.MODE_PLACING_CUE_BALL)
                    {
                        // The timer runs only for the human, while aiming or placing the ball. The
                        // fill is the fraction of time remaining; for example, 7 s left of 35
                        // gives 0.2.
                        timeLeft -= Time.deltaTime;
                        actualClipValue = timeLeft / timerTime;
                        timerImage.fillAmount = actualClipValue;

                        // Below half, the colour blends from min to mid using the doubled
                        // fraction, so 0.2 lands 0.4 of the way. Above half, it blends from mid to
                        // max using (fraction - 0.5) doubled, so the colour meets at 0.5 without a
                        // jump.
                        if (actualClipValue < 0.5f)
                        {
                            timerImage.color = Color.Lerp(minTimeColor, midTimeColor, actualClipValue * 2);
                        }
                        else
                        {
                            timerImage.color = Color.Lerp(midTimeColor, maxTimeColor, (actualClipValue - 0.5f) * 2);
                        }
                        // On timeout the turn passes to the AI with the cue ball in hand. The
                        // guides are hidden, the power handle returns to rest and the lock is
                        // cleared. timeLeft is not restored here.
                        if (timeLeft <= 0)
                        {
                            timerImage.color = Color.green;
                            timerImage.fillAmount = 1;
                            lineRenderers.SetActive(false);
                            lockUpdate = false;
                            powerCue.transform.position = new Vector2(powerCue.transform.position.x, powerCueY);
                            gameController.PlayerPlaying = GameController.PLAYER_AI;
                            gameController.PlayingMode = GameController.MODE_PLACING_CUE_BALL;
                        }
                    }
                }


                //SET CUE DIRECTION AT START OF THE GAME
                if (gameController.PlayerPlaying == GameController.PLAYER_HUMAN && gameController.PlayingMode == GameController.MODE_AIMING && !lockUpdate)
                {
                    // Capture the finger later so you can calculate the angle


                    if (Input.GetMouseButtonDown(0))
                    {
                        // On the press, store the touch as a vector from the cue ball on the
                        // ball's height plane, and remember the current aim.
                        fromTouch = (cam.ScreenToWorldPoint(Input.mousePosition));
                        fromTouch.y = cueBall.transform.position.y;

                        fromTouch -= cueBall.transform.position;

                        prevCueDegree = cueDegree;
                    }
                    // This is where we spin the object
                    else if (Input.GetMouseButton(0))
                    {
                        // During the drag, the aim becomes the angle at the press plus the signed
                        // angle swept between the two touch vectors about up. For example,
                        // pressing along +x and dragging to +z gives -90, because their cross
                        // product points down.
                        toTouch = (cam.ScreenToWorldPoint(Input.mousePosition));
                        toTouch.y = cueBall.transform.position.y;

                        toTouch -= cueBall.transform.position;

                        // Calculate the angle we need to spin it by
                        cueDegree = prevCueDegree + SignedAngle(fromTouch, toTouch, Vector3.up);
                        // Rebuilds the guide ray, the cue pose and the guide lines for the new
                        // angle.
                        SetGhostBallPosition();
                    }

                    // A shot armed by OnPowerbarUp fires here, one frame after release. This works
                    // because OnPowerbarUp also clears lockUpdate, which gates this branch.
                    if (pendingShot)
                    {
                        AddForce();
                        pendingShot = false;
                    }
                }


                //SET CUEBALL POSITION IN HAND AT START OF THE GAME
                else if (gameController.PlayerPlaying == GameController.PLAYER_HUMAN && gameController.PlayingMode == GameController.MODE_PLACING_CUE_BALL)
                {
                    // While the ball is in hand it is held still, so physics does not move it
                    // between frames.
                    if (cueBallRigidBody.velocity.magnitude > 0)
                        cueBallRigidBody.velocity = Vector3.zero;
                    // The touch point is projected to the cue ball's height. Both placement paths
                    // below reject it when it lies near an edge or near another ball.
                    Vector3 touchPosition = new Vector3(cam.ScreenToWorldPoint(Input.mousePosition).x, cueBall.transform.position.y, cam.ScreenToWorldPoint(Input.mousePosition).z);
                    // While the finger is down on a valid spot, the ball follows it and aiming
                    // stays locked.
                    if (Input.GetMouseButton(0) && !IsOutOfTable(touchPosition) && !IsOnAnotherBall(touchPosition))
                    {


                        cueBall.transform.position = touchPosition;
                        cueBallRigidBody.velocity = Vector3.zero;
                        lockUpdate = true;
                    }
                    else if (Input.GetMouseButtonUp(0) && !IsOutOfTable(touchPosition) && !IsOnAnotherBall(touchPosition))
                    {

                        // Releasing on a valid spot ends placing: the mode becomes aiming, the
                        // balls go dynamic, and the guides and cue come back with a fresh aim. A
                        // release on an invalid spot keeps the ball in hand.
                        gameController.PlayingMode = GameController.MODE_AIMING;
                        ballManager.SetBallsToDynamic();

                        lineRenderers.SetActive(true);
                        SetGhostBallPosition();
                        cue.SetActive(true);
                        lockUpdate = false;

                    }
                }

                //SET CUEBALL POSITION IN HAND AT START OF THE GAME - ai

                else if (gameController.PlayerPlaying == GameController.PLAYER_AI && gameController.PlayingMode == GameController.MODE_PLACING_CUE_BALL)
                {
                    // When no cue turn is running, AI placing finishes in a single frame. The AI
                    // picks a spot for its group (all balls but the black before groups are set),
                    // the ball is moved there and stilled, and the mode moves to aiming.
                    if (!lerp)
                    {



                        if (gameController.IsBallTypesWereSet)
                        {
                            if (gameController.AIBallType == GameController.STRIPED_BALLS)
                            {
                                aiGhostBall = aiController.GetCueBallPlacePosition(ballManager.stripedBalls);
                            }
                            else if (gameController.AIBallType == GameController.FULL_BALLS)
                            {
                                aiGhostBall = aiController.GetCueBallPlacePosition(ballManager.fullBalls);
                            }
                            else if (gameController.AIBallType == GameController.BLACK_BALL)
                            {
                                aiGhostBall = aiController.GetCueBallPlacePosition(ballManager.blackBall);
                            }
                        }
                        else
                        {
                            aiGhostBall = aiController.GetCueBallPlacePosition(ballManager.ballsWithoutBlack);
                        }
                        cueBall.transform.position = aiGhostBall.CuePlacePosition;
                        cueBall.GetComponent<Rigidbody>().velocity = Vector3.zero;
                        getGhostBall = false;
                        gameController.PlayingMode = GameController.MODE_AIMING;
                        cue.SetActive(true);
                    }
                }
                //TURN CUE TO THE GHOSTBALL POSITION 
                else if (gameController.PlayerPlaying == GameController.PLAYER_AI && gameController.PlayingMode == GameController.MODE_AIMING)
                {
                    // On the first AI aiming frame, while lerp is still false, the target ghost
                    // ball is chosen by the same group rule used for placing, and the sweep is set
                    // up. Later frames only advance the sweep.
                    if (!lerp || getGhostBall)
                    {




                        if (gameController.IsBallTypesWereSet)
                        {
                            if (gameController.AIBallType == GameController.STRIPED_BALLS)
                            {
                                aiGhostBall = aiController.GetGhostBall(ballManager.stripedBalls);

                            }
                            else if (gameController.AIBallType == GameController.FULL_BALLS)
                            {
                                aiGhostBall = aiController.GetGhostBall(ballManager.fullBalls);
                            }
                            else if (gameController.AIBallType == GameController.BLACK_BALL)
                            {
                                aiGhostBall = aiController.GetGhostBall(ballManager.blackBall);
                            }
                        }
                        else
                        {
                            aiGhostBall = aiController.GetGhostBall(ballManager.ballsWithoutBlack);
                        }
                        objectToHit = aiGhostBall.BallOn;

                        //only get the x values for the target position
                        targetPosition = new Vector3(0, cueBall.transform.position.y, cueBall.transform.position.z);

                        //vector from cueBall to target
                        Vector3 ballToTarget;

                        // Both branches give a vector pointing toward -x with length |x|. For
                        // example, x = -2 gives (-2,0,0) and x = 3 gives (-3,0,0); at x = 0 the
                        // vector is zero.
                        if (cueBall.transform.position.x < 0)
                        {
                            ballToTarget = cueBall.transform.position - targetPosition;
                        }
                        else
                        {
                            ballToTarget = targetPosition - cueBall.transform.position;
                        }

                        Vector3 ballToGhost = aiGhostBall.Position - cueBall.transform.position;

                        //the vector between the target and the cueBall
                        direction = targetPosition - cueBall.transform.position;

                        // Angle360 measures from -x and adds 180, which equals the yaw from the +x
                        // base aim, in 0..360. For example, with the ghost ball straight along -z,
                        // the signed angle from -x is -90, which gives 90; rotating +x by 90 about
                        // up then points along -z.
                        AICueAngle = Angle360(ballToTarget, ballToGhost, Vector3.up);

                        prevAngle = cueDegree;
                        lerp = true;
                        ballManager.SetBallsToDynamic();

                    }

                    // Brings the start angle into 0..360. When the target is past 180, the sweep
                    // starts from 360 whatever the current aim; for example, a target of 270
                    // sweeps from 360 down to 270.
                    if (prevAngle < 0)
                    {
                        prevAngle += 360;
                    }

                    if (AICueAngle > 180)
                    {
                        prevAngle = 360f;
                    }
                    TurnCueToGhostBall(prevAngle, AICueAngle);
                }

            }
        }
    }

    //function for checking if it is possible to set cueBall position

    public bool IsOnAnotherBall(Vector3 position)
    {
        // True when the spot is closer than 2.3 radii to the centre of any ball in ballsOnTable.
        // Touching balls sit 2 radii apart, so this leaves 0.3 radius of space. An empty list
        // gives false.
        bool onAnotherBall = false;
        int numberOfBallsOnTable = ballManager.ballsOnTable.Count;
        for (int i = 0; i < numberOfBallsOnTable; i++)
        {
            float tempDistance = Vector3.Distance(position, ballManager.ballsOnTable[i].transform.position);
            if (tempDistance < (cueRadius * 2.3f))
            {
                onAnotherBall = true;
                break;
            }
        }
        return onAnotherBall;
    }

    public bool IsOutOfTable(Vector3 position)
    {

        // A spot counts as off the table when it lies within 1.1 radii of any edge, boundary
        // included. For example, with tableMaxX 2 and radius 0.1, x must stay below 1.89.
        if (position.x <= tableMinX + (cueRadius * 1.1f) || position.x >= tableMaxX - (cueRadius * 1.1f) || position.z <= tableMinZ + (cueRadius * 1.1f) || position.z >= tableMaxZ - (cueRadius * 1.1f))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void OnPowerbarDown()
    {
        // Freezes touch aiming while the finger is on the power bar, so the pull does not also
        // turn the cue.
        if (gameController.PlayerPlaying == GameController.PLAYER_HUMAN && gameController.PlayingMode == GameController.MODE_AIMING)
        {
            lockUpdate = true;
        }
    }
    public void OnPowerbarUp()
    {
        // A release below the rest height arms a shot; a release at or above rest cancels it.
        // Either way, the handle snaps back to rest and aiming is unlocked.
        if (Input.mousePosition.y < powerCueY && gameController.PlayerPlaying == GameController.PLAYER_HUMAN && gameController.PlayingMode == GameController.MODE_AIMING)
        {

            powerCue.transform.position = new Vector2(powerCue.transform.position.x, powerCueY);

            pendingShot = true;
            lockUpdate = false;
        }
        else
        {
            powerCue.transform.position = new Vector2(powerCue.transform.position.x, powerCueY);
            lockUpdate = false;
        }
    }

    public void OnPowerBarDrag()
    {
        if (gameController.PlayerPlaying == GameController.PLAYER_HUMAN && gameController.PlayingMode == GameController.MODE_AIMING)
        {
            // Handles the drag only while the handle sits in its range, from rest down to rest
            // minus 14/15 of the travel. Pointer positions outside that range are ignored for this
            // frame.
            if (rectPowerCue.position.y <= powerCueY)
            {
                if (rectPowerCue.position.y >= -powerCueMaxY + powerCueMaxY / 15 + powerCueY)
                {
                    if (Input.mousePosition.y > powerCueY || Input.mousePosition.y < -powerCueMaxY + powerCueMaxY / 15 + powerCueY)
                        return;


                    // newCuePosY works out to the pointer y, so the handle tracks the finger. The
                    // pull fraction sets both the cue pull-back, up to 8 radii, and the power:
                    // base 5 plus the selected cue's cueForce / 10 × 1.5, scaled by the fraction.
                    // For example, cueForce 20 gives 8, and a half pull gives 4.
                    float dragHeight = powerCueY - Input.mousePosition.y;
                    float newCuePosY = powerCueY - dragHeight;
                    float fillBarValue = dragHeight / powerCueMaxY;
                    float cuePullOffset = fillBarValue * (8f * cueRadius);
                    forceMagnitude = 5f + propertiesManager.cueForce[propertiesManager.GetCueIndex()] / 10 * 1.5f;
                    forceMagnitude *= fillBarValue;



                    rectPowerCue.position = new Vector2(rectPowerCue.position.x, newCuePosY);
                    // Moves the cue back along the current guide ray by one radius plus the pull
                    // offset.
                    cue.transform.position = cueBall.transform.position - (cueRadius + cuePullOffset) * (cueBallGuideLine.direction.normalized);


                }
            }

            // These clamps keep the handle inside the range checked above, so later drags are not
            // blocked. Above rest, the handle goes to 1 unit below rest. Past the bottom limit, it
            // is pulled back to 1/13 of the travel from the bottom, just inside the 1/15 limit.
            if (rectPowerCue.position.y > powerCueY)
                rectPowerCue.position = new Vector2(rectPowerCue.position.x, powerCueY - 1f);

            if (rectPowerCue.position.y < powerCueY - powerCueMaxY + powerCueMaxY / 15)
                rectPowerCue.position = new Vector2(rectPowerCue.position.x, powerCueY - powerCueMaxY + powerCueMaxY / 13f);
        }

    }



    /// <summary>
    /// Advances the AI cue sweep by one frame and shoots when the sweep ends. t grows by 0.6 per
    /// second, so a sweep takes about 1.7 s.
    /// </summary>
    void TurnCueToGhostBall(float prevAngle, float AICueAngle)
    {

        if (!lerp)
            return;
        // Lerp runs before t grows, so the last angle drawn uses a t of at most 1. The parameters
        // shadow the fields of the same names.
        LerpAICueAngle = Mathf.Lerp(prevAngle, AICueAngle, t);
        t += 0.6f * Time.deltaTime;
        cueDegree = LerpAICueAngle;
        SetGhostBallPosition();
        if (t > 1.0f)
        {
            // The shot aims exactly at the ghost ball, replacing the contact point found by the
            // sweep's last SetGhostBallPosition call.
            collisionCenter = aiGhostBall.Position;

            t = 0.0f;
            lerp = false;
            getGhostBall = false;

            // Power scales with the ghost ball's pocket distance over maxAIDistance, capped at 1,
            // and uses the AI's cue. For example, cueForce 20 gives 8, and half the maximum
            // distance gives 4.
            float distanceFactor = aiGhostBall.GhostPocketDistance / maxAIDistance;
            if (distanceFactor > 1f)
                distanceFactor = 1f;
            forceMagnitude = 5f + propertiesManager.cueForce[gameController.player2CueIndex] / 10 * 1.5f;
            forceMagnitude *= distanceFactor;

            AddForce();
            gameController.PlayingMode = GameController.MODE_SHOOTING;
        }
    }



    /// <summary>
    /// Returns the unsigned angle (0..180) between the vectors, negative when their cross product
    /// points against normal. With up as the normal, a positive result means turning from +x toward
    /// -z; parallel vectors count as positive.
    /// </summary>
    public static float SignedAngle(Vector3 from, Vector3 to, Vector3 normal)
    {
        float angle = Vector3.Angle(from, to);
        float sign = Mathf.Sign(Vector3.Dot(normal, Vector3.Cross(from, to)));
        return angle * sign;
    }

    /// <summary>
    /// The same signed angle shifted by 180, so the result lies in 0..360.
    /// </summary>
    public static float Angle360(Vector3 from, Vector3 to, Vector3 normal)
    {
        float angle = Vector3.Angle(from, to);
        float sign = Mathf.Sign(Vector3.Dot(normal, Vector3.Cross(from, to)));
        return angle * sign + 180f;
    }

    /// <summary>
    /// Puts the cue one ball radius behind the cue ball, opposite the current guide ray.
    /// </summary>
    public void SetCuePosition()
    {
        cue.transform.position = cueBall.transform.position - (cueRadius) * (cueBallGuideLine.direction.normalized);
    }


    /// <summary>
    /// Fires the cue ball toward collisionCenter as an impulse of size forceMagnitude, then ends
    /// aiming. It flags the collision controller, hides the cue and guides, returns the human's
    /// power handle to rest, sets shooting mode, plays the hit sound, and clears lockUpdate and
    /// pendingShot.
    /// </summary>
    public void AddForce()
    {
        Vector3 distance = collisionCenter - cueBall.transform.position;


        // The force is in the direction between the points where collision occurs
        force = distance.normalized * forceMagnitude;

        collisionController.calculateCollision = true;
        collisionController.CheckBallHit = true;
        cue.SetActive(false);

        lineRenderers.SetActive(false);
        if (gameController.PlayerPlaying == GameController.PLAYER_HUMAN)
            powerCue.transform.position = new Vector2(powerCue.transform.position.x, powerCueY);

        cueBall.GetComponent<Rigidbody>().AddForce(force, ForceMode.Impulse);

        gameController.PlayingMode = GameController.MODE_SHOOTING;

        soundController.PlaySound(SoundController.CUEHITBALL, 0.7f);
        lockUpdate = false;
        pendingShot = false;
    }

    /// <summary>
    /// Turns cueDegree into the guide ray and poses the cue sprite and cue. It then sphere-casts to
    /// find the first contact and, on the human's aiming turn, draws the guide lines.
    /// </summary>
    public void SetGhostBallPosition()
    {

        //only get the x values for the target position
        targetPosition = new Vector3(0f, cueBall.transform.position.y, cueBall.transform.position.z);

        //the vector between the target and the cueBall
        Vector3 direction = targetPosition - cueBall.transform.position;

        // targetPosition differs from the ball only in x, so taking the absolute value makes a +x
        // vector of length |x|, which is zero at x = 0. The Ray below normalises it.
        direction.x = Mathf.Abs(direction.x);
        direction.y = Mathf.Abs(direction.y);
        direction.z = Mathf.Abs(direction.z);

        // The cue sprite's stored x and z angles go into this rotation, so they apply to the aim
        // vector as well; only the yaw comes from cueDegree.
        rotateByAngle = Quaternion.Euler(cueRotation.x, cueDegree, cueRotation.z);

        direction = rotateByAngle * direction;
        cueGraphics.transform.eulerAngles = new Vector3(cueRotation.x, rotateByAngle.eulerAngles.y, cueRotation.z);

        cueBallGuideLine = new Ray(cueBall.transform.position, direction);
        cue.transform.position = cueBall.transform.position - (cueRadius) * (cueBallGuideLine.direction.normalized);



        // A cast with the ball's radius finds the first thing the whole ball would touch, up to
        // 1000 units away. The hit point plus one radius along the surface normal is the cue
        // ball's centre at contact. If nothing is hit, collisionCenter and the lines keep their
        // previous values.
        if (Physics.SphereCast(cueBallGuideLine, cueRadius, out raycastHit, 1000f))
        {
            collisionCenter = raycastHit.point + cueRadius * raycastHit.normal;


            //the object the cueball hits first
            if (raycastHit.transform.tag == "Ball")
            {
                //execute the following ONLY if it's players turn
                //should only change when player GoodBall is not nul - can be set in the gameController after the first shoot in the game
                if (gameController.PlayerPlaying == GameController.PLAYER_HUMAN)
                {
                    objectToHit = raycastHit.transform.gameObject;
                    // A legal first hit is any ball of the player's type once groups are set;
                    // before that, it is anything but the black.
                    if (gameController.IsBallTypesWereSet)
                    {
                        if (objectToHit.GetComponent<Ball>().BallType == gameController.PlayerBallType)
                        {
                            onWrongBall = false;
                        }
                        else
                        {
                            onWrongBall = true;
                        }
                    }
                    else
                    {
                        if (objectToHit.GetComponent<Ball>().BallType == GameController.BLACK_BALL)
                        {
                            onWrongBall = true;
                        }
                        else
                        {
                            onWrongBall = false;
                        }
                    }
                }
                raycastHitObjPosition = raycastHit.transform.position;
                // AddForce recomputes force from collisionCenter when the shot actually fires.
                Vector3 distance = collisionCenter - cueBall.transform.position;


                // The force is in the direction between the points where collision occurs
                force = distance.normalized * forceMagnitude;

                // Only the human's turn refreshes the collision controller's predicted paths. On
                // the AI's turn, the rays below reuse the previous b1Path and b2Path.
                if (gameController.PlayerPlaying == GameController.PLAYER_HUMAN)
                {
                    collisionController.CalculatePath();
                }
                // Ray normalises its direction, so GetPoint(0.5f) below lands half a unit along
                // each path.
                cueBallReboundLine = new Ray(collisionCenter, collisionController.b1Path);
                collidedBallLine = new Ray(raycastHit.transform.position, collisionController.b2Path);
                //only render the lines if is the players turn, not AI

                if (gameController.PlayerPlaying == GameController.PLAYER_HUMAN && gameController.PlayingMode == GameController.MODE_AIMING)
                {


                    lineRenderers.SetActive(true);
                    secondBallPathGO.SetActive(true);

                    // The two branches set the same points and differ only in colour.
                    if (onWrongBall)
                    {

                        cueBallLine.SetPosition(0, cueBall.transform.position);
                        cueBallLine.SetPosition(1, collisionCenter);
                        cueBallLine.startColor = guideLinesColorWrongBall;
                        cueBallLine.endColor = guideLinesColorWrongBall;

                        cueBallLineAfterCollision.SetPosition(0, collisionCenter);
                        cueBallLineAfterCollision.SetPosition(1, cueBallReboundLine.GetPoint(0.5f));
                        cueBallLineAfterCollision.startColor = guideLinesColorWrongBall;
                        cueBallLineAfterCollision.endColor = guideLinesColorWrongBall;


                        secondBallPath.SetPosition(0, raycastHit.transform.position);
                        secondBallPath.SetPosition(1, collidedBallLine.GetPoint(0.5f));
                        secondBallPath.startColor = guideLinesColorWrongBall;
                        secondBallPath.endColor = guideLinesColorWrongBall;

                        ghostBallLineRenderer.transform.position = collisionCenter;
                        ghostBallLineRenderer.startColor = guideLinesColorWrongBall;
                        ghostBallLineRenderer.endColor = guideLinesColorWrongBall;


                    }
                    else
                    {
                        cueBallLine.SetPosition(0, cueBall.transform.position);
                        cueBallLine.SetPosition(1, collisionCenter);
                        cueBallLine.startColor = guideLinesColor;
                        cueBallLine.endColor = guideLinesColor;

                        cueBallLineAfterCollision.SetPosition(0, collisionCenter);
                        cueBallLineAfterCollision.SetPosition(1, cueBallReboundLine.GetPoint(0.5f));
                        cueBallLineAfterCollision.startColor = guideLinesColor;
                        cueBallLineAfterCollision.endColor = guideLinesColor;

                        secondBallPath.SetPosition(0, raycastHit.transform.position);
                        secondBallPath.SetPosition(1, collidedBallLine.GetPoint(0.5f));
                        secondBallPath.startColor = guideLinesColor;
                        secondBallPath.endColor = guideLinesColor;

                        ghostBallLineRenderer.transform.position = collisionCenter;
                        ghostBallLineRenderer.startColor = guideLinesColor;
                        ghostBallLineRenderer.endColor = guideLinesColor;
                    }
                }
            }
            else if (raycastHit.transform.tag == "TableCollider")
            {

                // A cushion hit has no second ball, so its path line is hidden.
                secondBallPathGO.SetActive(false);

                //execute the following ONLY if it's players turn

                if (gameController.PlayerPlaying == GameController.PLAYER_HUMAN)
                {

                    objectToHit = raycastHit.transform.gameObject;

                }
                raycastHitObjPosition = raycastHit.transform.position;
                Vector3 distance = collisionCenter - cueBall.transform.position;


                // The force is in the direction between the points where collision occurs
                force = distance.normalized * forceMagnitude;


                //only render the lines if is the players turn, not AI
                if (gameController.PlayerPlaying == GameController.PLAYER_HUMAN && gameController.PlayingMode == GameController.MODE_AIMING)
                {
                    // The rebound point taken from cueBallReboundLine is replaced further down by
                    // the shot direction mirrored about the cushion normal. The second-ball line
                    // is set, but its object is hidden.
                    cueBallLine.SetPosition(0, cueBall.transform.position);
                    cueBallLine.SetPosition(1, collisionCenter);

                    cueBallLine.SetPosition(0, cueBall.transform.position);
                    cueBallLine.SetPosition(1, collisionCenter);
                    cueBallLine.startColor = guideLinesColor;
                    cueBallLine.endColor = guideLinesColor;


                    cueBallLineAfterCollision.SetPosition(0, collisionCenter);
                    cueBallLineAfterCollision.SetPosition(1, cueBallReboundLine.GetPoint(0.5f));
                    cueBallLineAfterCollision.startColor = guideLinesColor;
                    cueBallLineAfterCollision.endColor = guideLinesColor;

                    secondBallPath.SetPosition(0, raycastHit.transform.position);
                    secondBallPath.SetPosition(1, collidedBallLine.GetPoint(0.5f));
                    secondBallPath.startColor = guideLinesColor;
                    secondBallPath.endColor = guideLinesColor;



                    ghostBallLineRenderer.transform.position = collisionCenter;
                    ghostBallLineRenderer.startColor = guideLinesColor;
                    ghostBallLineRenderer.endColor = guideLinesColor;

                    Vector3 pathAfterCollisionWIthTable = Vector3.Reflect(cueBallGuideLine.direction, raycastHit.normal);
                    Ray pathAfterCollisionWIthTableRay = new Ray(collisionCenter, pathAfterCollisionWIthTable);

                    cueBallLineAfterCollision.SetPosition(0, collisionCenter);
                    cueBallLineAfterCollision.SetPosition(1, pathAfterCollisionWIthTableRay.GetPoint(0.5f));
                    ghostBallLineRenderer.transform.position = collisionCenter;
                }
            }
        }
    }

    /// <summary>
    /// Redraws the guide line points from the last sphere cast without changing colours, after
    /// checking that a hit exists. Any hit not tagged Ball uses the mirrored rebound.
    /// </summary>
    void DrawDebugLines()
    {

        //draw the lines only if it's player turn
        if (gameController.PlayerPlaying == GameController.PLAYER_HUMAN && gameController.PlayingMode == GameController.MODE_AIMING)
        {
            if (raycastHit.transform != null)
            {
                if (raycastHit.transform.tag == "Ball")
                {



                    cueBallLine.SetPosition(0, cueBall.transform.position);
                    cueBallLine.SetPosition(1, collisionCenter);

                    cueBallLineAfterCollision.SetPosition(0, collisionCenter);
                    cueBallLineAfterCollision.SetPosition(1, cueBallReboundLine.GetPoint(0.5f));



                    secondBallPath.SetPosition(0, raycastHit.transform.position);
                    secondBallPath.SetPosition(1, collidedBallLine.GetPoint(0.5f));

                }
                else
                {

                    cueBallLine.SetPosition(0, cueBall.transform.position);
                    cueBallLine.SetPosition(1, collisionCenter);
                    Vector3 pathAfterCollisionWIthTable = Vector3.Reflect(cueBallGuideLine.direction, raycastHit.normal);
                    Ray pathAfterCollisionWIthTableRay = new Ray(collisionCenter, pathAfterCollisionWIthTable);

                    cueBallLineAfterCollision.SetPosition(0, collisionCenter);
                    cueBallLineAfterCollision.SetPosition(1, pathAfterCollisionWIthTableRay.GetPoint(0.5f));


                }



            }
        }
    }
}
