/*
 * Shows the player's race position and the total player count. It is hidden in Endless mode and
 * shown in every other listed mode. Show resets the last position, so the next SetPlayerPos always
 * writes its value.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerPosDisplay : MonoBehaviour
{
    public Text playerPosText;
    public Text playerCountText;
    int lastPlayerPos = -1;

    bool showing = true;

    public void Show(int playerCount)
    {
        showing = true;
        switch (GameManager.CurrentGameMode)
        {
            case GameManager.GameModes.None:
            case GameManager.GameModes.Career:
            case GameManager.GameModes.Tutorial:
            case GameManager.GameModes.League:
            case GameManager.GameModes.Versus:
            case GameManager.GameModes.Streak:
            case GameManager.GameModes.Events:
                break;

            case GameManager.GameModes.Endless:
                showing = false;
                break;
        }

        gameObject.SetActive(showing);

        lastPlayerPos = -1;
        playerCountText.text = playerCount.ToString();
    }

    public void SetPlayerPos(int pos)
    {
        // Skips repeated positions, and skips all updates while the display is hidden.
        if (pos == lastPlayerPos || !showing)
        {
            return;
        }

        lastPlayerPos = pos;
        playerPosText.text = lastPlayerPos.ToString();
    }
}
