/*
 * Shows a label for about three seconds: ShowMessage sets the text and stamps the time, Update
 * hides the label once more than 3000 ms have passed, and HideMessage hides it at once.
 */
using UnityEngine;

public class HUDMessage : MonoBehaviour {
    private UILabel label;
    private System.DateTime lastMessage = System.DateTime.Now;

    // Use this for initialization
    void Start() {
        label = GetComponent<UILabel>();
        label.enabled = false;
    }

    // Update is called once per frame
    void Update() {
        if (label.enabled) {
            if ((System.DateTime.Now - lastMessage).TotalMilliseconds > 3000) {
                label.enabled = false;
            }
        }
    }

    public void ShowMessage(string message) {
        label.text = message;
        label.enabled = true;
        lastMessage = System.DateTime.Now;
    }

    public void HideMessage() {
        label.enabled = false;
    }
}
