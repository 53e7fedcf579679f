/*
 * Calls PlayerController.Build once for each touch that begins over this object's GUITexture, so a
 * held finger builds only once.
 */
using UnityEngine;

public class ButtonBuild : MonoBehaviour {
	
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
					playerController.Build();
				}
			}
		}
	}
}
