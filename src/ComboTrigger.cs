/*
 * Awards a score event of type message, with amount 0, when a collider enters. Tag "Projectile"
 * counts as the ball and tag "Player" as the player, filtered by triggerType.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ComboTrigger : MonoBehaviour {
	public enum TriggerType { Ball, Player, Both }

	public TriggerType triggerType;
	public ScoreManager.ScoreType message;

	public bool killAfterTrigger = false;

	private void OnTriggerEnter(Collider other) {
		bool ball = other.tag == "Projectile";
		bool player = other.tag == "Player";
		bool validTrigger = false;
		switch (triggerType) {
			case TriggerType.Ball:
				validTrigger = ball;
				break;

			case TriggerType.Player:
				validTrigger = player;
				break;

			case TriggerType.Both:
				validTrigger = ball || player;
				break;
		}

		if (validTrigger) {
			ScoreManager.AddScore(message, 0);
		}
	}
}
