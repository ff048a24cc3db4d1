/*
 * Stores a fixed-size buffer of per-frame snapshots for recording and replaying a run, behind a
 * small state machine. SetData writes only while the state is Recording, and GetData reads only
 * while it is Playing. An out-of-range frame index in either call moves the state to Ended.
 * StartPlayback and Stop will not leave Ended; StartRecording, Reset or Clear will. The frame
 * array is serialized, but state and current frame are marked NonSerialized.
 */
using System;
using UnityEngine;

namespace Lorviro.Recording
{
    [Serializable]
    public class RecordingData
    {

        public enum RecordingState
        {
            Stopped = 0,
            Recording = 1,
            Playing = 2,
            Ended = 3,
        }

        [NonSerialized]
        public const int RECORDING_MAX_LENGTH = 7200; // Number of frames (2 minutes at 60 fps)

        [NonSerialized]
        public RecordingState currentState = RecordingState.Stopped;

        /// <summary>
        /// A value of -1 means no frame has been written or read since construction, Reset or
        /// Clear.
        /// </summary>
        [NonSerialized]
        int currentFrame = -1;

        /// <summary>
        /// Slots never written stay null, so GetData can return null for an unrecorded frame even
        /// while Playing.
        /// </summary>
        FrameData[] data = new FrameData[RECORDING_MAX_LENGTH];


        /// <summary>
        /// Vectors are kept as separate floats, and each property builds a new Vector2 on every
        /// read. Changing a returned vector therefore does not change the stored frame.
        /// </summary>
        [Serializable]
        public class FrameData
        {
            float playerPositionX;
            float playerPositionY;

            float aimDirectionX;
            float aimDirectionY;

            float charge;

            float projectilePositionX;
            float projectilePositionY;

            float projectileDirectionX;
            float projectileDirectionY;

            Enum playerState;
            Enum projectileState;
        
            public Vector2 PlayerPosition
            {
                get { return new Vector2(playerPositionX, playerPositionY); }
                set { playerPositionX = value.x; playerPositionY = value.y;  }
            }
            public Vector2 AimDirection
            {
                get { return new Vector2(aimDirectionX, aimDirectionY); }
                set { aimDirectionX = value.x; aimDirectionY = value.y; }
            }
            public float Charge
            {
                get { return charge; }
                set { charge = value; }
            }
            public Vector2 ProjectilePosition
            {
                get { return new Vector2(projectilePositionX, projectilePositionY);}
                set { projectilePositionX = value.x; projectilePositionY = value.y; }
            }
            public Vector2 ProjectileDirection
            {
                get { return new Vector2(projectileDirectionX, projectileDirectionY); }
                set { projectileDirectionX = value.x; projectileDirectionY = value.y; }
            }
            public Enum PlayerState
            {
                // The getter unboxes to MIMCharacterBase.CharacterState, so only that enum type
                // should be stored. Any other value, or null, makes the read throw.
                get { return (MIMCharacterBase.CharacterState)playerState; }
                set { playerState = value; }
            }
            public Enum ProjectileState
            {
                // Same rule as PlayerState: stored values must be
                // MIMProjectileBase.ProjectileState.
                get { return (MIMProjectileBase.ProjectileState)projectileState; }
                set { projectileState = value; }
            }
        }



        public RecordingState State
        {
            get { return currentState; }
            private set { currentState = value; }
        }
        public int CurrentFrame
        {
            get { return currentFrame; }
            private set { currentFrame = value; }
        }

        public FrameData[] Data
        {
            get { return data; }
            private set { data = value; }
        }


        public RecordingData()
        {

        }

        /// <summary>
        /// Works from any state, Ended included. It does not reset CurrentFrame or the frame data,
        /// so earlier frames remain unless overwritten.
        /// </summary>
        public void StartRecording()
        {
            State = RecordingState.Recording;
        }

        public void StartPlayback()
        {
            if(Defines.VerboseLogging)
                Debug.Log("RecordingData.StartPlayback()");
            // Once Ended, the state stays Ended until Reset, Clear or StartRecording.
            if(State != RecordingState.Ended)
                State = RecordingState.Playing;
        }

        public void Stop()
        {
            if(Defines.VerboseLogging)
                Debug.Log("RecordingData.Stop()");
            if(State != RecordingState.Ended)
                State = RecordingState.Stopped;
        }

        /// <summary>
        /// Unlike Clear, it keeps the recorded frames, so the recording can be played again after
        /// StartPlayback.
        /// </summary>
        public void Reset()
        {
            if(Defines.VerboseLogging)
                Debug.Log("RecordingData.Reset()");
            State = RecordingState.Stopped;
            CurrentFrame = -1;
        }

        public void Clear()
        {
            if(Defines.VerboseLogging)
                Debug.Log("RecordingData.Clear()");
            State = RecordingState.Stopped;
            CurrentFrame = -1;
            // Sets every slot back to null.
            Array.Clear(Data, 0, RECORDING_MAX_LENGTH);
        }

        /// <summary>
        /// Returns the stored frame on success, and null when not Recording or when out of range.
        /// For example, frame 7200 logs a warning, sets Ended and returns null. Because the state
        /// is no longer Recording, every later call also returns null.
        /// </summary>
        public FrameData SetData(int frame, FrameData frameData)
        {
            if(State != RecordingState.Recording)
                return null;

            if (frame < 0 || frame >= RECORDING_MAX_LENGTH)
            {
                Debug.LogWarning("Recording length exceeded");
                State = RecordingState.Ended;
                return null;
            }

            CurrentFrame = frame;
            Data[frame] = frameData;
            return frameData;
        }

        /// <summary>
        /// Mirrors SetData for playback, but without a warning. Asking for frame 7200 ends playback
        /// and returns null.
        /// </summary>
        public FrameData GetData(int frame)
        {
            if (State != RecordingState.Playing)
                return null;
        
            if (frame < 0 || frame >= RECORDING_MAX_LENGTH)
            {
                State = RecordingState.Ended;
                return null;
            }

            CurrentFrame = frame;
            return Data[frame];
        }
    }
}
