/*
 * Serializable record of one ghost: who produced it, their customization, skills and upgrades,
 * where it was run, and its finish time, position, size and download URL. localFinishPos starts at
 * -1.
 */
using System;
using GameSparks.Api.Messages;
using GameSparks.Core;

namespace Backend.Model
{
	[Serializable]
	public class GhostModel
	{
		public string uploadId;
		public int localFinishPos = -1;

		public string ghostId;
		public string playerId;
		public string playerDisplayName;
		public int playerLevel;
		public string nationality;
		public CustomizationModel customization;
		public SkillModel skills;
		public UpgradeModel upgrades;
		public string arenaId;
		public string levelId;
		public int tierId;
		public long finishTime;
		public int finishPos;
		public long binSize;

		public string downloadURL;

		public GhostModel(){}
	}
}
