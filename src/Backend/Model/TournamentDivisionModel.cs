/*
 * Holds tournament divisions, their rank tiers and their rewards, filled from GSData lists.
 * UpdateData puts each division at the index given by its "number", creating or reusing a
 * DivisionItem there. Each DivisionItem rebuilds its tier array, and each tier builds its rewards.
 * Later updates reuse the existing objects, so optional values missing from a payload keep what an
 * earlier update set. GetDivision looks up a division by index and defaults to the player's
 * current one.
 */
using UnityEngine;
using System.Collections.Generic;
using GameSparks.Core;
using Backend;

namespace Backend.Model
{
public class TournamentDivisionModel
{
	public DivisionItem[] divisions;
	public int requalifyCost = -1;
    public int replaceGhostCost = -1;

	public TournamentDivisionModel() {}

	public void UpdateData(List<GSData> data){

		int size = data.Count;

		// The array is first sized from the payload and grows when a "number" is at or beyond
		// its current size.
		if(divisions == null){
			divisions = new DivisionItem[size];
		}

		for (int i = 0; i < size; i++) {
			int divNum = data[i].GetInt("number").Value;

			if(divNum >= divisions.Length){
				// For example, entries numbered 0, 1 and 4 start with an array of length 3. Number
				// 4 resizes it to 5, which leaves slots 2 and 3 null.
				System.Array.Resize(ref divisions, divNum + 1);
			}

			DivisionItem div = null;

			if(divisions[divNum] == null){
				div = new DivisionItem();
				divisions[divNum] = div;
			} else {
				div = divisions[divNum];
			}

			// The item receives the list position i as its divisonNumber, not its "number".
			div.UpdateData(data[i], i);
		}
	}

	public DivisionItem GetDivision(int idx = -1)
	{
		if(idx == -1)
		{
			// An index of -1 selects the division stored in TournamentService progression.
			idx = Backend.Services.TournamentService.progression.division;
		}

		if(idx >= 0 && idx < divisions.Length)
		{
			return divisions[idx];
		}

		// Indexes out of range come back as null, and so do the gaps left by resizing.
		return null;
	}

	public class DivisionItem
	{
		public float bonusMultiplier = -1;
		public int maxMemberCount = -1;
		public DivisionTierItem[] tiers = null;
		public int divisonNumber = -1;		//used to get division rewards because division is a array and not list

		public DivisionItem() {}

		public void UpdateData(GSData data, int divisonNumber)
		{
			this.divisonNumber = divisonNumber;

			// When the key is absent, bonusMultiplier keeps its previous value, which starts at
			// -1.
			if(data.ContainsKey("bonusMultiplier"))
			{
				bonusMultiplier = data.GetFloat ("bonusMultiplier").Value;
			}

			if(data.ContainsKey("tiers"))
			{
				List<GSData> tierList = data.GetGSDataList("tiers");
				int size = tierList.Count;

				// Tier arrays follow the size of each payload. maxMemberCount is the end rank
				// of the last tier, assuming tiers are ordered by rank.
				System.Array.Resize(ref tiers, size);

				// Array.Resize above creates the array on the first call and drops trailing tiers
				// when a payload has fewer. The tier objects that remain are updated in place.
				for (int i = 0; i < size; i++) {
					if(tiers[i] == null)
					{
						tiers[i] = new DivisionTierItem();
					}

					tiers[i].UpdateData(tierList[i], this.divisonNumber);

					if(i == size - 1)
					{
						maxMemberCount = tiers[i].endRank;
					}
				}
			}
		}

		/// <summary>
		/// Returns the first tier whose inclusive range holds the rank. With tiers 1–10 and 11–50,
		/// rank 11 gives 1 and rank 60 gives -1.
		/// </summary>
		public int GetTierIdxFromRank(int rank)
		{
			int size = tiers.Length;
			for (int i = 0; i < size; i++) {
				if(rank >= tiers[i].startRank && rank <= tiers[i].endRank)
				{
					return i;
				}
			}
			return -1;
		}
	}

	public class DivisionTierItem
	{
		public int startRank = -1;
		public int endRank = -1;
		public int promotion;
		public DivisionRewardItem rewards;

		public int divisonNumber = -1;		//used to get division rewards because division is a array and not list

		public DivisionTierItem() {}

		public void UpdateData(GSData data, int divisonNumber)
		{
			this.divisonNumber = divisonNumber;

			if(data.ContainsKey("startRank"))
			{
				startRank = data.GetInt ("startRank").Value;
			}

			if(data.ContainsKey("endRank"))
			{
				endRank = data.GetInt ("endRank").Value;
			}

			if(data.ContainsKey("promotion"))
			{
				promotion = (int)data.GetInt ("promotion").Value;
			}

			// A fresh reward object replaces the old one when the key is present; otherwise the
			// earlier rewards stay.
			if(data.ContainsKey("rewards"))
			{
				rewards = new DivisionRewardItem();

				rewards.UpdateData(data.GetGSData ("rewards"));
			}

		}
	}

	public class DivisionRewardItem
	{
		public string lootCrate = string.Empty;
		public int lootCrateQuantity = 0;
		public int hc = -1;
		public int sc = -1;

        public string item = string.Empty;

		public DivisionRewardItem(){}

		public void UpdateData(GSData data)
		{
			// When their keys are absent, lootCrate, its quantity and item reset to empty or zero.
			// hc and sc instead keep their earlier values, which start at -1.
			if(data.ContainsKey("lootCrate"))
			{
				lootCrate = data.GetString("lootCrate");
			} else
			{
				lootCrate = string.Empty;
			}
			if(data.ContainsKey("lootCrateQuantity"))
			{
				lootCrateQuantity = data.GetInt("lootCrateQuantity").Value;
			} else
			{
				lootCrateQuantity = 0;
			}
			if(data.ContainsKey("HC"))
			{
				hc = data.GetInt ("HC").Value;
			}
			if(data.ContainsKey("SC"))
			{
				sc = data.GetInt ("SC").Value;
			}
			if(data.ContainsKey("item"))
			{
				item = data.GetString("item");
			} else
			{
				item = string.Empty;
			}
		}
	}
}
}
