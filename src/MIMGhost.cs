using UnityEngine;
using Lorviro.Recording;
using Backend.Model;
public class MIMGhost : MIMCharacterBase {

    [Header("Ghost components")]
    [SerializeField] protected CharacterEffects effects;
    [SerializeField] private GhostModel ghostModel;

    [Header("Ghost debug")]
    public bool drawRecordingData = false;
    public bool overrideSimulationFrame = false;
    public int overrideFrame = 0;

    #region Simulate

    private Vector3 cachedAimDirection = Vector3.zero;
    protected override void EarlyGlobalUpdate()  {
        base.EarlyGlobalUpdate();
        if (Recording.State == RecordingData.RecordingState.Playing) {
            if (!overrideSimulationFrame) {
                if (SimulationManager.SimulationFrame > Recording.CurrentFrame) {
                    currentFrameData = Recording.GetData(SimulationManager.SimulationFrame);

                    if (currentFrameData != null) {
                        CurrentState = currentFrameData.PlayerState;
                        Projectile.CurrentState = currentFrameData.ProjectileState;
                    }
                }
            } else {
                currentFrameData = Recording.GetData(overrideFrame);

                if (currentFrameData != null) {
                    CurrentState = currentFrameData.PlayerState;
                    Projectile.CurrentState = currentFrameData.ProjectileState;
                }
            }
        }
    }

    protected override void LateGlobalFixedUpdate() {
        if (GameManager.GameState == GameManager.State.Playing) {
            transform.position = Position;
        }
    }

    #endregion

    #region FSM State methods: Teleport

    protected override void Teleport_EnterState() {
        #if !DEVELOPMENT_BUILD && !UNITY_EDITOR
        if (rig.lodGroup.GetLODs().Length > 0 && rig.lodGroup.GetLODs()[0].renderers.Length > 0) {
            effects.TeleportResidue(rig.lodGroup.GetLODs()[0].renderers[0] as SkinnedMeshRenderer);
        }
        #endif
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + "(" +  GetHashCode() + ").Teleport_EnterState()");
        
        rig.Hide();
        SetPosition(Position, false);
    }

    protected override void Teleport_ExitState() {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + "(" +  GetHashCode() + ").Teleport_ExitState()");

        rig.Show();
        Projectile.Return();
    }

    #endregion

    #region State machine: Finished

    protected override void Finished_EnterState(){
        base.Finished_EnterState();
        rig.Hide();
        ghostModel.finishTime = GameMode.Current.LevelTimerMilliseconds;
        ghostModel.localFinishPos = GameMode.Current.OnGhostFinish();

        Debug.Log(name + " (" +  GetHashCode() + ") hit the finish line at: " + ghostModel.finishTime + ", position: "  + ghostModel.localFinishPos);
    }

    #endregion

    #region State Methods: Aiming

    protected override void Aiming_FixedUpdate() {
        interpolatedDirection = Vector3.Lerp(interpolatedDirection, AimDirection, 10f * fixedDeltaTime);
        cachedAimDirection = AimDirection;
        rig.SetDirection(interpolatedDirection);
        rig.SetFloat("Charge", Charge);
    }

    #endregion

    #region State Methods: Idle

    protected override void Idle_FixedUpdate() { /* Nothing to do here */ }

    #endregion

    #region State Methods: Kicking

    protected override void Kicking_EnterState() {
        rig.SetDirection(cachedAimDirection);
        rig.SetTrigger("Kick");
    }

    protected override void Kicking_FixedUpdate() { /* Nothing to do here */ }

    #endregion

    #region State Methods: Teleport

    protected override void Teleport_FixedUpdate() { /* Nothing to do here */ }

    #endregion

    #region State Methods: Stunned

    protected override void Stunned_FixedUpdate() { /* Nothing to do here */ }

    #endregion
    #region Event Handling: Customization

    public override void ApplyCustomization(CustomizationModel model) {
        if (Defines.VerboseLogging && verboseLogging)
            Debug.Log(name + " (" +  GetHashCode() + ").ApplyCustomization()");

        CustomizationHelper.LoadCustomizationAsset<CustomizationData>(model.suitId, null, OnCustomizationLoaded);
        CustomizationHelper.LoadCustomizationAsset<CustomizationData>(model.emoteId, null, OnCustomizationLoaded);
        CustomizationHelper.LoadCustomizationAsset<CustomizationData>(model.projectileId, null, OnCustomizationLoaded);
    }

    public override void UnloadCustomization() {
        CustomizationHelper.UnloadCustomizationBundle(rig.customization.Suit.id, false);
        CustomizationHelper.UnloadCustomizationBundle(rig.customization.Head.id, false);
        CustomizationHelper.UnloadCustomizationBundle(rig.customization.Projectile.id, false);
        CustomizationHelper.UnloadCustomizationBundle(rig.customization.Emote.id, false);
    }

    #endregion

    #region Public Interface

    public override void Reset() {
        base.Reset();
        rig.Hide();
    }

    public override UnityEngine.Vector3 Position {
        get {
            if (Recording.State == RecordingData.RecordingState.Playing && currentFrameData != null) {
                Vector2 playerPos = currentFrameData.PlayerPosition;
                return new Vector3(playerPos.x, currentFrameData.PlayerPosition.y, base.Position.z);
            } else
                return base.Position;
        }
        set {
            base.Position = value;
        }
    }

    public override Vector3 AimDirection {
        get {
            if (Recording.State == RecordingData.RecordingState.Playing && currentFrameData != null) {
                return currentFrameData.AimDirection;
            } else
                return base.AimDirection;
        }
    }

    public override float Charge {
        get {
            if (Recording.State == RecordingData.RecordingState.Playing && currentFrameData != null) {
                return currentFrameData.Charge;
            } else
                return base.Charge;
        }
        protected set {
            base.Charge = value;
        }
    }

    public GhostModel GhostModel {
        get {
            if(ghostModel == null){
                ghostModel = new GhostModel();
            }
            return ghostModel;
        }
        set{
            ghostModel = value;
        }
    }

    public override Actions EnabledActions{
        set{
            // We don't want to change the ghost.
        }
        get{
            return base.EnabledActions;
        }
    }

    #endregion

    #region Event handling

    protected override void OnLevelActivated() {
        base.OnLevelActivated();
        rig.Hide();
    }

    protected override void OnLevelCountdown() {
        base.OnLevelCountdown();
        Recording.StartPlayback();
    }

    protected override void OnLevelStart() {
        base.OnLevelStart();
        rig.Show();
        GhostModel.localFinishPos = -1;
    }

    protected override void OnLevelComplete() {
        base.OnLevelComplete();
        Recording.Stop();
    }

    #endregion


    void OnDrawGizmosSelected() {
        if (drawRecordingData == true && Recording != null) {
            Vector3 prevPos = Vector3.zero;
            Vector3 prevProj = Vector3.zero;

            for (int i = 0; i < 7200; ++i) {
                RecordingData.FrameData data = Recording.Data[i];
                if (data != null) {
                    Vector3 simPos = data.PlayerPosition;
                    simPos.z -= 0.1f;
                    if (Vector3.Distance(simPos, prevPos) < 0.5f) {
                        Debug.DrawLine(prevPos, simPos, UnityEngine.Color.yellow);
                    }

                    prevPos = simPos;

                    Vector3 projPos = data.ProjectilePosition;
                    projPos.z += 0.1f;
                    switch ((MIMProjectileBase.ProjectileState)data.ProjectileState) {
                        case (MIMProjectileBase.ProjectileState.Idle):
                            prevProj = simPos;
                            break;
                        case (MIMProjectileBase.ProjectileState.Travelling):
                            Debug.DrawLine(prevProj, projPos, Color.green);
                            prevProj = projPos;
                            break;
                        case (MIMProjectileBase.ProjectileState.Overcharged):
                            Debug.DrawLine(prevProj, projPos, Color.blue);
                            prevProj = projPos;
                            break;
                        case (MIMProjectileBase.ProjectileState.Stunned):
                            Debug.DrawLine(prevProj, projPos, Color.red);
                            prevProj = projPos;
                            break;
                    }
                } else {
                    if (i > 100)
                        break;
                }
            }
        }
    }
}
