using System;
using System.IO;
using System.Linq;
using Game.Tests.Support;
using GameSparks.Core;
using GameSparks.StandIn;
using Lorviro.Recording;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Ghosts recorded, uploaded to the stand-in, matched, downloaded and replayed.</summary>
    public class GhostTests
    {
        /// <summary>
        /// nameof ties the scenario name to its method at compile time, so renaming the method
        /// keeps the string in step.
        /// </summary>
        [Fact]
        public void Finished_run_is_recorded_and_uploaded() => Isolated.Run(typeof(GhostTests), nameof(RecordAndUpload));

        [Fact]
        public void Uploaded_ghost_is_replayed_in_a_later_race() => Isolated.Run(typeof(GhostTests), nameof(ReplayInLaterRace));

        [Fact]
        public void Ghost_race_from_the_career_map_shows_its_opponent_while_loading_and_replays_its_path() => Isolated.Run(typeof(GhostTests), nameof(OpponentWhileLoading));

        [Fact]
        public void Damaged_ghost_download_is_dropped() => Isolated.Run(typeof(GhostTests), nameof(DamagedDownload));

        [Fact]
        public void Recording_file_round_trips_and_damage_is_refused() => Isolated.Run(typeof(GhostTests), nameof(RecordingFile));

        /// <summary>Races the first career level for two seconds and finishes; returns the stand-in's stored ghost.</summary>
        private static GSData RaceAndUpload()
        {
            InRace.Start();
            // 120 frames are the two seconds of racing in the summary; RecordAndUpload relies on
            // this count.
            Start.Frames(120);
            InRace.Finish();
            // Waits for exactly one stored ghost, so index 0 below is this run's upload.
            Start.Until(() => StandInServer.Instance.Player.Ghosts.Count == 1);
            return StandInServer.Instance.Player.Ghosts[0];
        }

        private static string StoredFile(GSData ghost)
        {
            // The ghost record carries only an uploadId; the upload entry under that id holds the
            // file's path and original name.
            return StandInServer.Instance.Uploads[ghost.GetString("uploadId")].GetString("path");
        }

        internal static void RecordAndUpload()
        {
            GSData ghost = RaceAndUpload();

            RecordingData run = GameManager.Player.Recording;
            Assert.Equal("ARN_0001", ghost.GetString("levelShortCode"));
            Assert.Equal("A1", ghost.GetString("arenaShortCode"));
            // The stored finish time must equal the one tracking measured for this race.
            Assert.Equal(TrackingManager.CurrentTrackingData.FinishTime, ghost.GetLong("finishTime"));
            Assert.Equal(1, ghost.GetInt("finishPos"));
            Assert.Equal(Backend.Services.UserService.User.id + "_ARN_0001.ghost",
                StandInServer.Instance.Uploads[ghost.GetString("uploadId")].GetString("origFileName"));
            // The upload is the run itself: every frame from the countdown to the finish.
            RecordingData uploaded = IOManager.ReadCompressed<RecordingData>(StoredFile(ghost));
            // More than 120 non-null frames: the 120 raced frames plus the countdown before them,
            // with null slots for frames holding no data.
            Assert.True(run.Data.Count(f => f != null) > 120);
            AssertSameFrames(run, uploaded);
            // The last non-null frame must show the finished state, so the recording runs up to
            // the finish line.
            Assert.Equal(MIMCharacterBase.CharacterState.Finished, uploaded.Data.Last(f => f != null).PlayerState);
            Assert.Empty(Start.Exceptions());
        }

        internal static void ReplayInLaterRace()
        {
            RaceAndUpload();
            // Read before the restart, so it is the finish time of the uploaded run.
            long finishTime = TrackingManager.CurrentTrackingData.FinishTime;

            UIManager.instance.resultScreen.OnRestart();
            // The restart loads a new race; up to 1500 frames are allowed for loading and
            // matching.
            Start.Until(() => GameManager.GameState == GameManager.State.Playing, 1500);

            MIMGhost ghost = Assert.Single(GhostManager.ghosts.Values);
            // Matched from the stand-in's stored runs, raced under its first bot's name.
            Assert.Equal(StandInServer.Instance.Content.Bots[0].GetString("name"), ghost.GhostModel.playerDisplayName);
            Start.Frames(30);
            // The ghost follows its recording frame by frame, on the simulation's clock ...
            Assert.Equal(RecordingData.RecordingState.Playing, ghost.Recording.State);
            // Playback indexes the recording by the simulation frame, so both counters must agree.
            Assert.Equal(SimulationManager.SimulationFrame, ghost.Recording.CurrentFrame);
            Vector2 recorded = ghost.Recording.Data[SimulationManager.SimulationFrame].PlayerPosition;
            // The cast drops z, so the exact check covers only the 2D position.
            Assert.Equal(recorded, (Vector2)ghost.transform.position);
            // ... and crosses the finish line when the recorded run did.
            Start.Until(() => MIMCharacterBase.CharacterState.Finished.Equals(ghost.CurrentState), 300);
            // The replayed ghost reports the uploaded run's finish time, not one measured afresh.
            Assert.Equal(finishTime, ghost.GhostModel.finishTime);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>
        /// A run with a kick and a teleport, raced again from the career map: the loading screen fills a ghost slot
        /// with the matched opponent (the other slots stay empty), and in the race the ghost follows the recorded path.
        /// </summary>
        internal static void OpponentWhileLoading()
        {
            Start.ReturningPlayer();
            CareerRace.OpenLevels();
            // The trainer's first career dialogue is read.
            UIManager.instance.dialogueManager.OnClick();
            CareerRace.Play();
            // Drag, wait, then tap at the drag's start point, so the recorded path has more than
            // straight running.
            InRace.Drag(new Vector2(500, 800), new Vector2(400, 600), 20);
            Start.Frames(20);
            InRace.Tap(new Vector2(500, 800));
            Start.Frames(60);
            CareerRace.Finish();
            Start.Until(() => StandInServer.Instance.Player.Ghosts.Count == 1);
            CareerRace.ShowScores().OnBackToMenu();
            // Waits until the career screen's level select panel is showing, then gives it 60
            // frames before selecting the first level.
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.CareerScreen && CareerRace.Screen.levelSelectPanel.showing, 300);
            Start.Frames(60);
            CareerRace.Screen.levelSelectPanel.SelectionChanged(0);

            // The slot array is taken before Play so that the loading screen's slots are polled
            // below.
            LoadingLevelGhost[] slots = UIManager.instance.levelLoadingScreen.ghostHolder.ghosts;
            CareerRace.Screen.PlayButtonClicked();
            Start.Until(() => slots[0].gameObject.activeSelf, 1500);
            Assert.Equal(StandInServer.Instance.Content.Bots[0].GetString("name"), slots[0].ghostName.text);
            // One matched opponent, so the second slot stays inactive.
            Assert.False(slots[1].gameObject.activeSelf);
            Start.Until(() => GameManager.GameState == GameManager.State.Playing, 1500);

            MIMGhost ghost = Assert.Single(GhostManager.ghosts.Values);
            Vector2 start = ghost.transform.position;
            // Waits until the recorded path has moved off the start point, so the check below
            // compares a moving ghost.
            Start.Until(() => ghost.Recording.Data[SimulationManager.SimulationFrame].PlayerPosition != start, 300);
            Start.Frames(20);
            Vector2 recorded = ghost.Recording.Data[SimulationManager.SimulationFrame].PlayerPosition;
            // Unlike ReplayInLaterRace, this allows a distance of up to 0.5 rather than exact
            // equality.
            Assert.True(Vector3.Distance(recorded, (Vector2)ghost.transform.position) < 0.5f);
            Assert.Empty(Start.Exceptions());
        }

        internal static void DamagedDownload()
        {
            string file = StoredFile(RaceAndUpload());
            byte[] bytes = File.ReadAllBytes(file);
            // Keeps the first half of the bytes, e.g. 1000 bytes become 500, so the download
            // cannot be read.
            File.WriteAllBytes(file, bytes.Take(bytes.Length / 2).ToArray());

            UIManager.instance.resultScreen.OnRestart();
            Start.Until(() => GameManager.GameState == GameManager.State.Playing, 1500);

            // The damaged ghost is left out: no ghost joins the race.
            Assert.Empty(GhostManager.ghosts);
            // The failed read shows up only as a logged ThreadWorker warning; no exception reaches
            // the test.
            Assert.Contains(Start.Log, l => l.StartsWith("[Warning] ThreadWorker got an exception"));
            Assert.Empty(Start.Exceptions());
        }

        internal static void RecordingFile()
        {
            // A fresh folder under the temp path for each run; the "N" format gives 32 hex digits
            // without hyphens.
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            int logged = 0;
            Application.logMessageReceived += (condition, stack, type) => logged += type == LogType.Exception ? 1 : 0;
            var recording = new RecordingData();
            recording.StartRecording();
            // Fills four frames; for example, i = 2 gives player position (2, 4) and charge 0.5,
            // and only frame 3 is Finished.
            for (int i = 0; i < 4; i++)
            {
                recording.SetData(i, new RecordingData.FrameData
                {
                    PlayerPosition = new Vector2(i, 2 * i),
                    AimDirection = new Vector2(0.5f, -i),
                    Charge = i / 4f,
                    ProjectilePosition = new Vector2(i + 1, 3 * i),
                    ProjectileDirection = new Vector2(-i, 1),
                    PlayerState = i == 3 ? MIMCharacterBase.CharacterState.Finished : MIMCharacterBase.CharacterState.Aiming,
                    ProjectileState = MIMProjectileBase.ProjectileState.Travelling
                });
            }
            string path = Defines.RecordingFolder + "/run.ghost";

            IOManager.WriteCompressed(recording, path);
            // The file read back must match the frames written.
            AssertSameFrames(recording, IOManager.ReadCompressed<RecordingData>(path));

            // A file cut short is refused: the error is logged and thrown to the caller.
            byte[] bytes = File.ReadAllBytes(path);
            File.WriteAllBytes(path, bytes.Take(bytes.Length / 2).ToArray());
            // Any exception type passes, as long as the cut file is not read as a recording.
            Assert.ThrowsAny<Exception>(() => IOManager.ReadCompressed<RecordingData>(path));
            // Exactly one exception log: the failed read is logged once as well as thrown.
            Assert.Equal(1, logged);
        }

        private static void AssertSameFrames(RecordingData expected, RecordingData actual)
        {
            // The lengths are checked first so that indexing actual inside the loop stays in
            // range.
            Assert.Equal(expected.Data.Length, actual.Data.Length);
            for (int i = 0; i < expected.Data.Length; i++)
            {
                RecordingData.FrameData e = expected.Data[i], a = actual.Data[i];
                // Null frames must sit in the same slots; only non-null frames are compared field
                // by field.
                Assert.Equal(e == null, a == null);
                if (e != null)
                {
                    // Packing the fields into tuples compares them all in one assertion, and a
                    // failure shows both whole tuples.
                    Assert.Equal((e.PlayerPosition, e.AimDirection, e.Charge, e.ProjectilePosition, e.ProjectileDirection),
                        (a.PlayerPosition, a.AimDirection, a.Charge, a.ProjectilePosition, a.ProjectileDirection));
                    Assert.Equal((e.PlayerState, e.ProjectileState), (a.PlayerState, a.ProjectileState));
                }
            }
        }
    }
}
