/*
 * Holds the active booster's rarity and value. SetData fills them from GSData and ClearData resets
 * them. Both raise boosterDataUpdatedEvent afterwards so that listeners can refresh. Active is
 * true only for a rarity other than None together with a positive value.
 */
using UnityEngine;
using System;
using GameSparks.Core;

namespace Backend.Model
{
	public class BoosterDataModel 
	{
		#region Accessors
		public BoosterRarity rarity;

		public int boosterValue = 0;
		#endregion


		#region Events
		public event BoosterDataUpdated boosterDataUpdatedEvent;
		#endregion


		#region Event Handlers
		public void BoosterDataUpdatedEvent()
		{
			// The event is null when nothing has subscribed, so it is checked before invoking.
			if (boosterDataUpdatedEvent != null)
				boosterDataUpdatedEvent();
		}

		private bool m_active = false;
		#endregion


		#region Delegates
		public delegate void BoosterDataUpdated();
		#endregion


		#region Enum
        public enum BoosterRarity 
		{
            None,
			Common,
			Rare,
			Legendary,
			Epic
		}
		#endregion
		

		public BoosterDataModel() 
		{
			
		}

		public void SetData(GSData data)
		{
			if (data.ContainsKey("rarity"))
			{
                // The server's integer goes through ConvertToRarity, not a direct enum cast.
                rarity = ConvertToRarity((int)data.GetInt("rarity"));
			}
			else
			{
                // A missing key resets the rarity, so old values never carry over from a previous
                // SetData.
                rarity = BoosterRarity.None;
			}

			if (data.ContainsKey("boostValue"))
			{
				boosterValue = (int)data.GetInt("boostValue");
			}
			else
			{
				boosterValue = 0;
			}

			// The event fires after both fields are set, even when the values did not change.
			BoosterDataUpdatedEvent();
		}

		public void ClearData()
		{
            rarity = BoosterRarity.None;
			boosterValue = 0;

			BoosterDataUpdatedEvent();
		}


		#region Properties
		public bool Active { get { return  rarity != BoosterRarity.None && boosterValue > 0 ; } }
	    #endregion


		#region Utility
		/// <summary>
		/// The server's 0, 1, 2 and 3 map to Common, Rare, Epic and Legendary. This does not follow
		/// enum order: Epic is 4 in the enum but 2 here. Any other value gives None, which makes
		/// Active false.
		/// </summary>
		public static BoosterRarity ConvertToRarity(int value)
		{
			switch(value)
			{
		        case 0:
					return BoosterRarity.Common;
				case 1:
					return BoosterRarity.Rare;
				case 2:
					return BoosterRarity.Epic;
				case 3:
					return BoosterRarity.Legendary;
				default:
                    return BoosterRarity.None;
			}
		}
		#endregion

	}
}
