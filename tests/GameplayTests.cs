using System;
using System.Linq;
using Game.Tests.Support;
using Backend.Model;
using Lorviro.Recording;
using UnityEngine;
using Xunit;
using State = MIMCharacterBase.CharacterState;
using Ball = MIMProjectileBase.ProjectileState;

namespace Game.Tests
{
    /// <summary>In-race gameplay, in a career race or an endless run started from the locker room.</summary>
    public class GameplayTests
    {
        [Fact]
        public void Drag_kicks_the_ball_and_a_tap_teleports_to_it() => Isolated.Run(typeof(GameplayTests), nameof(KickAndTeleport));

        /// <summary>Touch input aims, charges and kicks; a tap teleports the character to the ball; frames are recorded.</summary>
        internal static void KickAndTeleport()
        {
            MIMPlayer player = InRace.Start();
            Vector3 start = player.Position;

            // Dragging down aims up (aim is inverted by default); a second's hold charges fully.
            InRace.Drag(new Vector2(500, 800), new Vector2(500, 600), 60);

            Assert.True(player.Projectile.Active);
            Assert.Equal(Vector3.up, player.Projectile.Direction);
            Assert.Equal(1, TrackingManager.CurrentTrackingData.Shots);
            Assert.Equal(1, TrackingManager.CurrentTrackingData.ChargeShots);
            Start.Frames(30);
            Assert.True(player.Projectile.Position.y > start.y + 2f);
            Assert.Equal(start, player.Position);

            InRace.Tap(new Vector2(500, 800));

            Assert.False(player.Projectile.Active);
            Assert.Equal(1, TrackingManager.CurrentTrackingData.Teleports);
            Assert.True(player.Position.y > start.y + 2f);
            Assert.Equal(State.Idle, (State)player.CurrentState);
            RecordingData.FrameData[] frames = player.Recording.Data.Where(f => f != null).ToArray();
            Assert.Contains(frames, f => (State)f.PlayerState == State.Aiming);
            Assert.Contains(frames, f => (State)f.PlayerState == State.Kicking && f.AimDirection == new Vector2(0f, 1f));
            Assert.Contains(frames, f => (State)f.PlayerState == State.Teleport);
            Assert.Equal(RecordingData.RecordingState.Recording, player.Recording.State);
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void A_kicked_ball_travels_its_velocity_times_the_elapsed_time() => Isolated.Run(typeof(GameplayTests), nameof(BallTravel));

        /// <summary>Every fixed step moves the flying ball by its velocity times the step.</summary>
        internal static void BallTravel()
        {
            MIMPlayer player = InRace.Start();
            InRace.Drag(new Vector2(500, 800), new Vector2(500, 600), 60);
            Start.Frames(1);
            Vector3 from = player.Projectile.Position;
            float speed = player.Projectile.Velocity.magnitude, time = Time.fixedTime;
            Start.Frames(30);
            float expected = (speed + player.Projectile.Velocity.magnitude) / 2f * (Time.fixedTime - time);
            Assert.InRange(Vector3.Distance(from, player.Projectile.Position), expected * 0.99f, expected * 1.01f);
        }

        [Fact]
        public void Short_drags_stun_checkpoint_and_super_kick_follow_the_state_rules() => Isolated.Run(typeof(GameplayTests), nameof(StateRules));

        /// <summary>A drag shorter than the aim distance or under a blocking panel does not aim; a laser stuns for the recovery time;
        /// a checkpoint holds the character in a cutscene, then relaunches the ball, and counts again after a restart; super kick
        /// needs a mode with power-ups.</summary>
        internal static void StateRules()
        {
            MIMPlayer player = InRace.Start();
            MIMCharacterBase.Actions all = MIMCharacterBase.Actions.Aim | MIMCharacterBase.Actions.Shoot | MIMCharacterBase.Actions.Teleport;

            InRace.Drag(new Vector2(500, 800), new Vector2(500, 750), 30);
            Assert.False(player.Projectile.Active);
            // While a panel blocks input, a touch is no press at all.
            UIManager.SetInputBlocker("Shop", true);
            InRace.Drag(new Vector2(500, 800), new Vector2(500, 600), 30);
            Assert.False(player.Projectile.Active);
            UIManager.SetInputBlocker("Shop", false);
            Assert.Equal(0, TrackingManager.CurrentTrackingData.Shots);

            // A laser stuns: no actions until the recovery time has passed, then all come back.
            Laser laser = InRace.Place<Laser>(player.Position);
            RaycastHit laserHit = InRace.Hit(laser, player.Position, Vector3.left);
            Assert.True(player.OnHitLaser(laser, laserHit));
            Assert.Equal(State.Stunned, (State)player.CurrentState);
            Assert.Equal(MIMCharacterBase.Actions.None, player.EnabledActions);
            Assert.Equal(1, TrackingManager.CurrentTrackingData.LasersHitPlayer);
            InRace.Drag(new Vector2(500, 800), new Vector2(500, 600), 30);
            Assert.False(player.Projectile.Active);
            Start.Until(() => (State)player.CurrentState == State.Idle, 120);
            Assert.Equal(all, player.EnabledActions);
            Assert.False(player.OnHitLaser(laser, laserHit));

            // A checkpoint: cutscene, the ball launched up after 0.9 s, play again after 1.2 s; it counts once.
            Checkpoint checkpoint = InRace.Place<Checkpoint>(player.Position + Vector3.up);
            RaycastHit checkpointHit = InRace.Hit(checkpoint, player.Position + Vector3.up, Vector3.down);
            player.OnHitCheckpoint(checkpoint, checkpointHit);
            Assert.Equal(State.Checkpoint, (State)player.CurrentState);
            Assert.Equal(GameManager.State.Cutscene, GameManager.GameState);
            Assert.False(checkpoint.Enabled);
            Start.Until(() => player.Projectile.Active, 70);
            Assert.Equal(Vector3.up, player.Projectile.Direction);
            Start.Until(() => (State)player.CurrentState == State.Idle, 30);
            Assert.Equal(GameManager.State.Playing, GameManager.GameState);
            Assert.Equal(all, player.EnabledActions);
            player.OnHitCheckpoint(checkpoint, checkpointHit);
            Assert.Equal(State.Idle, (State)player.CurrentState);
            Assert.Equal(1, TrackingManager.CurrentTrackingData.Checkpoint);

            // A career race allows no power-ups: a super kick does not start.
            player.powerups.TriggerSuperKick();
            Start.Frames(5);
            Assert.False(player.powerups.SuperKickEnabled);
            Assert.NotEqual(State.SuperKick, (State)player.CurrentState);

            // A restart turns the passed checkpoint on again, and leaves one never touched on.
            Checkpoint untouched = InRace.Place<Checkpoint>(player.Position + Vector3.forward);
            LevelManager.RestartLevel();
            Assert.True(untouched.Enabled);
            player.OnHitCheckpoint(checkpoint, checkpointHit);
            Assert.Equal(State.Checkpoint, (State)player.CurrentState);
            Assert.Equal(1, TrackingManager.CurrentTrackingData.Checkpoint);
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Level_objects_react_to_the_ball() => Isolated.Run(typeof(GameplayTests), nameof(LevelObjects));

        /// <summary>Barriers bounce the ball or break under an overcharged one, boost lanes overcharge it, mines
        /// blow it up, a chaser takes it, the finish line ends the run.</summary>
        internal static void LevelObjects()
        {
            MIMPlayer player = InRace.Start();
            MIMPlayerProjectile ball = (MIMPlayerProjectile)player.Projectile;
            TrackingData tracked = TrackingManager.CurrentTrackingData;

            InRace.Drag(new Vector2(500, 800), new Vector2(500, 600), 20);
            Assert.Equal(Ball.Travelling, (Ball)ball.CurrentState);

            Barrier wall = InRace.Place<Barrier>(ball.Position + Vector3.up);
            ball.OnHitBarrier(wall, InRace.Hit(wall, ball.Position + Vector3.up, Vector3.down));
            Assert.Equal(Vector3.down, ball.Direction);
            Assert.Equal(1, tracked.BarrierBounces);
            Assert.True(wall.Enabled);

            // The lane's side mesh has a background and a scrolling layer.
            BoostLane lane = InRace.Place<BoostLane>(ball.Position, prefab => prefab.leftSide.sharedMaterials = new Material[2]);
            ball.OnHitBoost(lane, InRace.Hit(lane, ball.Position, Vector3.up));
            Assert.Equal(Ball.Overcharged, (Ball)ball.CurrentState);
            Assert.Equal(1, tracked.BoostLanes);
            Assert.False(lane.Enabled);

            ball.OnHitBarrier(wall, InRace.Hit(wall, ball.Position, Vector3.up));
            Assert.Equal(1, tracked.BarrierBreaks);
            Assert.False(wall.Enabled);
            Start.Frames(5);
            Assert.All(wall.GetComponentsInChildren<Transform>(true).Where(t => t.name.StartsWith("Segment")), t => Assert.False(t.gameObject.activeSelf));

            Mine mine = InRace.Place<Mine>(ball.Position);
            ball.OnHitMine(mine, InRace.Hit(mine, ball.Position, Vector3.up));
            Assert.True(mine.activated);
            Assert.Equal(1, tracked.MinesHit);
            Assert.Equal(1, tracked.Crashes);
            Assert.False(ball.Active);
            Assert.Equal(State.Teleport, (State)player.CurrentState);
            Start.Until(() => (State)player.CurrentState == State.Idle, 60);

            InRace.Drag(new Vector2(500, 800), new Vector2(500, 600), 20);
            // The chaser itself runs only in endless runs; here its contact handler gets it.
            player.OnHitChaser(Resources.Load<LevelChaser>(nameof(LevelChaser)));
            Assert.False(ball.Active);
            Assert.Equal(1, tracked.ChaserHit);
            Start.Until(() => (State)player.CurrentState == State.Idle, 60);

            FinishLine finish = InRace.Place<FinishLine>(player.Position);
            Assert.True(player.OnHitFinish(finish, InRace.Hit(finish, player.Position, Vector3.down)));
            Assert.Equal(State.Finished, (State)player.CurrentState);
            Assert.Equal(RecordingData.RecordingState.Stopped, player.Recording.State);
            Assert.Equal(GameMode.GameModeState.Finished, GameMode.Current.State);
            Assert.True(tracked.FinishTime > 0);
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Scripting_triggers_run_their_events() => Isolated.Run(typeof(GameplayTests), nameof(Scripting));

        /// <summary>A touched trigger runs its events and their chain (after its delay) once; a counter trigger
        /// fires when the tracked count reaches its target.</summary>
        internal static void Scripting()
        {
            MIMPlayer player = InRace.Start();

            var prefs = InRace.Place<PlayerPrefsScriptingEvent>(Vector3.zero);
            prefs.key = "scripted";
            prefs.intValue = 7;
            prefs.triggerDelay = 0.5f;
            var flag = InRace.Place<BackendFlagScriptingEvent>(Vector3.zero);
            flag.key = "mineTutorial";
            flag.value = true;
            flag.chainEvents = new ScriptingEvent[] { prefs };
            var trigger = InRace.Place<CollisionScriptingTrigger>(player.Position);
            trigger.scriptingEvents = new ScriptingEvent[] { flag };
            RaycastHit hit = InRace.Hit(trigger, player.Position, Vector3.up);

            player.OnHitScriptingTrigger(trigger, hit);
            Assert.True(Backend.Services.UserService.User.tutorialModel.mineTutorial);
            Assert.False(PlayerPrefs.HasKey("scripted"));
            Assert.False(trigger.Enabled);
            Assert.True(player.Controller.IsIgnoredCollider(hit.collider));
            Start.Until(() => PlayerPrefs.GetInt("scripted") == 7, 40);
            Start.Until(() => GameSparks.StandIn.StandInServer.Instance.Player.Flags.TryGetValue("mineTutorial", out bool set) && set, 10);

            PlayerPrefs.DeleteKey("scripted");
            player.OnHitScriptingTrigger(trigger, hit);
            Start.Frames(40);
            Assert.False(PlayerPrefs.HasKey("scripted"));

            // Two shots reach the counter's target.
            var counted = InRace.Place<PlayerPrefsScriptingEvent>(Vector3.zero);
            counted.key = "counted";
            var counter = InRace.Place<CounterScriptingTrigger>(Vector3.zero);
            counter.propertyName = nameof(TrackingData.Shots);
            counter.targetCount = 2;
            counter.scriptingEvents = new ScriptingEvent[] { counted };
            Start.Frames(1);
            InRace.Drag(new Vector2(500, 800), new Vector2(500, 600), 20);
            Assert.False(PlayerPrefs.HasKey("counted"));
            InRace.Tap(new Vector2(500, 800));
            InRace.Drag(new Vector2(500, 800), new Vector2(500, 600), 20);
            Assert.Equal(2, TrackingManager.CurrentTrackingData.Shots);
            Assert.True(PlayerPrefs.HasKey("counted"));
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Pickups_are_collected_counted_and_rewarded() => Isolated.Run(typeof(GameplayTests), nameof(Pickups));

        /// <summary>The character pulls pickups in and collects them once; each is counted and pays a coin;
        /// a shield pickup credits a shield on the server.</summary>
        internal static void Pickups()
        {
            MIMPlayer player = InRace.Start();
            TrackingData tracked = TrackingManager.CurrentTrackingData;
            var server = GameSparks.StandIn.StandInServer.Instance.Player;
            int shields = server.PowerUps["PU_SHIELD"];

            StandardPickup coin = InRace.Place<StandardPickup>(player.Position + new Vector3(0.5f, 0.5f, 0f));
            RaycastHit coinHit = InRace.Hit(coin, coin.transform.position, Vector3.down);
            player.OnHitPickup(coin, coinHit);
            Start.Until(() => !coin.Enabled, 60);
            Assert.True(Vector3.Distance(player.Position, coin.transform.position) < 0.5f);
            Assert.Equal(1, tracked.Pickups);
            Assert.Equal(1, tracked.CoinPickups);
            player.OnHitPickup(coin, coinHit);
            Start.Frames(40);
            Assert.Equal(1, tracked.Pickups);

            SpecialPickup deluxe = InRace.Place<SpecialPickup>(player.Position + Vector3.up);
            player.OnHitPickup(deluxe, InRace.Hit(deluxe, deluxe.transform.position, Vector3.down));
            Start.Until(() => !deluxe.Enabled, 60);
            Assert.Equal(1, tracked.DeluxePickups);
            Assert.Equal(2, tracked.CoinPickups);

            // Out of the magnet's reach a pickup stays where it is.
            StandardPickup far = InRace.Place<StandardPickup>(player.Position + new Vector3(2.5f, 0f, 0f));
            player.OnHitPickup(far, InRace.Hit(far, far.transform.position, Vector3.left));
            Start.Frames(60);
            Assert.True(far.Enabled);

            // With power pickups in every level's settings, the chance grows with each pickup placed without one:
            // the third is a shield.
            GameMode.Current.Settings.powerPickupFrequency = 1;
            GameMode.Current.Settings.shieldFrequency = 1;
            PowerPickup[] power = Enumerable.Range(0, 3).Select(i => InRace.Place<PowerPickup>(player.Position + Vector3.up * 0.5f)).ToArray();
            Assert.Equal(new[] { PowerPickup.Type.None, PowerPickup.Type.None, PowerPickup.Type.Shield }, power.Select(p => p.pickupType));
            Assert.False(power[0].Enabled);
            int owned = player.powerups.shieldAmount;
            player.OnHitPickup(power[2], InRace.Hit(power[2], power[2].transform.position, Vector3.down));
            Assert.Equal(owned + 1, player.powerups.shieldAmount);
            Start.Until(() => !power[2].Enabled && server.PowerUps["PU_SHIELD"] == shields + 1, 60);
            Assert.Equal(1, tracked.ShieldPickups);
            Assert.False(player.powerups.ShieldEnabled);
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Power_ups_bought_before_an_endless_run_apply_in_it() => Isolated.Run(typeof(GameplayTests), nameof(StorePowerUps));

        /// <summary>The endless loading screen's store shows the power-ups the race start told; an owned super kick
        /// is equipped, a score multiplier bought (and equipped), a shield bought. The run opens in the super kick: a cutscene,
        /// its 150 m queue two chunks and a landing chunk, the ball launched after 1.52 s; its landing zone ends the kick and the ball lands; the score
        /// counts double for the multiplier's 10 s of play.</summary>
        internal static void StorePowerUps()
        {
            LSPowerUpStoreHolder store = InRace.ToEndlessStore();
            var server = GameSparks.StandIn.StandInServer.Instance.Player;
            PowerUpModel owned = Backend.Services.UserService.User.powerUps;
            long coins = server.Balance("currency2");
            int scoreMultiplier = Backend.Services.UserService.User.GetScoreMultiplier();
            Assert.Equal(new[] { 2, 1, 0 }, new[] { owned.shieldAmount, owned.superKickAmount, owned.scoreMultiplierAmount });

            store.superKickItem.OnActivatePowerUp();
            store.doubleScoreItem.OnBuyPowerUp();
            Start.Until(() => owned.ScoreMultiplierEnabled, 30);
            store.shieldItem.OnBuyPowerUp();
            Start.Until(() => owned.shieldAmount == 3, 30);
            Assert.Equal(coins - 250 - 150, server.Balance("currency2"));
            Assert.Equal(new[] { 3, 0, 0 }, new[] { server.PowerUps["PU_SHIELD"], server.PowerUps["PU_SUPER_KICK"], server.PowerUps["PU_SCORE_MULTIPLIER"] });
            Assert.Equal(2 * scoreMultiplier, Backend.Services.UserService.User.GetScoreMultiplier());

            MIMPlayer player = InRace.UntilRunning();
            Assert.Same(owned, player.powerups);
            Start.Until(() => (State)player.CurrentState == State.SuperKick, 5);
            Assert.Equal(GameManager.State.Cutscene, GameManager.GameState);
            Assert.Equal(MIMCharacterBase.Actions.None, player.EnabledActions);
            Start.Until(() => player.Projectile.Active, 100);
            Assert.Equal(Vector3.up, player.Projectile.Direction);
            // The level builder streams the queued chunks ahead of the flying ball; the kick lasts until the ball lands.
            Assert.Contains("[Log] SuperKickEvent, distance: 150, chunks: 2", Start.Log);
            Start.Until(() => UnityEngine.SceneManagement.SceneManager.GetSceneByName("A_A_LA01").isLoaded, 600);
            Assert.Equal(State.SuperKick, (State)player.CurrentState);

            MIMPlayerProjectile ball = (MIMPlayerProjectile)player.Projectile;
            LandingZone zone = InRace.Place<LandingZone>(ball.Position + Vector3.up);
            ball.OnHitLandingZone(zone, InRace.Hit(zone, ball.Position + Vector3.up, Vector3.down));
            Assert.False(owned.SuperKickEnabled);
            Start.Until(() => GameManager.GameState == GameManager.State.Playing, 90);
            Assert.Equal(State.Idle, (State)player.CurrentState);
            Assert.True(Vector3.Distance(zone.landingPoint.position, ball.Position) < 1f);
            Assert.Equal(MIMCharacterBase.Actions.Aim | MIMCharacterBase.Actions.Shoot | MIMCharacterBase.Actions.Teleport, player.EnabledActions);

            Start.Frames(540);
            Assert.True(owned.ScoreMultiplierEnabled);
            Start.Until(() => !owned.ScoreMultiplierEnabled, 90);
            Assert.Equal(scoreMultiplier, Backend.Services.UserService.User.GetScoreMultiplier());
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Shield_magnet_and_coin_multiplier_work_in_an_endless_run() => Isolated.Run(typeof(GameplayTests), nameof(PowerUpRules));

        /// <summary>The HUD's shield button spends a shield (debited on the server), which keeps a laser from stunning
        /// for its 5 s; a super magnet pickup makes pickups out of the usual reach come in; a coin multiplier pickup makes a pickup
        /// pay two coins, and its score number shows them.</summary>
        internal static void PowerUpRules()
        {
            InRace.ToEndlessStore();
            MIMPlayer player = InRace.UntilRunning();
            Start.Until(() => GameManager.GameState == GameManager.State.Playing, 5);
            var server = GameSparks.StandIn.StandInServer.Instance.Player;
            PowerUpModel powerups = player.powerups;
            TrackingData tracked = TrackingManager.CurrentTrackingData;
            // The kicked ball keeps ahead of the chaser.
            InRace.Drag(new Vector2(500, 800), new Vector2(500, 600), 20);

            ShieldButton shield = UIManager.instance.hudScreen.endlessHud.shieldButton;
            Assert.True(shield.gameObject.activeSelf);
            shield.shieldButton.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
            Assert.True(powerups.ShieldEnabled);
            Assert.Equal(1, powerups.shieldAmount);
            Start.Until(() => server.PowerUps["PU_SHIELD"] == 1, 30);
            Laser laser = InRace.Place<Laser>(player.Position);
            Assert.True(player.OnHitLaser(laser, InRace.Hit(laser, player.Position, Vector3.left)));
            Assert.NotEqual(State.Stunned, (State)player.CurrentState);
            Start.Until(() => !powerups.ShieldEnabled, 300);
            laser = InRace.Place<Laser>(player.Position);
            player.OnHitLaser(laser, InRace.Hit(laser, player.Position, Vector3.left));
            Assert.Equal(State.Stunned, (State)player.CurrentState);

            int coins = tracked.CoinPickups;
            player.OnHitPickup(PowerPickupOf(PowerPickup.Type.SuperMagnet, player.Position), default);
            Assert.True(powerups.SuperMagnetEnabled);
            StandardPickup far = InRace.Place<StandardPickup>(player.Position + new Vector3(3.5f, 0f, 0f));
            player.OnHitPickup(far, InRace.Hit(far, far.transform.position, Vector3.left));
            Start.Until(() => !far.Enabled, 60);

            player.OnHitPickup(PowerPickupOf(PowerPickup.Type.CoinMultiplier, player.Position), default);
            Assert.True(powerups.CoinMultiplierEnabled);
            StandardPickup coin = InRace.Place<StandardPickup>(player.Position);
            player.OnHitPickup(coin, InRace.Hit(coin, coin.transform.position, Vector3.down));
            Start.Frames(1);
            // Its score number shows over the HUD.
            Assert.Contains(Ui.All<ScoreNumber>(n => n.gameObject.activeInHierarchy), n => n.label.text == "+2");
            Start.Until(() => !coin.Enabled, 60);
            // Each pickup pays a coin: the magnet and the one it pulled in one each, the multiplier and the coin two each.
            Assert.Equal(coins + 2 + 2 * 2, tracked.CoinPickups);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>A power pickup of the kind, placed (at most five times) with only that kind in the run's settings.</summary>
        private static PowerPickup PowerPickupOf(PowerPickup.Type type, Vector3 at)
        {
            GameModeSettings settings = GameMode.Current.Settings;
            settings.powerPickupFrequency = 1;
            settings.superMagnetFrequency = type == PowerPickup.Type.SuperMagnet ? 1 : 0;
            settings.coinMultiplierFrequency = type == PowerPickup.Type.CoinMultiplier ? 1 : 0;
            PowerPickup pickup = InRace.Place<PowerPickup>(at);
            for (int i = 0; i < 4 && pickup.pickupType == PowerPickup.Type.None; i++)
            {
                pickup = InRace.Place<PowerPickup>(at);
            }
            Assert.Equal(type, pickup.pickupType);
            return pickup;
        }

        [Fact]
        public void Camera_theme_and_sound_follow_the_race() => Isolated.Run(typeof(GameplayTests), nameof(Presentation));

        /// <summary>The level's theme is applied when it loads, the race music starts with the race, the camera
        /// follows the kicked ball and then the character, a kick is voiced from the voice library.</summary>
        internal static void Presentation()
        {
            MIMPlayer player = InRace.Start();
            AudioManager audio = UnityEngine.Object.FindObjectOfType<AudioManager>();
            Camera camera = Lorviro.IBCamera.GetCamera();

            Assert.Equal(System.IO.Path.GetFileName(GameMode.Current.Environment), EnvironmentManager.CurrentLevelEnvironment.name);
            Assert.True(audio.musicPlayer.isPlaying);
            Assert.Same(audio.musicData[EnvironmentManager.MusicIndex].clip, audio.musicPlayer.clip);

            float cameraStart = camera.transform.position.y;
            InRace.Drag(new Vector2(500, 800), new Vector2(500, 600), 60);
            Assert.Equal("VoiceFullChargeKick", audio.voicePlayer.clip.name);
            Assert.True(audio.voicePlayer.isPlaying);
            Assert.Equal(new[] { player.Projectile.transform }, Lorviro.IBCamera.GetCurrentTargets());
            Start.Frames(60);
            Assert.True(camera.transform.position.y > cameraStart + 2f);
            Assert.True(Mathf.Abs(camera.transform.position.x - player.Projectile.Position.x) < 0.5f);

            InRace.Tap(new Vector2(500, 800));
            Assert.Equal(new[] { player.transform }, Lorviro.IBCamera.GetCurrentTargets());
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Themes_fall_back_and_sound_effects_play_by_id() => Isolated.Run(typeof(GameplayTests), nameof(ThemeAndSoundRules));

        /// <summary>A theme's own values win and the clear ones come from its fallback; an effect plays by its
        /// id unless black-listed or unknown; a voice line without clips stays silent.</summary>
        internal static void ThemeAndSoundRules()
        {
            Start.ToLockerRoom();
            AudioManager audio = UnityEngine.Object.FindObjectOfType<AudioManager>();

            EnvironmentData fallback = UnityEngine.Object.Instantiate(EnvironmentManager.Instance.defaultEnvironment);
            fallback.backgrounds = new[] { new EnvironmentData.BackgroundData { backgroundData = Resources.Load<BackgroundModelScroller>("Stadium").gameObject } };
            fallback.foregroundFieldEmissionColor = Color.blue;
            fallback.foregroundFieldTextureColor = Color.green;
            fallback.billboards = new Texture2D[2];
            var theme = ScriptableObject.CreateInstance<EnvironmentData>();
            theme.foregroundFieldTextureColor = Color.red;
            theme.musicIndex = 3;
            theme.billboards = new Texture2D[0];

            EnvironmentManager.ApplyEnvironment(theme, fallback);
            Assert.Same(theme, EnvironmentManager.CurrentLevelEnvironment);
            Assert.Equal(Color.red, EnvironmentManager.ForegroundFieldMaterial.GetColor("_Color"));
            Assert.Equal(Color.blue, EnvironmentManager.ForegroundFieldMaterial.GetColor("_EmissionColor"));
            Assert.Equal(3, EnvironmentManager.MusicIndex);
            Assert.Equal(2, EnvironmentManager.BillboardMaterials.Length);
            Assert.Contains(EnvironmentManager.Instance.GetComponentsInChildren<BackgroundModelScroller>(), b => b.name == "Stadium");

            // A track the manager does not hold plays nothing.
            audio.musicPlayer.Stop();
            AudioManager.PlayMusicTrack(EnvironmentManager.MusicIndex, AudioManager.MusicChannel.Primary);
            Assert.False(audio.musicPlayer.isPlaying);

            AudioManager.PlaySFXClip("shieldPowerupOn");
            Assert.Equal("shieldPowerupOn", audio.sfxPlayer.lastOneShot.name);
            AudioManager.AddSfxToBlackList("shieldPowerupOff");
            AudioManager.PlaySFXClip("shieldPowerupOff");
            AudioManager.PlaySFXClip("noSuchSound");
            Assert.Equal("shieldPowerupOn", audio.sfxPlayer.lastOneShot.name);

            audio.voicePlayer.Stop();
            AudioManager.PlayVoiceClip(AudioLibrary.Category.OpenLootCrate);
            Assert.False(audio.voicePlayer.isPlaying);
            Assert.Empty(Start.Exceptions());
        }
    }
}
