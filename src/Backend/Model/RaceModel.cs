/*
 * Plain data holder for one race: its session key, mode and end time, the finishing time and
 * position, a set of score components, totals for score, XP and coins, and a validation flag. It
 * has no behaviour of its own.
 */
using UnityEngine;
using GameSparks.Core;
using Backend.Service;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace Backend.Model
{
    internal class RaceModel
    {
        public string sessionKey;
        public string raceMode;
        public long raceEndTime;

        public int finishTime;
        public int finishPos;

        public int scoreCS;
        public int scoreFCS;
        public int scorePCS;
        public int scoreSS;
        public int scorePSS;
        public int scoreWB;
        public int scoreDS;
        public int scoreBF;
        public int scorePU;
        public int scoreSPU;
        public int scoreMM;
        public int scoreFP;

        public int totalScore;
        public int totalXP;
        public int totalCoin;

        public bool isValidated;
    }
}
