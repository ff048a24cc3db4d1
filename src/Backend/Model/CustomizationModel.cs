/*
 * Holds the character's chosen head, suit, trail, emote and projectile, each as an ID string
 * paired with its customization data. New instances start with default IDs and no data, and the
 * copy constructor duplicates another model's ten fields.
 */
using System;
using GameSparks.Core;

namespace Backend.Model {
    /// <summary>
    /// This is the model for the character customization
    /// </summary>
    [Serializable()]
    public class CustomizationModel {
        public string headId = "HM001_V001";
        public string suitId = "SM001_V001";
        public string trailId = "TM001_V001";
        public string emoteId = "EM001_V001";
        public string projectileId = "PM001_V001";
        public HeadCustomizationData head;
        public SuitCustomizationData suit;
        public TrailCustomizationData trail;
        public EmoteCustomizationData emote;
        public ProjectileCustomizationData projectile;

        public CustomizationModel() { }
        /// <summary>
        /// Copies field by field; passing null throws NullReferenceException on the first read.
        /// </summary>
        public CustomizationModel(CustomizationModel model) {
            headId = model.headId;
            this.head = model.head;
            suitId = model.suitId;
            this.suit = model.suit;
            trailId = model.trailId;
            this.trail = model.trail;
            emoteId = model.emoteId;
            this.emote = model.emote;
            projectileId = model.projectileId;
            this.projectile = model.projectile;
        }
    }
}
