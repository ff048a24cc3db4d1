/*
 * Fills the level detail box for the selected level: the league and level name keys, the tier
 * background and glow, and the speed level. It then shows exactly one of three holders. A level
 * with no progression record gets the locked holder. A boss level with a record gets the boss
 * holder, and any other level with a record gets the unlocked holder.
 */
using Backend.Model;
using Backend.Service;
using static Backend.Services;
using UnityEngine;
using UnityEngine.UI;

public class LevelInfoBox : MonoBehaviour
{
    public Image bg;
    public Image glow;

    public LocalizedText arenaLabel;
    public LocalizedText levelLabel;

    public InfoBoxUnlockedHolder unlockedHolder;
    public InfoBoxLockedHolder lockedHolder;
    public InfoBoxBossHolder bossHolder;

    public SpeedHolder speedHolder; 


    /// <summary>
    /// It is indexed by tier from Regular to Master in GetBgFromTier, so it needs at least four
    /// entries.
    /// </summary>
    public Sprite[] leagueBackgrounds;

    private int currLevelMinSpeed = 0;
    private int currLevelmaxSpeed = 0;

    public void SetData(int arenaIndex, CareerModel.Level level)
    {
        arenaLabel.key = "ID_LEAGUE_"+level.tierId.ToUpper()+"_HEADER_UNFORMATTED";
        levelLabel.key = "ID_" + level.id.ToUpper() + "_NAME";
		Backend.Service.CareerService.Tier tier = Backend.Service.CareerService.GetTier(level.tierId);
		bg.sprite = GetBgFromTier(tier);
        glow.color = ColorSettings.GetColorForKey("league_" + tier.ToString().ToLower() + "_color");
        currLevelMinSpeed = level.minSpeed;
        currLevelmaxSpeed = level.maxSpeed;
        CareerProgressionModel.Level progression = Backend.Services.CareerService.GetLevelProgression(level.arenaId, level.tierId, level.id);


		// The speed level is set before the branch below, so it is shown for locked and unlocked
		// levels alike.
		speedHolder.SetSpeedLevel(level.speedLevel);

		// Each branch fills only the holder it shows and deactivates the other two, so no earlier
		// level's panel stays visible.
		if (progression != null)
		{
			if (level.type == CareerModel.Level.Type.Boss) {
				bossHolder.SetData(level);
				bossHolder.SetActive(true);
				lockedHolder.SetActive(false);
				unlockedHolder.SetActive(false);
			} else {
				unlockedHolder.SetData(level);
				bossHolder.SetActive(false);
				lockedHolder.SetActive(false);
				unlockedHolder.SetActive(true);
			}
		}
		else {
			// Only the locked holder is given the arena index along with the level.
			lockedHolder.SetData(arenaIndex, level);
			bossHolder.SetActive(false);
			lockedHolder.SetActive(true);
			unlockedHolder.SetActive(false);
		}
    }

	private Sprite GetBgFromTier(Backend.Service.CareerService.Tier tier)
	{
		switch (tier)
		{
		case Backend.Service.CareerService.Tier.Regular:
			return leagueBackgrounds[0];
		case Backend.Service.CareerService.Tier.Pro:
			return leagueBackgrounds[1];
		case Backend.Service.CareerService.Tier.Elite:
			return leagueBackgrounds[2];
		case Backend.Service.CareerService.Tier.Master:
			return leagueBackgrounds[3];
		// Any tier outside the four listed, such as None, falls back to the Regular background.
		default:
			return leagueBackgrounds[0];
		}
	}
}
