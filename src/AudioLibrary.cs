/*
 * Maps sound categories to clip lists so callers can fetch either a weighted-random clip or a
 * specific clip by index. Awake folds the inspector-configured entries into a category-keyed
 * dictionary, so lookups return null before Awake runs or for categories without entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioLibrary : MonoBehaviour
{
	public enum Category
	{
		Kick,
		FullChargeKick,
		PerfectChargeKick,
		PerfectStartKick,
		PickupDeluxe,
		PickupZLetter,
		OpenLootCrate,
		CustomizationEquip,
		RewardClaimed,
		LoadingTube,
		SuperKick
	}

	[System.Serializable]
	public class LibraryData
	{
		[Tooltip("The category these clips will be assigned to, if more clips are encountered in the same category they will be added to the end of the list")]
		public Category category;

		[Tooltip("A random point will be picked on the horizontal axis, the lower a curve is the more likely it is to pick from the beginning of the list")]
		public AnimationCurve curve;

		[Header("Audio clips")]
		public List<AudioClip> clips;

		public int maxRepeats = -1;

		private WeightedRandom randomizer;

		public LibraryData(AudioClip clip)
		{
			clips = new List<AudioClip>
			{
				clip
			};
		}

		public LibraryData(List<AudioClip> clips)
		{
			this.clips = clips;
		}

		public AudioClip GetRandomAudioClip()
		{
			if (clips != null && clips.Count > 0)
			{
				// Created on first use and then kept, so repeated picks from one entry share a
				// single randomizer.
				if (randomizer == null)
				{
					randomizer = new WeightedRandom(10);
				}
				// Passes the last valid index as the upper bound; for example, three clips give a
				// bound of 2.
				return clips[randomizer.Get(curve, clips.Count - 1, maxRepeats)];
			}
			return null;
		}
	}

	public List<LibraryData> entries = new List<LibraryData>();

	private Dictionary<Category, LibraryData> library = new Dictionary<Category, LibraryData>();

	private void Awake()
	{
		Debug.Log("Building audio library");
		foreach (LibraryData entry in entries)
		{
			// For a repeated category, the first entry's curve and maxRepeats stay in effect, and
			// only later clips are appended to its list.
			if (library.TryGetValue(entry.category, out LibraryData value))
			{
				value.clips.AddRange(entry.clips);
				continue;
			}
			library.Add(entry.category, entry);
		}
	}

	public AudioClip GetAudioClip(Category category)
	{
		if (library.TryGetValue(category, out LibraryData value))
		{
			return value.GetRandomAudioClip();
		}
		return null;
	}

	public AudioClip GetAudioClip(Category category, int index)
	{
		// Returns null for an unknown category or an index at or beyond the clip count.
		if (library.TryGetValue(category, out LibraryData value) && value.clips != null && value.clips.Count > index)
		{
			return value.clips[index];
		}
		return null;
	}
}
