using UnityEngine;
using System;

/// <summary>
/// The local player: reads the keys and mouse (or the touch buttons when useTouch is set) into the
/// AABBController, keeps the camera at the eye, and fires, digs and builds along the look ray.
/// </summary>
public class PlayerController : MonoBehaviour
{
	public bool useTouch = false;
	public bool DIGGING = false;
	public int Kills;

	public float LookSpeed = 1f;
	public float EyeHeight = 0.8f;
	public int BuildDistance = 5;
	public float FieldOfView = 60f;

	AABBController controller;
	WeaponsManager weaponsManager;
	Inventory inventory;
	HealthController healthController;
	NetworkManager networkManager;
	World world;

	bool ironSights;
	DateTime lastShot = DateTime.Now;

	// The block being dug and the damage it has taken.
	Vector3 digCell;
	float digDamage;

	void Start()
	{
		controller = GetComponent<AABBController>();
		weaponsManager = GetComponent<WeaponsManager>();
		inventory = GetComponent<Inventory>();
		healthController = GetComponent<HealthController>();
		networkManager = GameObject.Find("Network Manager").GetComponent<NetworkManager>();
		world = GameObject.Find("World").GetComponent<World>();
	}

	void Update()
	{
		if (!useTouch)
		{
			controller.MOVING_FORWARDS = Input.GetKey(KeyCode.W);
			controller.MOVING_BACKWARDS = Input.GetKey(KeyCode.S);
			controller.MOVING_LEFT = Input.GetKey(KeyCode.A);
			controller.MOVING_RIGHT = Input.GetKey(KeyCode.D);

			if (Input.GetKeyDown(KeyCode.Space))
				controller.Jump();

			controller.XRot += Input.GetAxis("Mouse X") * LookSpeed;
			controller.YRot += Input.GetAxis("Mouse Y") * LookSpeed;

			DIGGING = Input.GetMouseButton(0);

			if (Input.GetMouseButtonDown(1))
				Build();

			if (Input.GetKeyDown(KeyCode.B))
				UIManager.ToggleBlockPicker();
		}

		Camera.main.transform.position = transform.position + new Vector3(0, EyeHeight, 0);
		Camera.main.transform.rotation = Quaternion.Euler(-controller.YRot, controller.XRot, 0);

		if (DIGGING)
			Fire();
	}

	Ray GetLookRay()
	{
		return new Ray(Camera.main.transform.position, Camera.main.transform.forward);
	}

	/// <summary>
	/// One shot at the weapon's rate: a mob or remote player whose box holds a cell on the ray takes
	/// the damage, else the first block on it is dug.
	/// </summary>
	void Fire()
	{
		Weapon weapon = weaponsManager.SelectedWeapon;

		if (weaponsManager.IsGunDown || healthController.Dead)
			return;

		if ((DateTime.Now - lastShot).TotalMilliseconds < WeaponsManager.GetWeaponSpeed(weapon))
			return;

		if (weaponsManager.Ammo <= 0)
		{
			UIManager.ReloadPrompt.SetActive(true);
			return;
		}

		lastShot = DateTime.Now;
		weaponsManager.Ammo--;
		weaponsManager.PlayAudio(true);

		foreach (Vector3 v in world.GetCellsOnRay(GetLookRay(), (int)WeaponsManager.GetWeaponRange(weapon)))
		{
			Vector3 centre = v + new Vector3(0.5f, 0.5f, 0.5f);

			foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
			{
				if (enemy.GetComponent<Collider>().enabled && GetBoundingBox(enemy.transform).Contains(centre))
				{
					Mob mob = enemy.GetComponent<Mob>();
					mob.LastShotPlayer = true;
					mob.TakeDamage(WeaponsManager.GetWeaponDamageAgainstMob(weapon));
					return;
				}
			}

			foreach (RemotePlayer remotePlayer in networkManager.Players.Values)
			{
				if (!remotePlayer.Dead && GetBoundingBox(remotePlayer.transform).Contains(centre))
				{
					remotePlayer.TakeDamage(WeaponsManager.GetWeaponDamageAgainstMob(weapon));
					return;
				}
			}

			BlockType block = (BlockType)world.GetBlock(v);

			if (block != BlockType.None)
			{
				if (v != digCell)
				{
					digCell = v;
					digDamage = 0;
				}

				digDamage += WeaponsManager.GetWeaponDamageAgainstBlock(weapon, block);

				if (digDamage >= Inventory.GetBlockHP(block))
				{
					digDamage = 0;
					world.SetBlock(v, (byte)BlockType.None);
					inventory.AddBlock(block);
				}
				return;
			}
		}
	}

	// The body of a mob or remote player: a cell wide, two high, standing on its feet cell.
	BoundingBox GetBoundingBox(Transform body)
	{
		return new BoundingBox(body.position + new Vector3(-0.5f, -0.5f, -0.5f), body.position + new Vector3(0.5f, 1.5f, 0.5f));
	}

	/// <summary>
	/// Puts the current block in the empty cell before the first solid cell looked at; a Bench or a
	/// Furnace looked at opens the crafting screen instead.
	/// </summary>
	public void Build()
	{
		Vector3 emptyCell = Vector3.zero;
		bool foundEmpty = false;

		foreach (Vector3 v in world.GetCellsOnRay(GetLookRay(), BuildDistance))
		{
			BlockType block = (BlockType)world.GetBlock(v);

			if (block == BlockType.Bench || block == BlockType.Furnace)
			{
				UIManager.CraftingScreen.SetActive(true);
				UIManager.InventoryScreen.SetActive(true);
				UIManager.CraftingScreen.GetComponent<CraftingScreen>().Mode = block == BlockType.Bench ? CraftingMode.Craft : CraftingMode.Furnace;
				return;
			}

			if (block != BlockType.None)
			{
				if (foundEmpty && Inventory.CanBePlaced(inventory.CurrentBlock) && inventory.ConsumeBlock())
					world.SetBlock(emptyCell, (byte)inventory.CurrentBlock);
				return;
			}

			emptyCell = v;
			foundEmpty = true;
		}
	}

	public void ToggleIronSights()
	{
		ironSights = !ironSights;
		Camera.main.fieldOfView = ironSights ? FieldOfView / GetComponent<WeaponsManager>().GetWeaponZoom() : FieldOfView;
	}

	// Called by WeaponsManager, perhaps before this Start.
	public void ToggleIronSightsOff()
	{
		ironSights = false;
		Camera.main.fieldOfView = FieldOfView;
	}
}
