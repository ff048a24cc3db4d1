/*
 * Wraps the bot's Animator: BugBot sets speed, direction and triggers through it, and the
 * completion methods forward to BugBot so its waiting states can end.
 */
using UnityEngine;

public class BugBotAnimController : MonoBehaviour {
    public Animator anim;
    public BugBot bugBot;

    private int direction = 1;

    private void Start() {
        SetDirection(direction);
    }

    public void SetSpeed (float speed) {
        anim.SetFloat("speed", speed);
    }

    public void SetDirection(int dir) {
        direction = dir;
        anim.SetInteger("direction", dir);
    }

    /// <summary>
    /// Reads the animator parameter, not the cached field.
    /// </summary>
    public int GetDirection() {
        return anim.GetInteger("direction");
    }

    public void SetTrigger(string id) {
        anim.SetTrigger(id);
    }

    private void ReactComplete() {
        bugBot.ReactComplete();
    }

    private void DisengageComplete() {
        bugBot.DisengageComplete();
    }

    private void TurnComplete() {
        bugBot.TurnComplete();
    }
}
