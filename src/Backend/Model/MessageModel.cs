/*
 * Builds one inbox message from a server GSData record. The constructor reads the id, header, type
 * and claimed state. It turns each message part into a MixedContentModel and each reward into a
 * typed RewardModel through RewardModel.GetTypedRewardItem, and parses the optional start and end
 * dates. GetFirstText then searches the parsed parts for the first localized text.
 */
using System;
using GameSparks.Core;
using System.Collections.Generic;

namespace Backend.Model
{
    public class MessageModel
    {
        public string id;
        public string header;

        public DateTime? startTime;
        public DateTime? endTime;

        public bool claimed;
        public string type;

        public List<MixedContentModel> message = new List<MixedContentModel>();

        public List<RewardModel> rewards = new List<RewardModel>();

        public MessageModel(GSData data)
        {
            // claimed ends up true only when the stored value is true; a missing or null value
            // gives false.
            claimed = data.GetBoolean("claimed") == true && data.GetBoolean("claimed") != null;

            id = data.GetGSData("_id").GetString("$oid");
            header = data.GetString("header");
            type = data.GetString("type");

            
            List<GSData> m = data.GetGSDataList("message");
            for (int i = 0; i < m.Count; i++)
            {
                MixedContentModel dm = new MixedContentModel(m[i]);
                message.Add(dm);
            }

            List<GSData> r = data.GetGSDataList("rewards");
            for (int i = 0; i < r.Count; i++)
            {
                RewardModel rewardModel = RewardModel.GetTypedRewardItem(r[i]);
                rewards.Add(rewardModel);
            }

            // Each date is parsed only when its string is non-empty, so startTime and endTime stay
            // null otherwise; DateTime.Parse throws on text it cannot read.
            if (data.GetString("startDate") != null && data.GetString("startDate") != string.Empty)
            {
                startTime = DateTime.Parse(data.GetString("startDate"));
            }

            if (data.GetString("endDate") != null && data.GetString("endDate") != string.Empty)
            {
                endTime = DateTime.Parse(data.GetString("endDate"));
            }
        }

        /// <summary>
        /// Returns the first part of type LocalizedText in list order, or null when there is none,
        /// including when the list is empty.
        /// </summary>
        public MixedContentModel GetFirstText()
        {
            for (int i = 0; i < message.Count; i++)
            {
                if (message[i].type == MixedContentModel.MixedContentType.LocalizedText)
                {
                    return message[i];
                }
            }

            return null;
        }
    }
}
