/*
 * A Message that also carries a caller-supplied loot crate, which anyone can read but only
 * subclasses can reassign.
 */
using GameSparks.Core;

namespace Backend.Model.Message
{
	public class LootMessage : Message
	{
		public LootMessage(string title, string subTitle, string message, GSData data, LootCrateModel loot) : base(title, subTitle, message, data) {
			this.lootCrate = loot;
		}

		public LootCrateModel lootCrate { get; protected set; }
	}
}
