using UnityEngine;
using System.Collections.Generic;
using Backend.Model;

public class OrbController : MonoBehaviour 
{
	#region Public Vars
	public Animator anim;
	public LootCrateController lootcrateController;
	public Transform[] orbHolders;
	public Transform cacheHolder;

	[Header("Item Prefabs")]
	public GameObject commonItemPrefab;
	public GameObject RareItemPrefab;
	public GameObject EpicItemPrefab;
	public GameObject LegendaryItemPrefab;
	#endregion

	#region Private Vars
	private bool hideOnAwake = true;
	private Dictionary<string, List<ItemOrb>> orbCache = new Dictionary<string, List<ItemOrb>>();
	private List<ItemOrb> activeOrbs = new List<ItemOrb>();
	#endregion

	#region Unity Callbacks
	private void Awake()
	{
		if(hideOnAwake)
		{
			gameObject.SetActive(false);
			hideOnAwake = false;
		}
	}

	public void OnEnable()
	{
		UIEvents.engramAllCollected += OnEngramCollected;
	}

	public void OnDisable()
	{
		UIEvents.engramAllCollected -= OnEngramCollected;
	}
	#endregion

	#region Event Handlers
	private void OnEngramCollected()
	{
		bool visible = false;
		int len = activeOrbs.Count;
		for(int i=0; i < len; ++i)
		{
			if(activeOrbs[i].mesh.activeInHierarchy)
			{
				visible = true;
				break;
			}
		}

		if(!visible)
		{
			UIEvents.BottomBarVisiblity(true);
			LootCrateController.LootCrateOpenComplete();
			UIEvents.InvokeMenuTutorialEvent(UIEvents.MenuTutorialEventIdentifiers.EngramsCollected);
		}
	}
	#endregion

	#region Public Methods
	public void Show(LootCrateModel data)
	{
		hideOnAwake = false;
		ActivateOrbs(data.items);
		gameObject.SetActive(true);
		StartCoroutine(DelayAnimation(0.2f, data.items.Count));	
	}

	private System.Collections.IEnumerator DelayAnimation(float delay, int count)
	{
		yield return new WaitForSeconds(delay);
		anim.SetInteger("DropCount", count);
	}

	public void Hide()
	{
		if(gameObject.activeInHierarchy)
			anim.SetInteger("DropCount", 0);
		
		gameObject.SetActive(false);
		int len = activeOrbs.Count;
		for(int i=0; i < len; ++i)
		{
			CacheOrb(activeOrbs[i]);
		}
		activeOrbs.Clear();
	}

	public void OrbAnimationComplete()
	{
		int len = activeOrbs.Count;
		for(int i=0; i < len; ++i)
		{
			activeOrbs[i].InPlace();
		}
	}
	#endregion

	#region Helpers
	private void ActivateOrbs(List<LootCrateItemModel> items)
	{
		int len = items.Count;
		for(int i=0; i < len; i++)
		{
			ItemOrb orb = GetCachedOrb(items[i].rarity, items.Count);
			orb.SetData(items[i]);
			orb.SetParent(orbHolders[i], true);
			activeOrbs.Add(orb);

			if(i == len-1)
			{
				AudioManager.PlayUIClip(orb.openAudio, 1f);
			}
		}
	}

	private ItemOrb GetCachedOrb(LootCrateModel.Rarity rarity, int orbCnt)
	{
		ItemOrb item = null;
		string rarityKey = rarity.ToString();
		if(orbCache.ContainsKey(rarityKey) && orbCache[rarityKey] != null && orbCache[rarityKey].Count > 0)
		{
			item = orbCache[rarityKey][0];
			orbCache[rarityKey].RemoveAt(0);
		}
		else
		{
			GameObject obj = GameObject.Instantiate(GetOrbPrefab(rarity));
			item = obj.GetComponent<ItemOrb>();
		}

		item.autoOpen = orbCnt == 1;
		return item;
	}

	private GameObject GetOrbPrefab(LootCrateModel.Rarity rarity)
	{
		switch(rarity)
		{
			case LootCrateModel.Rarity.Common:
			return commonItemPrefab;

			case LootCrateModel.Rarity.Rare:
			return RareItemPrefab;

			case LootCrateModel.Rarity.Epic:
			return EpicItemPrefab;

			case LootCrateModel.Rarity.Legendary:
			return LegendaryItemPrefab;

			default:
			return commonItemPrefab;
		}
	}

	private void CacheOrb(ItemOrb orb)
	{
		string rarityKey = orb.rarity.ToString();

		if(!orbCache.ContainsKey(rarityKey))
		{
			orbCache.Add(rarityKey, new List<ItemOrb>());
		}
		orb.SetParent(cacheHolder, false);
		orbCache[rarityKey].Add(orb);
	}
	#endregion
}
