/*
 * Serializable class with no members beyond an empty constructor.
 */
using GameSparks.Core;
using UnityEngine;

namespace Backend.Model
{
    [System.Serializable]
    public class LevelModel
    {
        public LevelModel()
        {
        }
    }
}
