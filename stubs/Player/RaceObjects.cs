// The start: objects of the main scene that a race needs wired as their prefabs and scene files hold them
// (the player, audio, level theme). Art is missing, so clips are silent and materials blank; the engine fills
// in every other reference.
using UnityEngine;

namespace Player
{
    internal static class RaceObjects
    {
        /// <summary>
        /// The player character as its prefab holds it: the controller on the character, the rig with the body
        /// in its first level of detail, the projectile with its mesh, the ball catcher.
        /// </summary>
        internal static void Player()
        {
            var player = new GameObject("Player", typeof(MIMPlayer), typeof(InterpolatedTransform), typeof(InterpolatedTransformUpdater), typeof(Lorviro.Core.CharacterController)).GetComponent<MIMPlayer>();

            var rig = new GameObject("Rig", typeof(Animator), typeof(LODGroup), typeof(CharacterCustomization), typeof(CharacterRig));
            rig.transform.SetParent(player.transform);
            var body = new GameObject("Body", typeof(SkinnedMeshRenderer));
            body.transform.SetParent(rig.transform);
            rig.GetComponent<LODGroup>().SetLODs(new[] { new LOD(0.6f, new Renderer[] { body.GetComponent<SkinnedMeshRenderer>() }), new LOD(0.3f, new Renderer[0]) });

            var projectile = new GameObject("Projectile", typeof(MIMPlayerProjectile), typeof(InterpolatedTransform), typeof(InterpolatedTransformUpdater)).GetComponent<MIMPlayerProjectile>();
            projectile.transform.SetParent(player.transform);
            var mesh = new GameObject("ProjectileMesh", typeof(MeshRenderer));
            mesh.transform.SetParent(projectile.transform);
            projectile.projectileMesh = mesh;

            new GameObject("BallCatcher", typeof(SphereCollider)).transform.SetParent(player.transform);
        }

        /// <summary>
        /// The audio manager with a race track, the power-up sounds it plays by id and a voice library with a line
        /// for each kind of kick (each channel's source is a blank of its own).
        /// </summary>
        internal static void AudioManager()
        {
            var audio = new GameObject("AudioManager", typeof(AudioManager)).GetComponent<AudioManager>();
            audio.musicData = new[] { new global::AudioManager.LevelMusicData { clip = Clip("RaceMusic", 120f), bpm = 128f } };
            audio.SFXClips = new[] { Sfx("shieldPowerupOn"), Sfx("shieldPowerupOff") };

            var voices = new GameObject("VoiceLibrary", typeof(AudioLibrary)).GetComponent<AudioLibrary>();
            voices.transform.SetParent(audio.transform);
            AudioLibrary.Category[] lines =
            {
                AudioLibrary.Category.Kick, AudioLibrary.Category.FullChargeKick, AudioLibrary.Category.PerfectChargeKick,
                AudioLibrary.Category.PerfectStartKick, AudioLibrary.Category.SuperKick
            };
            foreach (AudioLibrary.Category line in lines)
            {
                voices.entries.Add(new AudioLibrary.LibraryData(Clip("Voice" + line, 1f)) { category = line });
            }
        }

        /// <summary>The level theme manager with its fallback theme.</summary>
        internal static void EnvironmentManager()
        {
            var environment = new GameObject("EnvironmentManager", typeof(EnvironmentManager)).GetComponent<EnvironmentManager>();
            environment.defaultEnvironment = DefaultEnvironment();
        }

        /// <summary>
        /// The fallback level theme: one empty background and the pickup prefabs every theme falls back to (its
        /// materials are blanks, its billboards none).
        /// </summary>
        private static EnvironmentData DefaultEnvironment()
        {
            var data = ScriptableObject.CreateInstance<EnvironmentData>();
            data.name = "DefaultEnvironment";
            data.backgrounds = new[] { new EnvironmentData.BackgroundData() };
            data.standardPickup = Resources.Load<PickupVariant>("StandardPickupVariant");
            data.specialPickup = Resources.Load<PickupVariant>("SpecialPickupVariant");
            return data;
        }

        /// <summary>A silent clip of the given length.</summary>
        private static AudioClip Clip(string name, float seconds)
        {
            return AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);
        }

        private static global::AudioManager.SFXData Sfx(string id)
        {
            return new global::AudioManager.SFXData { id = id, clipData = new global::AudioManager.SFXClipData { clip = Clip(id, 0.5f) } };
        }
    }
}
