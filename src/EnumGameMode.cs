/// <summary>
/// The game mode sent to the backend as GAME_MODE with matchmaking and ghost data.
/// </summary>
public enum EnumGameMode
{
    offline,
    leagueMode,
    eventsMode
}
