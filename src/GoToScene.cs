/*
 * A click shows the "Please Wait" label if such an object exists, then loads the scene named in
 * Scene.
 */
using UnityEngine;

public class GoToScene : MonoBehaviour {

    public string Scene;
    
    void OnClick() {
        if (GameObject.Find("Please Wait")) {
            GameObject.Find("Please Wait").GetComponent<UILabel>().enabled = true;
        }
        Application.LoadLevel(Scene);
    }
}
