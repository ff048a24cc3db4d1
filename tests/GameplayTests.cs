using System;
using System.Linq;
using Game.Tests.Support;
using Lorviro.Recording;
using UnityEngine;
using Xunit;
using State = MIMCharacterBase.CharacterState;
using Ball = MIMProjectileBase.ProjectileState;

namespace Game.Tests
{
    /// <summary>J14-J16, J18: in-race gameplay, in a career race started from the locker room.</summary>
    public class GameplayTests
    {
        [Fact]
        public void Drag_kicks_the_ball_and_a_tap_teleports_to_it() => Isolated.Run(typeof(GameplayTests), nameof(KickAndTeleport));

        /// <summary>J14: touch input aims, charges and kicks; a tap teleports the character to the ball; frames are recorded.</summary>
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
    }
}
