/*
 * Each frame shows the player's ammo as "Ammo/TotalAmmo", and asks the player's WeaponsManager to
 * reload when R is pressed or this widget is clicked; Start needs an object named Player.
 */
using UnityEngine;

public class AmmoDisplay : MonoBehaviour {
    private UILabel label;
    private WeaponsManager weaponsManager;

    // Use this for initialization
    void Start() {
        weaponsManager = GameObject.Find("Player").GetComponent<WeaponsManager>();
        label = transform.FindChild("Label").gameObject.GetComponent<UILabel>();
    }

    // Update is called once per frame
    void Update() {
        label.text = string.Format("{0}/{1}", weaponsManager.Ammo, weaponsManager.TotalAmmo);
        if (Input.GetKeyDown(KeyCode.R)) {
            Reload();
        }
    }

    void OnClick() {
        Reload();
    }

    void Reload() {
        weaponsManager.Reload();
    }
}
