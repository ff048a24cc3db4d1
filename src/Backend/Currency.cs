namespace Backend
{
    /// <summary>
    /// The currencies and tokens of the player's balance; UserModel maps each to its backend currency.
    /// </summary>
    public enum Currency
    {
        None,
        Soft,
        Hard,
        Tickets,
        LeagueTickets,
        LootKeys,
        LootTokens,
        TrainerTokens,
        VanityTokens,
        EnergyTokens,
        SponsorTokens,
        Experience
    }
}
