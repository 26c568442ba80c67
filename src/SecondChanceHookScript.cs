/*
 * On contact, drops the hook and grants a second chance.
 */
using UnityEngine;

public class SecondChanceHookScript : HookScript {
	protected override void onPlayerCollide(PlayerController player) {
		detachIfDestination (player);
		deactivate ();
		player.addSecondChance ();
	}
}
