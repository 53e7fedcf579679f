/*
 * Toggles the player's iron sights for each touch that begins over this object's GUITexture;
 * holding the touch does not toggle again.
 */
using UnityEngine;

public class ButtonScope : MonoBehaviour {
	
	private PlayerController playerController;
	
	void Start()
	{
		playerController = GameObject.Find("Player").GetComponent<PlayerController>();
	}
	
	void Update ()
	{	
		if( Input.touchCount > 0 ) {
			foreach( Touch touch in Input.touches ) {
				if(touch.phase == TouchPhase.Began && (GetComponent<GUITexture>() as GUIElement).HitTest(touch.position) ){
					playerController.ToggleIronSights();
				}
			}
		}
	}
}
