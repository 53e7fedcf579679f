/*
 * Holds the player's DIGGING flag on while any touch, in any phase, rests on this button, clearing
 * it first each frame when touch input is enabled.
 */
using UnityEngine;

public class ButtonShoot : MonoBehaviour {
	
	private PlayerController playerController;
	
	void Start()
	{
		playerController = GameObject.Find("Player").GetComponent<PlayerController>();
	}
	
	void Update ()
	{	
	
		if (playerController.useTouch)
		{
			playerController.DIGGING = false;
		}
		
		if( Input.touchCount > 0 ) {
			foreach( Touch touch in Input.touches ) {
				if((GetComponent<GUITexture>() as GUIElement).HitTest(touch.position) ){
					playerController.DIGGING = true;
				}
			}
		}
	}
}
