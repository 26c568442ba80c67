using UnityEngine;

public class SecondChanceHookScript : HookScript {
	protected override void onPlayerCollide(PlayerController player) {
		// Calls player.GetComponent on the player itself, which returns the same PlayerController.
		detachIfDestination (player.GetComponent<PlayerController> ());
		deactivate ();
		player.addSecondChance ();
	}
}
