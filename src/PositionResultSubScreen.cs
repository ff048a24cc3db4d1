/*
 * Sub-screen that lists race results and shows the local player's placing. Show reads
 * RaceService.RaceResults and turns each result into a ResultScreenUser at the same index.
 * Positions come from that index, and a failed player result gets position 0. The player's entry
 * goes to the large PositionHolder, and all entries go to the UserPositionList, which is hidden in
 * endless mode. Init and CleanUp also start and stop the Everyplay thumbnail component.
 */
using static Backend.Services;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PositionResultSubScreen : ScreenBase {
    [Header ("Position Result Screen")]
    public PositionHolder           positionHolder;
    public UserPositionList         userList;
    public UIButtonBase             continueButton;
    public RectTransform            bg;
    public GameObject               SaveReplayHolder;
    public EveryPlayThumbnailImage  everyPlayThumbnail;

    private ResultScreenUser[]      sortedUsers;
    private ResultScreenUser[]      users;
    private bool                    listHaveBeenContracted = false;

    #region Overridden Methods

    public override void Init () {
        base.Init ();
        userList.Init();
        everyPlayThumbnail.Init();
        Vector2 bgPos = bg.anchoredPosition;
        // Moves the background down by the top extent.
        bgPos.y = -Defines.TopExtent;
        bg.anchoredPosition = bgPos;
    }

    public override void CleanUp()
    {
        base.CleanUp();
        everyPlayThumbnail.CleanUp();
    }
    
    public override void Show (bool instant = false) {
        base.Show (instant);

        if (GameManager.CurrentGameMode == GameManager.GameModes.Endless)
        {
            userList.gameObject.SetActive(false);
        }
        else
        {
            userList.gameObject.SetActive(true);
        }
        
        SetResultData (Backend.Services.RaceService.RaceResults);
        // The save-replay controls appear only when Everyplay is supported and can record on this
        // device.
        SaveReplayHolder.SetActive(Everyplay.IsSupported() && Everyplay.IsRecordingSupported() );
    }

    public override void Hide (bool instant = false) {
        base.Hide (instant);

        userList.Clear();
    }

    #endregion


    /// <summary>
    /// ResultScreen disables the button when the screen is shown, and enables it again after the
    /// race result is submitted.
    /// </summary>
    public void DisableContinueButton(bool disable) {
        continueButton.disabled = disable;
    }

    private void SetResultData (Backend.Service.RaceService.RaceResult[] raceResult) {
        // The array matches the results one to one, so slot i holds the racer that finished at
        // place i + 1.
        users = new ResultScreenUser[raceResult.Length];

        for (int i = 0; i < users.Length; i++) {
            Backend.Service.RaceService.RaceResult result = raceResult[i];

            // Every contestant that is not the player is read as an MIMGhost.
            if (result.contestant is MIMPlayer) {
                int position = i + 1;

                // Only the player's failure is turned into position 0; ghosts always keep i + 1.
                // Example: [ghost, failed player, ghost] gives positions 1, 0, 3.
                if (result.failed) {
                    position = 0;
                }

                users[i] = new ResultScreenUser(UserService.User.displayName, UserService.User.stats.level,UserService.User.nationality,position, result.finishTime, true);
                // Runs after users[i] is filled, so SetPositionDisplay finds the player's entry at
                // that index.
                SetPositionDisplay(i);
            } else {
                MIMGhost ghost = result.contestant as MIMGhost;
                users[i] = new ResultScreenUser(ghost.GhostModel.playerDisplayName,ghost.GhostModel.playerLevel,ghost.GhostModel.nationality,(i + 1), result.finishTime);
            }
        }

        userList.SetData(users);
    }

    /// <summary>
    /// The argument is an index into users, not a place. A missing or out-of-range entry shows
    /// clearData's placeholder for index + 1, and nothing happens while users is null or empty.
    /// </summary>
    public void SetPositionDisplay(int position)
    {
        if (users != null && users.Length > 0) {
            if (position < users.Length && users[position] != null) {
                positionHolder.SetData(users[position]);
            } else {
                positionHolder.clearData(position);
            }
        }
    }

    public void ContractList() {
        userList.Contract(0.2f);
    }


    /// <summary>
    /// Plain data for one result row. Position 0 means failed and is shown as "-", and isPlayer is
    /// false unless set.
    /// </summary>
    public class ResultScreenUser {
        public string name;
        public bool isPlayer;
        public long level;
        public string nationality;
        public int position;
        public long finishTime;

        public ResultScreenUser(string name, long level,string nationality, int position, long finishTime, bool isPlayer=false) {
            this.name = name;
            this.isPlayer = isPlayer;
            this.level = level;
            this.nationality = nationality;
            this.position = position;
            this.finishTime = finishTime;
        }
    }
}
