/*
 * Spawns a power-up pickup whose kind is chosen when it initialises, using counters that every
 * instance shares through static fields. Init asks PickupType for a kind. For None it disables the
 * pickup; otherwise it instantiates the matching variant prefab as a child. PickupType rolls one
 * random value and compares it with each counter divided by its configured frequency, so the
 * chance of a power pickup, and of each kind, rises with every spawn until that kind is chosen and
 * its counter resets. Trigger plays the variant's audio and records a kind-specific tracking event
 * plus the general pickup event.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerPickup : Pickup
{

    /// <summary>
    /// Counts rolls since the last power pickup was chosen; because it is static, every instance
    /// adds to the same count.
    /// </summary>
    public static int powerPickupOccurances;
    /// <summary>
    /// Per-kind counters advance only on spawns that pass the power roll, and each resets only when
    /// its own kind is picked.
    /// </summary>
    public static int shieldOccurances;
    public static int superKickOccurances;
    public static int superMagnetOccurances;
    public static int coinMultiplierOccurances;
    public static int scoreMultiplierOccurances;

    public enum Type { None, Shield, SuperKick, SuperMagnet, CoinMultiplier, ScoreMultiplier };

    [Header("Power pickup variants")]
    public PickupVariant shieldVariant;
    public PickupVariant superKickVariant;
    public PickupVariant superMagnetVariant;
    public PickupVariant coinMultiplierVariant;
    public PickupVariant scoreMultiplierVariant;

    /// <summary>
    /// Set in Init; Trigger reads it to choose the tracking event.
    /// </summary>
    [HideInInspector]
    public Type pickupType;

    protected override void Init()
    {
        base.Init();

        pickupType = PickupType();
        switch (pickupType)
        {
            case Type.None:
                // A None result switches the pickup off through the base class's Enabled property,
                // and no variant is spawned.
                Enabled = false;
                break;
            case Type.Shield:
                Debug.Log("Spawning shield pickup");
                // Passing transform as the parent places the variant under this pickup.
                variant = Instantiate(shieldVariant, transform);
                break;
            case Type.SuperKick:
                Debug.Log("Spawning super kick pickup");
                variant = Instantiate(superKickVariant, transform);
                break;
            case Type.SuperMagnet:
                Debug.Log("Spawning super magnet pickup");
                variant = Instantiate(superMagnetVariant, transform);
                break;
            case Type.CoinMultiplier:
                Debug.Log("Spawning coin multiplier pickup");
                variant = Instantiate(coinMultiplierVariant, transform);
                break;
            case Type.ScoreMultiplier:
                Debug.Log("Spawning score multiplier pickup");
                variant = Instantiate(scoreMultiplierVariant, transform);
                break;
        }
    }

    public override void OnAttractStart()
    {
    }

    public override void Trigger(Vector3 point, Vector3 direction)
    {
        base.Trigger(point, direction);

        if (variant != null)
        {
            AudioManager.PlaySFXClip(variant.triggerAudio, 1f);
        }

        // Type None records no kind-specific event but still reaches the general Pickups tracking
        // below.
        switch (pickupType)
        {
            case Type.None:
                break;
            case Type.Shield:
                TrackingManager.Track(TrackingManager.Type.ShieldPickups);
                break;
            case Type.SuperKick:
                TrackingManager.Track(TrackingManager.Type.SuperKickPickups);
                break;
            case Type.SuperMagnet:
                TrackingManager.Track(TrackingManager.Type.SuperMagnetPickups);
                break;
            case Type.CoinMultiplier:
                TrackingManager.Track(TrackingManager.Type.CoinMultiplierPickups);
                break;
            case Type.ScoreMultiplier:
                TrackingManager.Track(TrackingManager.Type.ScoreMultiplierPickups);
                break;
        }
        TrackingManager.Track(TrackingManager.Type.Pickups);
    }

    private Type PickupType()
    {
        // A frequency of 0 turns power pickups off and leaves every counter untouched.
        if (GameMode.Current.Settings.powerPickupFrequency == 0) { return Type.None; }
        // One random value is reused for the power check and for every kind check, so a kind with
        // a higher ratio passes whenever one with a lower ratio does.
        double pwr = GameMode.Current.Randomizer.NextDouble();
        // The counter is read before it is incremented, and the division is done in float. Example
        // with frequency 4: the first roll compares 0/4, and 0 > pwr fails for any non-negative
        // roll. Later rolls compare 0.25, 0.5, 0.75 and then 1.0, so the chance grows each time.
        if ((float)powerPickupOccurances++ / (float)GameMode.Current.Settings.powerPickupFrequency > pwr)
        {
            List<Type> possibleTypes = new List<Type>();
            if (GameMode.Current.Settings.shieldFrequency > 0)
            {
                // Every enabled kind's counter advances on each passing power roll, whether or not
                // that kind is picked; a kind with frequency 0 is skipped and its counter never
                // moves.
                if ((float)shieldOccurances++ / (float)GameMode.Current.Settings.shieldFrequency > pwr)
                {
                    possibleTypes.Add(Type.Shield);
                }
            }
            if (GameMode.Current.Settings.superKickFrequency > 0)
            {
                if ((float)superKickOccurances++ / (float)GameMode.Current.Settings.superKickFrequency > pwr)
                {
                    possibleTypes.Add(Type.SuperKick);
                }
            }
            if (GameMode.Current.Settings.superMagnetFrequency > 0)
            {
                if ((float)superMagnetOccurances++ / (float)GameMode.Current.Settings.superMagnetFrequency > pwr)
                {
                    possibleTypes.Add(Type.SuperMagnet);
                }
            }
            if (GameMode.Current.Settings.coinMultiplierFrequency > 0)
            {
                if ((float)coinMultiplierOccurances++ / (float)GameMode.Current.Settings.coinMultiplierFrequency > pwr)
                {
                    possibleTypes.Add(Type.CoinMultiplier);
                }
            }
            if (GameMode.Current.Settings.scoreMultiplierFrequency > 0)
            {
                if ((float)scoreMultiplierOccurances++ / (float)GameMode.Current.Settings.scoreMultiplierFrequency > pwr)
                {
                    possibleTypes.Add(Type.ScoreMultiplier);
                }
            }

            // If no kind passes, None is returned and the power counter is not reset, so its ratio
            // keeps rising for the next spawn.
            if (possibleTypes.Count > 0)
            {
                // Picks one of the passing kinds at a random index from the shared randomizer.
                Type type = possibleTypes[GameMode.Current.Randomizer.Next(possibleTypes.Count)];

                // Reset offsets
                switch (type)
                {
                    case Type.Shield:
                        shieldOccurances = 0;
                        break;
                    case Type.SuperKick:
                        superKickOccurances = 0;
                        break;
                    case Type.SuperMagnet:
                        superMagnetOccurances = 0;
                        break;
                    case Type.CoinMultiplier:
                        coinMultiplierOccurances = 0;
                        break;
                    case Type.ScoreMultiplier:
                        scoreMultiplierOccurances = 0;
                        break;
                }
                // Both the chosen kind's counter and the power counter restart from 0, while the
                // other kinds keep their counts.
                powerPickupOccurances = 0;
                return type;
            }
        }
        return Type.None;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(transform.position, 0.5f);
    }
}
