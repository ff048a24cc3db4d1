/*
 * A story element whose child objects appear one by one. OnStarted deactivates them all. Show
 * starts one coroutine per object to activate it after its own delay. Hide deactivates them and
 * stops any pending coroutines.
 */
using System;
using UnityEngine;

public class StoryObjectDelayer : StoryElement
{
    [Serializable]
    public class DelayedObject
    {
        public GameObject element;
        public float delay;
    }

    public DelayedObject[] elements;

    Coroutine[] waiters;

    public override void OnStarted()
    {
        var amount = elements.Length;
        for (int i = 0; i < amount; i++)
        {
            elements[i].element.SetActive(false);
        }
        base.OnStarted();
    }

    public override void Show(float delay = 0)
    {
        base.Show(delay);

        if (elements != null && elements.Length > 0)
        {
            var amount = elements.Length;
            // Handles are kept so Hide can stop objects whose delay has not yet passed. Otherwise
            // they would still appear after the element was hidden.
            waiters = new Coroutine[amount];
            for (int i = 0; i < amount; i++)
            {
                waiters[i] = StartCoroutine(DelayShowElement(i));
            }
        }
    }

    System.Collections.IEnumerator DelayShowElement(int idx)
    {
        yield return new WaitForSeconds(elements[idx].delay);
        elements[idx].element.SetActive(true);
    }

    public override void Hide()
    {
        base.Hide();

        var amount = elements.Length;
        for (int i = 0; i < amount; i++)
        {
            elements[i].element.SetActive(false);
        }

        if (waiters != null)
        {
            var wamount = waiters.Length;
            for (int i = 0; i < wamount; i++)
            {
                StopCoroutine(waiters[i]);
            }

            // Clearing the array lets a later Hide skip the stopping step.
            waiters = null;
        }
    }
}
