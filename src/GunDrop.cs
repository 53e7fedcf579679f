using UnityEngine;

//A gun left by a dead mob; the player walking onto it takes that weapon
public class GunDrop : MonoBehaviour
{
	public Weapon SelectedWeapon = Weapon.None;
	public GameObject WeaponsObject;
	public float PickUpDistance = 1.5f;

	//Keeps the weapon and shows its gun model
	public void SetWeapon(Weapon weapon)
	{
		SelectedWeapon = weapon;
		GameObject weaponPrefab = Resources.Load("Gun Models/" + weapon.ToString()) as GameObject;
		GameObject weaponObject = Instantiate(weaponPrefab, WeaponsObject.transform.position, Quaternion.identity) as GameObject;
		weaponObject.transform.parent = WeaponsObject.transform;
	}

	void Update()
	{
		GameObject player = GameObject.Find("Player");

		if (SelectedWeapon != Weapon.None && Vector3.Distance(player.transform.position, transform.position) < PickUpDistance)
		{
			player.GetComponent<WeaponsManager>().SelectWeapon(SelectedWeapon);
			Destroy(gameObject);
		}
	}
}
