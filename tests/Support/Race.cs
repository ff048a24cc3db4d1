namespace Game.Tests.Support
{
    /// <summary>Career races as the player runs them from the locker room.</summary>
    public static class Race
    {
        /// <summary>Picks a career level as its card does, presses play and runs until the race is on.</summary>
        public static void PlayCareer(int arena, int tier, int level)
        {
            Backend.Services.CareerService.SetCurrentLevel(arena, tier, level);
            UIManager.instance.careerScreen.LoadLevel();
            Start.Until(() => GameManager.GameState == GameManager.State.Playing, 1500);
        }

        /// <summary>The player reaches the finish line (the stand-in world has no colliders): what FinishLine does.</summary>
        public static void Finish()
        {
            GameManager.Player.CurrentState = MIMCharacterBase.CharacterState.Finished;
        }
    }
}
