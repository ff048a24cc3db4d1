/*
 * Holds the counters and results of one run and reports each change through
 * INotifyPropertyChanged. Every setter stores the new value and raises PropertyChanged with the
 * property's name only when the value differs, so setting a counter to its current value is
 * silent. Reset zeroes every counter through those setters, so listeners hear about each counter
 * that was not already zero, in the order Reset assigns them.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;


/// <summary>
/// The event's backing field is excluded from serialization below, so a serialized copy carries
/// only the counters and not the subscribers.
/// </summary>
[Serializable]
public class TrackingData : INotifyPropertyChanged
{
	int shots;
	int flickShots;
	int chargeShots;
	int perfectChargeShots;
	int driftShots;
	int catches;
	int bounces;
	int crashes;
	int barrierBreaks;
	int barrierBounces;

	int teleports;
	int boostLanes;
	int pickups;
	int deluxePickups;
	int specialPickups;
	int coinPickups;
	int shieldPickups;
	int shieldActivations;
	int superKickPickups;
	int superMagnetPickups;
	int coinMultiplierPickups;
	int scoreMutliplierPickups;
	int letterPickups;
	int minesHit, lasersHitPlayer, lasersHitProjectile;
	int perfectStart;
	int finishingPosition;
	/// <summary>
	/// finishTime and distance are long, and distanceTravelled and highestPointReached are double,
	/// unlike the int counters. Each is exposed through a property of the same type.
	/// </summary>
	long finishTime;
	int checkpoint;
	int continues;
	int chaserHit;
	long distance;

	int score;
	int maxComboMultiplier;

	double distanceTravelled;
	double highestPointReached;

	/// <summary>
	/// Fields start at zero, so a new object already matches the state Reset leaves, without
	/// raising any events.
	/// </summary>
	public TrackingData()
	{
		
	}

	/// <summary>
	/// Assigning through the properties instead of the fields is what raises the change events. A
	/// counter that is already zero raises none.
	/// </summary>
	public void Reset()
	{
		Teleports = 0;
		Shots = 0;
		FlickShots = 0;
		ChargeShots = 0;
		PerfectChargeShots = 0;
		DriftShots = 0;
		Catches = 0;
		Bounces = 0;
		Crashes = 0;
		BarrierBreaks = 0;
		BarrierBounces = 0;
		BoostLanes = 0;
		Pickups = 0;
		DeluxePickups = 0;
		LasersHitPlayer = 0;
		LasersHitProjectile = 0;
		MinesHit = 0;
		SpecialPickupCollected = 0;
		PerfectStart = 0;
		CoinPickups = 0;
		ShieldPickups = 0;
		ShieldActivations = 0;
		SuperKickPickups = 0;
		SuperMagnetPickups = 0;
		CoinMultiplierPickups = 0;
		ScoreMutliplierPickups = 0;
		LetterPickups = 0;
		Checkpoint = 0;
		Continues = 0;
		ChaserHit = 0;
		Distance = 0;
		FinishingPosition = 0;
		Score = 0;
		MaxComboMultiplier = 0;
		FinishTime = 0;
		DistanceTravelled = 0;
		HighestPointReached = 0;
	}

	/// <summary>
	/// Every property has this shape: the setter compares, stores, then notifies, so a handler that
	/// reads the property already sees the new value.
	/// </summary>
	public int Teleports
	{
		get
		{
			return teleports;
		}

		set
		{
			if(value!=teleports)
			{
				teleports = value;
				NotifyPropertyChanged();
			}
		}
	}

	/// <summary>
	/// Setting Shots from 3 to 3 raises nothing. Shots++ reads 3, writes 4 and raises one event
	/// named Shots.
	/// </summary>
	public int Shots
	{
		get
		{
			return shots;
		}

		set
		{
			if(value!=shots)
			{
				shots = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int FlickShots
	{
		get
		{
			return flickShots;
		}

		set
		{
			if(value!=flickShots)
			{
				flickShots = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int ChargeShots
	{
		get
		{
			return chargeShots;
		}

		set
		{
			if(value!=chargeShots)
			{
				chargeShots = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int PerfectChargeShots
	{
		get
		{
			return perfectChargeShots;
		}

		set
		{
			if(value!=perfectChargeShots)
			{
				perfectChargeShots = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int DriftShots
	{
		get
		{
			return driftShots;
		}

		set
		{
			if(value!=driftShots)
			{
				driftShots = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int Catches
	{
		get
		{
			return catches;
		}

		set
		{
			if(value!=catches)
			{
				catches = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int Bounces
	{
		get
		{
			return bounces;
		}

		set
		{
			if(value!=bounces)
			{
				bounces = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int Crashes
	{
		get
		{
			return crashes;
		}

		set
		{
			if(value!=crashes)
			{
				crashes = value;
				NotifyPropertyChanged();
			}
		}
	}

	/// <summary>
	/// MinesHit, LasersHitPlayer and LasersHitProjectile back the three counters declared on one
	/// line, and each notifies on its own.
	/// </summary>
	public int MinesHit
	{
		get
		{
			return minesHit;
		}

		set
		{
			if(value!=minesHit)
			{
				minesHit = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int LasersHitPlayer
	{
		get
		{
			return lasersHitPlayer;
		}

		set {
			if(value!=lasersHitPlayer)
			{
				lasersHitPlayer = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int LasersHitProjectile
	{
		get
		{
			return lasersHitProjectile;
		}

		set {
			if(value!=lasersHitProjectile)
			{
				lasersHitProjectile = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int BarrierBreaks
	{
		get
		{
			return barrierBreaks;
		}

		set
		{
			if(value!=barrierBreaks)
			{
				barrierBreaks = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int BarrierBounces
	{
		get
		{
			return barrierBounces;
		}

		set
		{
			if(value!=barrierBounces)
			{
				barrierBounces = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int BoostLanes
	{
		get
		{
			return boostLanes;
		}

		set
		{
			if(value!=boostLanes)
			{
				boostLanes = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int Pickups
	{
		get
		{
			return pickups;
		}

		set
		{
			if(value!=pickups)
			{
				pickups = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int DeluxePickups
	{
		get
		{
			return deluxePickups;
		}

		set
		{
			if(value!=deluxePickups)
			{
				deluxePickups = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int CoinPickups
	{
		get
		{
			return coinPickups;
		}

		set
		{
			if(value!=coinPickups)
			{
				coinPickups = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int ShieldPickups
	{
		get
		{
			return shieldPickups;
		}

		set
		{
			if(value!=shieldPickups)
			{
				shieldPickups = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int ShieldActivations
	{
		get
		{
			return shieldActivations;
		}

		set
		{
			if(value!=shieldActivations)
			{
				shieldActivations = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int SuperKickPickups
	{
		get
		{
			return superKickPickups;
		}

		set
		{
			if(value!=superKickPickups)
			{
				superKickPickups = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int SuperMagnetPickups
	{
		get
		{
			return superMagnetPickups;
		}

		set
		{
			if(value!=superMagnetPickups)
			{
				superMagnetPickups = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int CoinMultiplierPickups
	{
		get
		{
			return coinMultiplierPickups;
		}

		set
		{
			if(value!=coinMultiplierPickups)
			{
				coinMultiplierPickups = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int ScoreMutliplierPickups
	{
		get
		{
			return scoreMutliplierPickups;
		}

		set
		{
			if(value!=scoreMutliplierPickups)
			{
				scoreMutliplierPickups = value;
				NotifyPropertyChanged();
			}
		}
	}
		
	public int LetterPickups
	{
		get
		{
			return letterPickups;
		}

		set
		{
			if(value!=letterPickups)
			{
				letterPickups = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int FinishingPosition
	{
		get
		{
			return finishingPosition;
		}

		set
		{
			if(value!=finishingPosition)
			{
				finishingPosition = value;
				NotifyPropertyChanged();
			}
		}
	}

	/// <summary>
	/// FinishTime is a long, so it can hold values beyond the int range of most counters. Its
	/// change test works the same way.
	/// </summary>
	public long FinishTime
	{
		get
		{
			return finishTime;
		}

		set
		{
			if(value!=finishTime)
			{
				finishTime = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int MaxComboMultiplier
	{
		get
		{
			return maxComboMultiplier;
		}

		set
		{
			if(value!=maxComboMultiplier)
			{
				maxComboMultiplier = value;
				NotifyPropertyChanged();
			}
		}
	}

  public int Score
	{
		get
		{
			return score;
		}

    set
    {
      if (value != score)
      {
        score = value;
				NotifyPropertyChanged();
      }
    }
	}

  /// <summary>
  /// The double properties compare exactly, so any nonzero difference raises an event, and setting
  /// NaN raises an event on every set because NaN never equals itself.
  /// </summary>
  public double DistanceTravelled
	{
		get
		{
			return distanceTravelled;
		}

    set
    {
      if (value != distanceTravelled)
      {
        distanceTravelled = value;
				NotifyPropertyChanged();
      }
    }
	}

  public double HighestPointReached
	{
		get
		{
			return highestPointReached;
		}

    set
    {
      if (value != highestPointReached)
      {
        highestPointReached = value;
				NotifyPropertyChanged();
      }
    }
	}

	/// <summary>
	/// The event carries the property name SpecialPickupCollected and not the field name, so
	/// listeners must match on that name.
	/// </summary>
	public int SpecialPickupCollected
	{
		get
		{
			return specialPickups;
		}

		set
		{
			if(value!=specialPickups)
			{
				specialPickups = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int PerfectStart
	{
		get{
			return perfectStart;
		}
		set{
			if(value!=perfectStart)
			{
				perfectStart = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int Checkpoint
	{
		get{
			return checkpoint;
		}
		set{
			if(value!=checkpoint)
			{
				checkpoint = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int Continues
	{
		get{
			return continues;
		}
		set{
			if(value!=continues)
			{
				continues = value;
				NotifyPropertyChanged();
			}
		}
	}

	public int ChaserHit
	{
		get{
			return chaserHit;
		}
		set{
			if(value!=chaserHit)
			{
				chaserHit = value;
				NotifyPropertyChanged();
			}
		}
	}

	/// <summary>
	/// Distance is a long kept separate from DistanceTravelled, and Reset zeroes both.
	/// </summary>
	public long Distance
	{
		get{
			return distance;
		}
		set{
			if(value!=distance)
			{
				distance = value;
				NotifyPropertyChanged();
			}
		}
	}


	/// <summary>
	/// field: applies the attribute to the delegate field behind the event, which is what would
	/// otherwise be serialized.
	/// </summary>
	[field:NonSerialized]
	public event PropertyChangedEventHandler PropertyChanged;
		
	/// <summary>
	/// CallerMemberName makes each setter pass its own property name, so the setters call this with
	/// no argument. With no subscribers, nothing is raised.
	/// </summary>
	private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
	{
		if (PropertyChanged != null)
		{
			PropertyChanged (this, new PropertyChangedEventArgs (propertyName));
		}
	}
}
