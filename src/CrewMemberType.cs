/// <summary>
/// The crew members; CrewService.GetMemberFromID matches the lower-case name against the backend's short codes.
/// </summary>
public enum CrewMemberType
{
    None,
    Trainer,
    Loot,
    Vanity,
    Energy,
    Boost,
    Andre
}
