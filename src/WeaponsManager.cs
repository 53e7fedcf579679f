/*
 * Holds per-weapon tuning as static switch tables: block and mob damage, range, speed, clip size,
 * recoil, zoom and automatic fire. Each instance tracks the selected weapon, its ammo and a timed
 * lowered-gun state. SelectWeapon refills ammo and shows only the matching child of WeaponsObject.
 * Reload and GunDownFor lower the model, and Update raises it again once the set milliseconds have
 * passed. Start captures the model's rest pose, which GunUp restores, and the selected block type
 * lives in a static shared by all instances.
 */
using UnityEngine;
using System;

public class WeaponsManager : MonoBehaviour
{
	private static BlockType _currentBlockType = BlockType.Air;
	public static BlockType CurrentBlockType { get { return _currentBlockType; } set { _currentBlockType = value; } }

	public Weapon SelectedWeapon = Weapon.None;
	public Transform WeaponsObject;
	public GameObject Model;

	public int Ammo;
	public int TotalAmmo;

	public bool IsGunDown;
	/// <summary>
	/// Milliseconds the gun stays lowered; 0 means no GunUp is pending.
	/// </summary>
	int gunDownLength;

	/// <summary>
	/// Start time of the current lowered period, compared against gunDownLength in Update.
	/// </summary>
	DateTime lastGunDown = DateTime.Now;

	private Quaternion startModelRot;
	private Vector3 startModelPos;

	/// <summary>
	/// Shotgun and SniperRifle do 2 to blocks; every other weapon does 1.
	/// </summary>
	public static int GetWeaponDamageAgainstBlock( Weapon weapon, BlockType blockType )
	{
		int damage = 1;

		switch( weapon )
		{
			case Weapon.Shotgun:
			case Weapon.SniperRifle:
				return 2;
		}

		return damage;
	}

	/// <summary>
	/// Rifle 25, Shotgun 35, SniperRifle 55; any other weapon 15.
	/// </summary>
	public static float GetWeaponDamageAgainstMob( Weapon weapon )
	{
		float damage = 15.0f;

		switch( weapon )
		{
			case Weapon.Rifle:
				return 25.0f;

			case Weapon.Shotgun:
				return 35.0f;

			case Weapon.SniperRifle:
				return 55.0f;
		}

		return damage;
	}

	/// <summary>
	/// Unlisted weapons get 32.
	/// </summary>
	public static float GetWeaponRange( Weapon weapon )
	{
		switch( weapon )
		{
			case Weapon.SniperRifle:
				return 125;

			case Weapon.Rifle:
				return 100;

			case Weapon.Shotgun:
				return 25;

			case Weapon.AK47:
			case Weapon.M16:
				return 75;
		}

		return 32;
	}

	/// <summary>
	/// Unlisted weapons get 750, the same as Shotgun.
	/// </summary>
	public static float GetWeaponSpeed( Weapon weapon )
	{
		switch( weapon )
		{
			case Weapon.SniperRifle:
				return 1250;

			case Weapon.Shotgun:
				return 750;

			case Weapon.Rifle:
				return 1000;

			case Weapon.AK47:
			case Weapon.M16:
				return 350;
		}

		return 750;
	}

	/// <summary>
	/// Also sets the reserve, because SelectWeapon grants six clips; 30 for AK47 and M16 gives 180.
	/// </summary>
	public static int GetWeaponClipSize( Weapon weapon )
	{
		switch( weapon )
		{
			case Weapon.AK47:
			case Weapon.M16:
				return 30;

			case Weapon.SniperRifle:
				return 10;

			case Weapon.Shotgun:
				return 8;
		}

		return 16;
	}

	public float GetWeaponRecoil()
	{
		return GetWeaponRecoil( SelectedWeapon );
	}

	public static float GetWeaponRecoil( Weapon weapon )
	{
		float recoil = 0.5f;

		switch( weapon )
		{
			case Weapon.SniperRifle:
				return 5.0f;

			case Weapon.Rifle:
				return 2.5f;

			case Weapon.Shotgun:
				return 3.5f;
		}

		return recoil;
	}

	public int GetWeaponZoom()
	{
		return GetWeaponZoom( SelectedWeapon );
	}

	public static int GetWeaponZoom( Weapon weapon )
	{
		int zoom = 2;

		switch( weapon )
		{
			case Weapon.SniperRifle:
				return 4;
		}

		return zoom;
	}

	public static Weapon GetWeaponForBlock( BlockType block )
	{
		switch( block )
		{
		}

		return Weapon.None;
	}

	public static string GetAnimationForWeapon( Weapon weapon )
	{
		switch( weapon )
		{
		}

		return "fire";
	}

	public bool IsWeaponAutomatic()
	{
		return IsWeaponAutomatic( SelectedWeapon );
	}

	public static bool IsWeaponAutomatic( Weapon weapon )
	{
		switch( weapon )
		{
			case Weapon.AK47:
			case Weapon.M16:
				return true;
		}

		return false;
	}

	void Start()
	{
		// Restores the last choice stored under SelectedWeapon. A value that casts to None falls
		// back to M16.
		Weapon prefSelectedWeapon = (Weapon)PlayerPrefs.GetInt( "SelectedWeapon" );

		if( prefSelectedWeapon == Weapon.None )
		{
			prefSelectedWeapon = Weapon.M16;
		}

		SelectWeapon( prefSelectedWeapon );

		// Captured after SelectWeapon; GunUp returns the model to this local pose.
		startModelRot = Model.transform.localRotation;
		startModelPos = Model.transform.localPosition;
	}

	void Update()
	{
		if( gunDownLength > 0 )
		{
			// Checked every frame. With gunDownLength 750, the gun comes up on the first frame
			// more than 750 ms after lowering.
			if( ( DateTime.Now - lastGunDown ).TotalMilliseconds > gunDownLength )
			{
				GunUp();
			}
		}
	}

	public void DoWeaponAnimation( Vector3 destination )
	{
		destination = new Vector3( destination.x - 0.5f, destination.y - 0.5f, destination.z - 0.5f );
	}

	public void SelectWeapon( Weapon index )
	{
		SelectedWeapon = index;

		// Each selection gives a full clip plus six more in reserve, discarding any ammo held for
		// the previous weapon.
		Ammo = GetWeaponClipSize( index );
		TotalAmmo = Ammo * 6;

		// Disable any current selections
		for( int i = 0; i < WeaponsObject.childCount; i++ )
		{
			// Every child is hidden first, so only the matching one stays visible; None leaves all
			// of them hidden.
			WeaponsObject.GetChild( i ).gameObject.SetActiveRecursively( false );
		}

		// Enable the correct selection
		ActivateWeapon( index );

		// Adjust view
		GetComponent<PlayerController>().ToggleIronSightsOff();

		// Hide reload prompt
		UIManager.ReloadPrompt.SetActive( false );
	}

	void ActivateWeapon( Weapon weapon )
	{
		if( weapon != Weapon.None )
			GetWeaponObject( weapon ).SetActiveRecursively( true );
	}

	/// <summary>
	/// Finds the child named after the weapon. Weapons without a case, None included, give null.
	/// </summary>
	GameObject GetWeaponObject( Weapon weapon )
	{
		switch( weapon )
		{
			case Weapon.AK47:
				return WeaponsObject.FindChild( "AK47" ).gameObject;

			case Weapon.M16:
				return WeaponsObject.FindChild( "M16" ).gameObject;

			case Weapon.Shotgun:
				return WeaponsObject.FindChild( "Shotgun" ).gameObject;

			case Weapon.SniperRifle:
				return WeaponsObject.FindChild( "SniperRifle" ).gameObject;

			case Weapon.Rifle:
				return WeaponsObject.FindChild( "Rifle" ).gameObject;
		}

		return null;
	}

	public void Reload()
	{
		// Ignored while lowered, so a reload cannot restart during its own 750 ms; also ignored
		// when the player is dead.
		if( IsGunDown || gameObject.GetComponent<HealthController>().Dead )
		{
			return;
		}

		int clipSize = GetWeaponClipSize( SelectedWeapon );

		// Needs a whole clip in reserve, and rounds left in the clip are discarded. Example: clip
		// 30, Ammo 5, TotalAmmo 40 gives Ammo 30 and TotalAmmo 10. With less than one clip in
		// reserve, only the prompt is hidden.
		if( TotalAmmo >= clipSize )
		{
			GameObject player = GameObject.Find( "Player" );
			player.GetComponent<PlayerController>().ToggleIronSightsOff();

			// Play sound
			AudioSource sndReload = GameObject.Find( "Sound - Reload" ).GetComponent<AudioSource>();
			sndReload.Play();

			GunDownFor( 750 );

			TotalAmmo -= clipSize;
			Ammo = clipSize;
		}

		// Hide reload prompt
		UIManager.ReloadPrompt.SetActive( false );
	}

	public void GunDownFor( int milliseconds )
	{
		// Sets the length even when already lowered. GunDown then returns early, so the new length
		// counts from the original lowering time.
		gunDownLength = milliseconds;
		GunDown();
	}

	void GunDown()
	{
		if( IsGunDown )
		{
			return;
		}

		IsGunDown = true;

		lastGunDown = DateTime.Now;

		// Reset animation to default
		Model.GetComponent<Animation>().Stop();
		StopAudio();

		// Move to down position
		Model.transform.RotateAround( Model.transform.position, Model.transform.up, -45 );
		Model.transform.RotateAround( Model.transform.position, Model.transform.forward, -10 );
		// Pulls the model 0.25 back along local z. GunUp undoes this and both rotations by
		// restoring the saved local pose.
		Model.transform.localPosition = new Vector3( Model.transform.localPosition.x, Model.transform.localPosition.y, Model.transform.localPosition.z - 0.25f );
	}

	void GunUp()
	{
		IsGunDown = false;
		gunDownLength = 0;

		// Move to inital position
		Model.transform.localRotation = startModelRot;
		Model.transform.localPosition = startModelPos;
	}

	public void SelectBlock( BlockType type )
	{
		_currentBlockType = type;
	}

	/// <summary>
	/// Starts the selected weapon's sound unless it is already playing; playAnyway restarts it
	/// regardless.
	/// </summary>
	public void PlayAudio( bool playAnyway )
	{
		if( !( GetWeaponObject( SelectedWeapon ).GetComponent<AudioSource>().isPlaying ) || playAnyway )
		{
			GetWeaponObject( SelectedWeapon ).GetComponent<AudioSource>().Play();
		}
	}

	public void StopAudio()
	{
		if( GetWeaponObject( SelectedWeapon ).GetComponent<AudioSource>().isPlaying )
		{
			GetWeaponObject( SelectedWeapon ).GetComponent<AudioSource>().Stop();
		}
	}
}
