/*
 * Runs a patrolling enemy that walks along the ground, turns where the ground ends, and charges a
 * laser while a ray from its sight point hits the player. Its behaviour is split into handlers
 * named after BugBotState values, and every transition is made by assigning the inherited
 * currentState. React, Turning and Disengage start an animator trigger and end only when
 * BugBotAnimController calls ReactComplete, TurnComplete or DisengageComplete. Start snaps the bot
 * to the ground and records the pose that Init restores and FlipDirection mirrors. Level Start and
 * Restart events run Reset, which also brings the bot back after the player has destroyed it.
 */
using UnityEngine;
using DG.Tweening;

public class BugBot : EnemyBase {
    public BugBotAnimController animController;
    public Transform playerRayPoint;
    public Transform walkableRayPoint;
    public Transform eyePoint;
    public LaserOld laser;
    public LayerMask acceptableColliders;
    public LayerMask defaultLayer;

    [Tooltip("Should the bot look the other way at start?")]
    public bool flip;
    [Tooltip("Should the bot walk around?")]
    public bool walker = true;
    [Tooltip("How far ahead can the bot see?")]
    public float firingRange = 5f;
    [Tooltip("How long does it take the bot to charge a shot?")]
    public float aimingSpeed = 3f;
    [Tooltip("Tweaked together with the animation")]
    public float walkSpeedMultiplier = 1f;

    public enum BugBotState { Idle, Walking, Turning, React, Charging, Disengage }

    private int direction = 1;
    private Vector3 startPosition;
    private float currSpeed;
    private bool walking;
    private bool playerInSight;
    private float aimTimer;
    /// <summary>
    /// Only updated when the sight ray hits the player, so it otherwise keeps the last measured
    /// value.
    /// </summary>
    private float distanceToPlayer;
    /// <summary>
    /// FlipDirection mirrors from these recorded starts, not from the current positions, so
    /// repeated flips never accumulate.
    /// </summary>
    private Vector3 walkableRayPointStartPos;
    private Vector3 playerRayPointStartPos;
    private Vector3 laserStartPos;
    private Vector3 EyeLookPos = Vector3.zero;

    /// <summary>
    /// Record of one ray's last cast: segment ends, optional hit sphere, colour and visibility;
    /// each ray method creates its record on first use and fills it on every cast.
    /// </summary>
    private RayData playerRayData;      private class RayData {
        public Vector3 startPos;
        public Vector3 endPos;
        public bool showSphere;
        public Vector3 spherePos;
        public Color color = Color.white;
        public bool visible = true;
    }

    private RayData walkingRayData;
    private RayData snappingRayData;

    /// <summary>
    /// Snapping comes first so startPosition holds the grounded point, and the start poses are read
    /// before Init writes them back.
    /// </summary>
    private void Start() {
        SnappToGround();

        startPosition = transform.position;
        walkableRayPointStartPos = walkableRayPoint.localPosition;
        playerRayPointStartPos = playerRayPoint.localPosition;
        laserStartPos = laser.GetPosition(true);

        Init();
    }

    /// <summary>
    /// The stored value always changes, but the animator's speed parameter is only sent while the
    /// object is active in the hierarchy.
    /// </summary>
    public float Speed {
        get { return currSpeed; }
        set {
            currSpeed = value;

            if (gameObject.activeInHierarchy) {
                animController.SetSpeed(currSpeed);
            }
        }
    }

    /// <summary>
    /// Subscribing here and unsubscribing only in OnDestroy keeps the bot listening while it is
    /// deactivated by the player, so a Start or Restart event can reactivate it through Reset.
    /// </summary>
    private void Awake() {
        GameEvents.levelEvent += OnLevelEvent;
    }

    private void OnDestroy() {
        GameEvents.levelEvent -= OnLevelEvent;
    }

    private void OnLevelEvent(GameEvents.LevelEventType type) {
        switch (type) {
            case GameEvents.LevelEventType.Start: {
                Reset();
                break;
            }
            case GameEvents.LevelEventType.Restart: {
                Reset();
                break;
            }
            case GameEvents.LevelEventType.Checkpoint: {
                break;
            }
            case GameEvents.LevelEventType.Complete: {
                break;
            }
        }
    }

    /// <summary>
    /// Init leaves direction alone, so Reset sets it to 1 first. With flip set, FlipDirection tests
    /// the ground on the new side, and a walker with no ground there keeps facing +1.
    /// </summary>
    private void Init() {
        transform.position = startPosition;
        walkableRayPoint.localPosition = walkableRayPointStartPos;
        playerRayPoint.localPosition = playerRayPointStartPos;
        playerRayPoint.localEulerAngles = new Vector3(0f, 0f, 0f);
        laser.SetPosition(laserStartPos, true);
        laser.invertX = false;

        if (flip) {
            FlipDirection();
        } else {
            animController.SetDirection(direction);
        }

        currentState = BugBotState.Idle;
    }

    private void OnTriggerEnter(Collider other) {
        if (other.tag == "Player") {
            AudioManager.PlaySFXClip("BugBotKilled", 1f);
            gameObject.SetActive(false);
        }
    }

    #region IDLE

    private void Idle_EnterState () {
        Speed = 0f;
    }

    /// <summary>
    /// Sight takes priority over walking, and a non-walker leaves Idle only to react. A walker with
    /// ground on neither side stays Idle, flipping and flipping back every frame.
    /// </summary>
    private void Idle_Update() {
        playerInSight = IsPlayerInSight();

        if (playerInSight) {
            Debug.Log("Idle Update :: Player in sight");
            Speed = 0f;
            currentState = BugBotState.React;
        } else {
            if(walker) {
                if (IsWalkable()) {
                    walking = true;
                    currentState = BugBotState.Walking;
                } else {
                    walking = false;
                    TryTurning();
                }
            }
        }
    }

    #endregion

    #region WALKING

    /// <summary>
    /// Tweens Speed from 0 to 1 over one second through the property, so the animator follows the
    /// ramp; a walk entered at non-zero speed skips it.
    /// </summary>
    private void Walking_EnterState() {
        if (Speed == 0f) {
            DOTween.To(value => Speed = value, 0f, 1f, 1f);
        }
    }

    private void Walking_Update() {
        playerInSight = IsPlayerInSight();

        if (playerInSight) {
            currentState = BugBotState.React;
        } else {
            walking = IsWalkable();

            if (!walking) {
                TryTurning();
            }

            // No movement until Speed reaches 0.5. The rotation never changes, so direction -1
            // steps backwards along forward: Speed 1, multiplier 1 and deltaTime 0.02 move 0.02
            // units.
            if (Speed >= 0.5f) {
                transform.position += transform.forward * direction * (Speed * Time.deltaTime * walkSpeedMultiplier);
            }
        }
    }

    /// <summary>
    /// FlipDirection returns true only for a walker with ground on the new side; otherwise it has
    /// already flipped back, and the bot goes Idle instead of playing the turn.
    /// </summary>
    private void TryTurning() {
        if(FlipDirection()) {
            currentState = BugBotState.Turning;
        } else {
            currentState = BugBotState.Idle;
        }
    }

    #endregion

    #region REACT

    private void React_EnterState() {
        Speed = 0f;
        animController.SetTrigger("react");
    }

    /// <summary>
    /// Sight is checked again after the animation, so a player who left during it leads to
    /// Disengage.
    /// </summary>
    public void ReactComplete() {
        playerInSight = IsPlayerInSight();

        if (playerInSight) {
            Debug.Log("React complete :: Player in sight");
            currentState = BugBotState.Charging;
        } else {
            Debug.Log("React complete :: Player not in sight");
            currentState = BugBotState.Disengage;
        }
    }

    #endregion

    #region CHARGING

    /// <summary>
    /// The laser grows with the charge fraction: distance 4 and aimingSpeed 3 give length 2 after
    /// 1.5 seconds. Fire resets aimTimer, so the charge restarts while the player stays in sight.
    /// </summary>
    private void Charging_Update() {
        playerInSight = IsPlayerInSight();

        if (playerInSight) {
            aimTimer += 1 * Time.deltaTime;

            laser.SetPosition(eyePoint.position, false);
            laser.SetLength(distanceToPlayer * (aimTimer / aimingSpeed));

            if (aimTimer >= aimingSpeed) {
                Fire();
            }
        } else {
            aimTimer = 0f;
            laser.SetLength(distanceToPlayer * (aimTimer / aimingSpeed));
            currentState = BugBotState.Disengage;
        }
    }

    #endregion

    #region DISENGAGE

    private void Disengage_EnterState() {
        animController.SetTrigger("disengage");
    }

    public void DisengageComplete() {
        currentState = BugBotState.Idle;
    }

    #endregion

    #region TURNING

    private void Turning_EnterState() {
        animController.SetTrigger("turn");
    }

    public void TurnComplete() {
        currentState = BugBotState.Idle;
    }
    #endregion

    /// <summary>
    /// Casts from 2 units above the bot down for 10 units against defaultLayer, so ground from 2
    /// above to 8 below is found; with no hit the position is unchanged.
    /// </summary>
    private void SnappToGround() {
        if (snappingRayData == null) {
            snappingRayData = new RayData();
        }

        snappingRayData.startPos = transform.position + new Vector3(0f, 2f, 0f);
        snappingRayData.endPos = transform.position + new Vector3(0f, 2f, 0f) + Vector3.down * 10f;
        RaycastHit hit;
        if (Physics.Raycast(new Ray(transform.position + new Vector3(0f, 2f, 0f), Vector3.down), out hit, 10f, defaultLayer)) {
            transform.position = hit.point;
        }
    }

    /// <summary>
    /// The ray follows playerRayPoint's forward, which FlipDirection turns 180 degrees for
    /// direction -1. Only the first collider in acceptableColliders counts, so anything in that
    /// mask in front of the player blocks sight.
    /// </summary>
    private bool IsPlayerInSight() {
        bool result = false;

        if (playerRayData == null) {
            playerRayData = new RayData();
        }

        playerRayData.startPos = playerRayPoint.position;
        playerRayData.endPos = playerRayPoint.position + playerRayPoint.forward * firingRange;
        RaycastHit rayHit;

        if (Physics.Raycast(new Ray(playerRayPoint.position, playerRayPoint.forward), out rayHit, firingRange, acceptableColliders)) {
            if (rayHit.collider.tag == "Player") {
                playerRayData.color = Color.red;
                distanceToPlayer = Vector3.Distance(laser.GetPosition(false), rayHit.point);
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Casts 2 units along the probe's local down against all layers, and any hit counts as ground.
    /// The probe's z is mirrored with direction, so the test follows the current facing.
    /// </summary>
    private bool IsWalkable() {
        if (walkingRayData == null) {
            walkingRayData = new RayData();
        }

        walkingRayData.startPos = walkableRayPoint.position;

        RaycastHit hit;

        if (Physics.Raycast(new Ray(walkableRayPoint.position, walkableRayPoint.up * -1), out hit, 2f)) {
            walkingRayData.endPos = hit.point;
            walkingRayData.visible = true;
            walkingRayData.showSphere = true;
            walkingRayData.spherePos = hit.point;

            return true;
        } else {
            walkingRayData.showSphere = false;
            walkingRayData.visible = false;
        }

        return false;
    }

    /// <summary>
    /// Mirrors the probe and sight point across local z, and the laser start across z and x, then
    /// turns the sight point to face the other way.
    /// </summary>
    private bool FlipDirection(bool checkIsWalkable = true) {
        direction = -direction;

        Vector3 localPos = walkableRayPointStartPos;
        Vector3 localPos2 = playerRayPointStartPos;
        Vector3 localPos3 = laserStartPos;

        if (direction < 0) {
            localPos.z = -localPos.z;
            localPos2.z = -localPos2.z;
            localPos3.z = -localPos3.z;
            localPos3.x = -localPos3.x;
            laser.invertX = true;
            playerRayPoint.localEulerAngles = new Vector3(0f, 180f, 0f);
        } else {
            playerRayPoint.localEulerAngles = new Vector3(0f, 0f, 0f);
            laser.invertX = false;
        }

        walkableRayPoint.localPosition = localPos;
        playerRayPoint.localPosition = localPos2;
        laser.SetPosition(localPos3, true);

        bool result = false;

        // Do a check is walkable too so we dont walk off the edge, only if the bot is a walker
        if (checkIsWalkable && walker) {
            // On no ground the recursive call, with checking off, restores the previous direction,
            // so the animator only receives the kept direction and the result is false.
            result = IsWalkable();

            if (!result) {
                FlipDirection(false);
            } else {
                animController.SetDirection(direction);
            }

        } else {
            animController.SetDirection(direction);
        }

        return result;
    }

    private void Fire() {
        Debug.Log("Firing!");
        aimTimer = 0f;
    }

    /// <summary>
    /// currSpeed is zeroed on the field, bypassing Speed, so no speed reaches the animator here.
    /// </summary>
    private void Reset() {
        gameObject.SetActive(true);
        animController.SetTrigger("reset");
        direction = 1;
        currSpeed = 0f;
        walking = false;
        playerInSight = false;
        aimTimer = 0f;
        distanceToPlayer = 0f;

        Init();
    }
}
