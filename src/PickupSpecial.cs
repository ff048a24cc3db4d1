/*
 * Adds only an empty public constructor, so it behaves exactly as Pickup.
 */
using UnityEngine;

public class PickupSpecial : Pickup {
	

	public PickupSpecial() { }
}
