/*
 * Shows another player driven by network updates. Outside code writes TargetPosition and
 * TargetRotation, and Update eases the body toward them while playing or resetting the walk
 * animation. Damage is not applied locally: it is queued as a DamagePlayer packet on
 * NetworkManager, whose lookup in Start must happen before TakeDamage runs. Die sets Dead, which
 * stops movement and ignores further hits and shots until Respawn clears it.
 */
using UnityEngine;
using System;

public class RemotePlayer : MonoBehaviour
{
	public string PlayerName;
	public int Handle;
	public GameObject Model;
	AABBController controller;
	public Transform BoundingBoxes;
	public GameObject WeaponsObject;
	public Team Team;

	private NetworkManager networkManager;

	// Animation stuff
	public float MoveSpeed = 8;
	public float RotateSpeed = 5;
	public Vector3 TargetPosition = Vector3.zero;
	public Quaternion TargetRotation = Quaternion.identity;
	public Weapon SelectedWeapon = Weapon.None;

	public bool Dead;

	void Start()
	{
		networkManager = GameObject.Find( "Network Manager" ).GetComponent<NetworkManager>();
	}

	// Update is called once per frame
	void Update()
	{
		if( Dead )
		{
			return;
		}

		// Round Y down to its integer portion
		TargetPosition = new Vector3( TargetPosition.x, Mathf.Floor( TargetPosition.y ), TargetPosition.z );

		// Move closer to the destination
		float distance = Vector3.Distance( transform.position, TargetPosition );

		// Beyond 10 units the body snaps to the target. Between 1 and 10 it eases horizontally at
		// its current height, then vertically, at twice the rate when rising. Example: with
		// MoveSpeed 8 and a 0.02 s frame, the horizontal blend factor is 0.16 and the rising one
		// 0.32. Within 1 unit it stops moving.
		if( distance > 10 )
		{
			transform.position = TargetPosition;
		}
		else if( distance > 1 )
		{
			transform.position = Vector3.Lerp( transform.position, new Vector3( TargetPosition.x, transform.position.y, TargetPosition.z ), Time.deltaTime * MoveSpeed );

			// Vertical movement - move up faster than down
			if( TargetPosition.y > transform.position.y )
			{
				transform.position = Vector3.Lerp( transform.position, new Vector3( transform.position.x, TargetPosition.y, transform.position.z ), Time.deltaTime * MoveSpeed * 2 );
			}
			else if( TargetPosition.y < transform.position.y )
			{
				transform.position = Vector3.Lerp( transform.position, new Vector3( transform.position.x, TargetPosition.y, transform.position.z ), Time.deltaTime * MoveSpeed );
			}

			Model.GetComponent<Animation>().Play( "walk" );
		}
		else
		{
			// Sample but don't play the walking animation so the legs return to their rest position
			Model.GetComponent<Animation>()[ "walk" ].clip.SampleAnimation( Model, 0 );
			Model.GetComponent<Animation>().Stop( "walk" );
		}

		// Drops pitch and roll so only the heading turns the model.
		TargetRotation = Quaternion.Euler( 0, TargetRotation.eulerAngles.y, 0 );

		if( transform.rotation != TargetRotation )
		{
			// The rotation is applied to Model, not to this object's transform.
			Model.transform.rotation = TargetRotation;
		}
	}

	/// <summary>
	/// Replaces the weapon model under WeaponsObject with the prefab loaded from Resources at Gun
	/// Models/ plus the weapon's enum name. The new model is placed at the holder's position with
	/// identity rotation.
	/// </summary>
	public void SetWeapon( Weapon weapon )
	{
		SelectedWeapon = weapon;

		for( int i = 0; i < WeaponsObject.transform.childCount; i++ )
		{
			GameObject.Destroy( WeaponsObject.transform.GetChild( i ).gameObject );
		}

		GameObject weaponModel = (GameObject)Resources.Load( "Gun Models/" + weapon.ToString() );
		GameObject newWeaponModel = (GameObject)Instantiate( weaponModel, WeaponsObject.transform.position, Quaternion.identity );
		newWeaponModel.transform.parent = WeaponsObject.transform;
		newWeaponModel.transform.rotation = Quaternion.identity;
	}

	public void TakeDamage( float amount )
	{
		if( Dead )
		{
			return;
		}

		Model.GetComponent<Animation>().Play( "hit" );

		// Apply damage to server-side entity
		var packet = String.Format(
			"{0};{1};",
			Handle,
			amount
			);

		// The body is Handle and amount, each followed by a semicolon; handle 3 and 25 damage give
		// 3;25;.
		networkManager.ResponseQueue.Enqueue( new Response( PacketID.DamagePlayer, packet ) );
	}

	public void Shoot()
	{
		if( Dead )
		{
			return;
		}

		Model.GetComponent<Animation>()[ "fire" ].wrapMode = WrapMode.Once;
		Model.GetComponent<Animation>().Play( "fire" );

		// Expects the weapon model created by SetWeapon as the first child, carrying an
		// AudioSource.
		AudioSource sound = WeaponsObject.transform.GetChild( 0 ).GetComponent<AudioSource>();
		sound.Play();
	}

	public void Die()
	{
		Dead = true;
		Model.GetComponent<Animation>().Play( "die" );
	}

	public void Respawn( Vector3 newPos )
	{
		Dead = false;

		// Sample the start of the death animation to reset the pose
		Model.GetComponent<Animation>()[ "die" ].clip.SampleAnimation( Model, 0 );
		transform.position = newPos;
	}
}
