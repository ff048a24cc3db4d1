/*
 * Clickable orb standing for one loot crate item. SetData resets it for an item, SetParent moves
 * it onto a new parent with effects off, and InPlace turns on its trigger and effects and, when
 * autoOpen is set, opens it by itself. Opening plays effects, raises the static engramClickedEvent
 * with the item after a delay, and deactivates the orb five seconds later. The UIEvents
 * engramOpened and engramAllCollected events switch clicking off and on across all orbs.
 */
using System.Collections;
using UnityEngine;

public class ItemOrb : MonoBehaviour
{
    //Delegates
    public delegate void EngramClickedEvent(Backend.Model.LootCrateItemModel item);

    //Events
    public static event EngramClickedEvent engramClickedEvent;

    //Properties
    public bool autoOpen;
    /// <summary>
    /// Set on the first accepted click and cleared only by SetData, so each orb opens once per data
    /// assignment.
    /// </summary>
    private bool isOpened;

    public Backend.Model.LootCrateModel.Rarity rarity;

    public GameObject completeFX;

    public OrbTrigger trigger;
    public LootItemEffect clickEffect;

    public GameObject glowEffect;
    public GameObject mesh;

    public AudioClip clickAudio;
    public AudioClip openAudio;

    private Backend.Model.LootCrateItemModel m_itemData;

    private bool clickEnabled = true;

    public void OnEnable()
    {
        UIEvents.engramAllCollected += OnEngramCollected;
        UIEvents.engramOpened += OnEngramOpened;
    }

    public void OnDisable()
    {
        UIEvents.engramAllCollected -= OnEngramCollected;
        UIEvents.engramOpened -= OnEngramOpened;
    }

    private void OnEngramOpened()
    {
        if (UIManager.exists)
        {
            // Clicks are only blocked while a UIManager exists.
            clickEnabled = false;
        }
    }

    private void OnEngramCollected()
    {
        clickEnabled = true;
    }

    public void SetData(Backend.Model.LootCrateItemModel itemData)
    {
        rarity = itemData.rarity;

        isOpened = false;
        clickEnabled = true;

        gameObject.SetActive(true);

        clickEffect.Disable();

        glowEffect.SetActive(true);
        mesh.SetActive(true);

        m_itemData = itemData;
    }

    public void SetParent(Transform newParent, bool active = true)
    {
        // Puts the orb at its new parent's origin with identity rotation and unit scale.
        transform.parent = newParent;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;

        SetFXObjectActive(false);

        gameObject.SetActive(active);

        if (trigger != null)
        {
            trigger.SetActive(false);
        }
    }

    public void OnClicked()
    {
        // Orbs with autoOpen set ignore clicks; they open from InPlace instead.
        if (!clickEnabled || isOpened || autoOpen)
        {
            Debug.Log("CLick Orb :: clickEnabled : " + clickEnabled + " :: isOpened : " + isOpened + " :: autoOpen : " + autoOpen);
            return;
        }

        isOpened = true;

        // This orb also receives the engramOpened event, so its own clickEnabled is cleared too.
        UIEvents.EngramOpened();

        clickEnabled = false;

        mesh.SetActive(false);
        // Turns the orb to face the main camera before the click effect plays.
        transform.LookAt(Camera.main.transform, Vector3.up);

        if (AudioManager.exists)
        {
            AudioManager.PlayUIClip(clickAudio, 1f);
        }

        glowEffect.SetActive(false);
        clickEffect.Trigger();

        StartCoroutine(OnClickComplete());
    }

    /// <summary>
    /// Unlike a click, this changes neither isOpened nor clickEnabled, raises no engramOpened
    /// event, plays no click audio and uses no delay.
    /// </summary>
    private void AutoOpenEngram()
    {
        mesh.SetActive(false);
        transform.LookAt(Camera.main.transform, Vector3.up);

        glowEffect.SetActive(false);
        clickEffect.Trigger();

        StartCoroutine(OnClickComplete(0));
    }

    /// <summary>
    /// For example, a click at time 0 with the default 1 s delay raises the event at 1 s and
    /// deactivates the orb at 6 s.
    /// </summary>
    public IEnumerator OnClickComplete(float delay = 1f)
    {
        yield return new WaitForSeconds(delay);

        if (engramClickedEvent != null)
        {
            engramClickedEvent(m_itemData);
        }

        yield return new WaitForSeconds(5f);

        clickEffect.Disable();

        gameObject.SetActive(false);
    }

    public void InPlace()
    {
        if (trigger != null)
        {
            trigger.SetActive(true);
        }

        SetFXObjectActive(true);

        if (autoOpen)
        {
            AutoOpenEngram();
        }
    }

    void SetFXObjectActive(bool active)
    {
        if (completeFX != null)
        {
            completeFX.transform.LookAt(Camera.main.transform);
            completeFX.SetActive(active);
        }
    }

    public static void InvokeEngramClickedEvent(Backend.Model.LootCrateItemModel item)
    {
        // The event is only raised when UIManager.isTestMode is true.
        if (!UIManager.isTestMode)
        {
            return;
        }

        if (engramClickedEvent != null)
        {
            engramClickedEvent(item);
        }
    }
}
