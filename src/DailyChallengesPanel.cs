/*
 * Lists daily missions in one scroll list. Unclaimed missions come first, then a completed header,
 * then the claimed missions. Show draws the list and subscribes to the service's load event so
 * each reload redraws it; OnDestroy removes that subscription.
 */
using System.Collections.Generic;
using Backend.Model;
using static Backend.Services;
using UnityEngine;

public class DailyChallengesPanel : ScreenBase
{
    public GameObject challengePrefab;
    public GameObject list;
    public GameObject completedHeader;
    
    private readonly List<GameObject> challenges = new List<GameObject>();

    public void Show()
    {
        RenderChallenges();

        // Removing the handler before adding it keeps a single subscription no matter how often
        // Show runs.
        Backend.Service.DailyMissionsService.dailyMissionsLoadedEvent -= RenderChallenges;
        Backend.Service.DailyMissionsService.dailyMissionsLoadedEvent += RenderChallenges;
        
        base.Show();
    }

    private void OnDestroy()
    {
        Backend.Service.DailyMissionsService.dailyMissionsLoadedEvent -= RenderChallenges;
    }

    public void RenderChallenges()
    {
        // Old rows are destroyed first because each render creates a full new set.
        for(var i = 0; i < challenges.Count; i++) {
            Destroy(challenges[i]);
        }
        challenges.Clear();
        
        foreach (var mission in DailyMissionsService.dailyMissions) {
            if (mission.claimed)
                continue;
            
            var challengeObject = Instantiate(challengePrefab, list.transform, false);
            challenges.Add(challengeObject);
            var challenge = challengeObject.GetComponent<AchievementItem>();
            challenge.SetData(mission);
        }
        
        if (DailyMissionsService.dailyMissions.FindAll(x => x.claimed).Count > 0)
        {
            // The header is moved into the list as its last child after the unclaimed rows, so the
            // claimed rows created next appear below it.
            completedHeader.transform.SetParent(list.transform);
            completedHeader.transform.SetAsLastSibling();
            completedHeader.SetActive(true);
        }
        else
        {
            // With no claimed missions the header is hidden and the second loop adds no rows.
            completedHeader.SetActive(false);
        }

        foreach (var mission in DailyMissionsService.dailyMissions) {
            if (!mission.claimed)
                continue;
            
            var challengeObject = Instantiate(challengePrefab, list.transform, false);
            challenges.Add(challengeObject);
            var challenge = challengeObject.GetComponent<AchievementItem>();
            challenge.SetData(mission);
        }
    }
}
