/*
 * Plain game mode with every behaviour inherited from the base class.
 */
using UnityEngine;

public class StreakMode: GameMode
{
    public StreakMode(): base()
    {

    }
}
