using UnityEngine;

public class LootCrateParticleController : MonoBehaviour 
{
	#region Public Vars
	public GameObject commonParticleHolder;
	public GameObject rareParticleHolder;
	public GameObject epicParticleHolder;
	public GameObject legendaryParticleHolder;
	public GameObject tokensParticleHolder;
	public GameObject superTokensParticleHolder;
	#endregion

	#region Public Methods
	public void SetRarity(Backend.Model.LootCrateModel.Rarity rarity)
	{
		bool commonActive=false;
		bool rareActive=false;
		bool epicActive=false;
		bool legendaryActive=false;
		bool tokensActive=false;
		bool superTokensActive=false;
		switch(rarity)
		{
			case Backend.Model.LootCrateModel.Rarity.Common:
			commonActive = true;
			break;

			case Backend.Model.LootCrateModel.Rarity.Rare:
			rareActive = true;
			break;

			case Backend.Model.LootCrateModel.Rarity.Epic:
			epicActive = true;
			break;

			case Backend.Model.LootCrateModel.Rarity.Legendary:
			legendaryActive = true;
			break;

			case Backend.Model.LootCrateModel.Rarity.Tokens:
			tokensActive = true;
			break;

			case Backend.Model.LootCrateModel.Rarity.SuperTokens:
			superTokensActive = true;
			break;

			default:
			commonActive = true;
			break;
		}

		commonParticleHolder.SetActive(commonActive);
		rareParticleHolder.SetActive(rareActive);
		epicParticleHolder.SetActive(epicActive);
		legendaryParticleHolder.SetActive(legendaryActive);
		if(tokensParticleHolder != null){
			tokensParticleHolder.SetActive(tokensActive);
		}
		if(superTokensParticleHolder != null){
			superTokensParticleHolder.SetActive(superTokensActive);
		}
	}

	public void SetActive(bool value)
	{
		this.gameObject.SetActive(value);
	}
	#endregion
}
