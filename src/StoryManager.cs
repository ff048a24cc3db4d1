/*
 * Steps an intro through story frames one click at a time while a story camera moves to each
 * frame's position. Awake sets the cursor to startIndex and announces the intro room, then Start
 * places the camera, starts music and, after 0.4 seconds, enables clicks and plays the first step
 * itself. Each OnClick hides the previous frame, then shows the current frame or reveals its next
 * story element, advancing once none remain. Past the last frame the camera moves to camEndPos,
 * and EndPosReached closes the intro room. OnClose reports the current step to analytics and
 * closes it too.
 */
using System.Collections;
using System.Collections.Generic;
using Backend;
using static Backend.Services;
using DG.Tweening;
using UnityEngine;

public class StoryManager : MonoBehaviour {

    public StoryCamera storyCam;
    public StoryCameraPos camStartPos;
    public StoryCameraPos camEndPos;

    public int startIndex = 0;

    public StoryFrameBase[] storyFrames;

    private int currFrame;

    private bool clickEnabled;

    void Awake() {

        currFrame = startIndex;

        UIEvents.IntroRoomActiveEvent(true);

        if(LockerRoomManger.Camera() != null) {
            
            LockerRoomManger.Camera().gameObject.SetActive(false);

            UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.Intro, true);
            UIManager.instance.introScreen.storyManager = this;
        }

    }

    void Start() {

        storyCam.SetCameraPos(camStartPos, null);
        
        StartCoroutine(DelayStart());

        if(AudioManager.exists) {
            AudioManager.PlayIntroMusic();
        }
    }

    IEnumerator DelayStart() {
        yield return new WaitForSeconds(0.4f);
        clickEnabled = true;
        OnClick();
    }

    public void OnClick() {
        
        // Clicks are ignored until the delayed start enables them and while the camera is moving,
        // so a step cannot begin mid-move.
        if(!clickEnabled || storyCam.moving) {
            return;
        }

        if(currFrame > 0) {
        
            // This runs on every click, including clicks that only reveal an element of the
            // current frame; the showing check stops an already hidden frame from being hidden
            // again.
            var lastFrame = storyFrames[currFrame - 1];

            if(lastFrame.showing) {
                lastFrame.Hide();
            }

        }

        if(currFrame < storyFrames.Length) {

            var frame = storyFrames[currFrame];

            if(!frame.showing) {

                frame.Show();

                storyCam.SetCameraPos(frame.cameraPos, null);
            
                // A frame's first click passes a 0.8 delay, and later clicks pass 0. Frames
                // without showWithStoryElement reveal no element until the next click.
                if(frame.showWithStoryElement) {
                    if(!frame.ShowNextStoryElement(0.8f)) {
                        // A false result means no element was left to show, so the cursor moves
                        // on. The next frame is then shown on the following click.
                        currFrame ++;
                    }
                } 
            } else {
                if(!frame.ShowNextStoryElement(0)) {
                    currFrame ++;
                }
            }
        } else {
            storyCam.SetCameraPos(camEndPos, EndPosReached);
        }
    }

    void EndPosReached() {

        Debug.Log("Intro Complete");
        
        if(!UserService.GetUser().tutorialModel.endlessTutorial) {
            UIEvents.IntroRoomActiveEvent(false);
        }
        else
        {
            UIEvents.IntroRoomActiveEvent(false);
        }
    }

    public void OnClose() {

        Debug.Log("Intro Canceled");

        string actionName = "intro";
        // The step sent is the cursor at the moment of closing.
        Dictionary<string, object> actionData = new Dictionary<string, object> { { "step", currFrame} };
        AnalyticsManager.CutsceneSkip(actionName, actionData);

        if(!UserService.GetUser().tutorialModel.endlessTutorial) {
            UIEvents.IntroRoomActiveEvent(false);
        }
        else
        {
            UIEvents.IntroRoomActiveEvent(false);
        }

    }

    private void TutorialPopupOk()
    {
        UIEvents.IntroRoomActiveEvent(false);
    }

    private void TutorialPopupCanceled()
    {
        UserService.GetUser().tutorialModel.endlessTutorial = true;
        ServiceHelper.SendEventData("SKIP_TUTORIAL");
        UIEvents.IntroRoomActiveEvent(false);
    }
}
