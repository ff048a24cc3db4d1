/*
 * Displays one segment of a streak bar. SetState turns on one of three visuals for the piece's
 * state, and IsLastPiece hides the connecting line after the final piece.
 */
using UnityEngine;

public class StreakPiece : MonoBehaviour
{
    public enum StreakPiceState
    {
        None = 0,
        Empty = 1,
        Filled = 2
    }

    public GameObject bg;
    public GameObject fill;
    public GameObject emptyFill;
    public GameObject line;

    public void SetState(StreakPiceState state)
    {
        // Each state leaves exactly one of bg, fill and emptyFill on; the line is left to
        // IsLastPiece.
        switch (state)
        {
            case StreakPiceState.None:
                bg.SetActive(true);
                fill.SetActive(false);
                emptyFill.SetActive(false);
                break;
            case StreakPiceState.Empty:
                bg.SetActive(false);
                fill.SetActive(false);
                emptyFill.SetActive(true);
                break;
            case StreakPiceState.Filled:
                bg.SetActive(false);
                fill.SetActive(true);
                emptyFill.SetActive(false);
                break;
        }
    }

    public void IsLastPiece(bool isLast)
    {
        line.SetActive(!isLast);
    }
}
