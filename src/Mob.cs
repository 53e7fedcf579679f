/*
 * Drives an enemy. It picks a random weapon, chases the nearest living Enemy-tagged object or the
 * player by setting its AABBController's forward flag, and fires at the target on the weapon's
 * interval while the line of cells to it holds no block. Health, death and respawn are handled
 * here: a death credited to the player adds a kill and blocks, and the next respawn drops the held
 * weapon as a GunDrop. Retargeting runs every five seconds and after each respawn, and a mob with
 * no target wanders between random waypoints.
 */
using UnityEngine;
using System;

public class Mob : MonoBehaviour
{
	AABBController controller;

	public Transform Target;
	public Transform BoundingBoxes;

	public GameObject Model;

	public float AggroRadius = 25;
	public float AttackDistance = 15;
	
	HealthController healthController;

	bool shooting;

	public string Animation_Walk = "walk";
	public string Animation_Attack = "fire";
	public string Animation_Hit = "hit";
	public string Animation_Die = "die";
	
	public string Skin = string.Empty;
	DateTime lastAttack = DateTime.Now;

	
	public Weapon SelectedWeapon = Weapon.None;
	
	public GameObject WeaponsObject;
	
	public float Health = 100;
	public DateTime TimeOfDeath = DateTime.Now;
	
	World world;

	public Team MyTeam;
	
	public bool Dead;

	Vector3 wayPoint = Vector3.zero;
	DateTime lastWaypoint = DateTime.Now;

	public GameObject GunDropPrefab;

	public bool LastShotPlayer;
	
	void Start()
	{
		System.Array allWeapons = System.Enum.GetValues(typeof(Weapon));
        System.Random random = new System.Random();
        // Any weapon enum value can be picked, including None, which is then replaced by M16.
        Weapon w = (Weapon)allWeapons.GetValue(UnityEngine.Random.Range(0,allWeapons.Length));

		Debug.Log(w);
		if (w == Weapon.None)
			w = Weapon.M16;
	
		SetWeapon(w);

		world = GameObject.Find("World").GetComponent<World>();
		healthController = gameObject.GetComponent<HealthController>();

		controller = gameObject.GetComponent<AABBController>();
		
		// Loads the skin texture from Resources/Skins and applies it to each direct child of Model
		// that has a Renderer; deeper children are not reached.
		if (Skin != string.Empty)
		{
			Texture tex = Resources.Load("Skins/" + Skin) as Texture;
			
			for (int i = 0; i < Model.transform.childCount; i++)
			{
				if (Model.transform.GetChild(i).gameObject.GetComponent<Renderer>() != null)
				{
					Model.transform.GetChild(i).gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", tex );
				}
			}
		}
		
		// The attack clip plays once per shot instead of looping.
		Model.GetComponent<Animation>()[Animation_Attack].wrapMode = WrapMode.Once;
		
		FindTarget();
		// The first respawn, after one second, moves the mob to its team's spawn point; Dead is
		// false then, so no gun is dropped.
		Invoke("Respawn",1);
		InvokeRepeating("FindTarget",5,5);
	}
	
	/// <summary>
	/// Starts with the player as the target and replaces it with any living Enemy-tagged object
	/// that is closer; a distance of exactly zero is skipped, which excludes the mob itself.
	/// </summary>
	void FindTarget()
	{
		GameObject[] mobs = GameObject.FindGameObjectsWithTag("Enemy");
        GameObject player = GameObject.Find("Player");
        
        float distance = Vector3.Distance(this.transform.position, player.transform.position);

        
		for (int i = 0; i < mobs.Length; i++)
        {
            float d = Vector3.Distance(this.transform.position, mobs[i].transform.position);
            
            if (d < distance && d != 0 && !mobs[i].GetComponent<Mob>().Dead)
            {
				player = mobs[i];
				distance = d;
            }
        }
        
        Target = player.transform;
	}
	
	void Update()
	{
		// With no target the living mob wanders, taking a new random waypoint every 1.5 s and
		// walking until within 5 units of it.
		if (Target == null && !Dead)
		{
			TimeSpan wayPointSpan = DateTime.Now - lastWaypoint;
			
			if (wayPointSpan.TotalMilliseconds > 1500)
			{
				lastWaypoint = DateTime.Now;
				GetNewWayPoint();
			}
						
			
			Vector3 lookPos = new Vector3( wayPoint.x, this.transform.position.y, wayPoint.z );
			Model.transform.LookAt(lookPos);
			BoundingBoxes.LookAt(lookPos);
			
			// A waypoint is at least 6 units off on both x and z, so a freshly chosen one is about
			// 8.5 units or more away, beyond the 5-unit stop radius.
			if (Vector3.Distance(transform.position,lookPos) > 5)
			{
				controller.MOVING_FORWARDS = true;
			}
			else
			{
				controller.MOVING_FORWARDS = false;
			}
			
			return;
		}
		
		// Dead mobs stand still and respawn 4 seconds after TimeOfDeath.
		if (Dead)
		{
			controller.MOVING_FORWARDS = false;
			
			TimeSpan timeSinceDeath = DateTime.Now - TimeOfDeath;
			
			if (timeSinceDeath.TotalMilliseconds > 4000)
			{
				Respawn();
			}
			
			return;
		}
		
		// Measured before any shot can clear Target, and used for the chase and attack decisions
		// below.
		float dist = Vector3.Distance(this.transform.position, Target.position);


		if (controller.MOVING_FORWARDS)
		{
			if (!Model.GetComponent<Animation>().isPlaying)
				Model.GetComponent<Animation>().Play(Animation_Walk);
		}
		else
		{
			Model.GetComponent<Animation>().Stop(Animation_Walk);
		}
		
		// Each time the weapon's interval in milliseconds passes, a coin flip decides whether to
		// fire, so on average every other interval produces a shot.
		if (shooting)
		{
			TimeSpan attackSpan = DateTime.Now - lastAttack;
			
			if (attackSpan.TotalMilliseconds > WeaponsManager.GetWeaponSpeed(SelectedWeapon))
			{
				lastAttack = DateTime.Now;

				if (UnityEngine.Random.Range(0,2)==0)
				{
					// A lost line of sight drops the target; FindTarget picks one again on its
					// next five-second run.
					if (CanSeeTarget() && Target != null)
					{
						try
						{
							Model.GetComponent<Animation>().Play(Animation_Attack);
							WeaponsObject.transform.GetChild(0).GetComponent<AudioSource>().Play();
						
							if (Target.gameObject.tag == "Enemy")
							{
								// A mob shot by another mob is no longer credited to the player if
								// it then dies.
								Target.gameObject.GetComponent<Mob>().LastShotPlayer = false;
								
								if (Target.gameObject.GetComponent<Mob>().Dead)
								{
									Target = null;
								}
							}
						
							float damage = WeaponsManager.GetWeaponDamageAgainstMob(SelectedWeapon);

						
							if (Target != null)
							{
								// Mobs deal half damage to the player, e.g. a weapon dealing 20 to
								// mobs deals 10 to the player.
								if (Target.gameObject.tag == "Player")
									damage *= 0.5f;
							
								// SendMessage reaches whichever TakeDamage the target's components
								// define, such as Mob's or HealthController's.
								Target.SendMessage("TakeDamage",damage);
							}
						}
						catch (Exception exc)
						{
							Debug.Log(exc);
						}
					}
					else
					{
						Target = null;
					}
				}
			}
		}
		else
		{
			if (Model.GetComponent<Animation>().IsPlaying(Animation_Attack))
				Model.GetComponent<Animation>().Stop(Animation_Attack);
		}
		
		if (Target != null)
		{
			
			BoundingBoxes.LookAt(new Vector3(Target.position.x,BoundingBoxes.transform.position.y,Target.position.z));
			Model.transform.LookAt(new Vector3(Target.position.x,Model.transform.position.y,Target.position.z));
			
			// The mob closes in when between 3 units and AggroRadius away; nearer than 3, or
			// beyond AggroRadius, it stops.
			if (dist > 3 && dist <= AggroRadius)
			{
				if (!Model.activeSelf)
				{
					Model.SetActive(true);
				}
				
				controller.MOVING_FORWARDS = true;
			}
			else
			{
				controller.MOVING_FORWARDS = false;
			}
			
			// Within AttackDistance and in sight, the mob halts and shoots, overriding the chase
			// flag set just above.
			if (dist < AttackDistance)
			{
				if (CanSeeTarget())
				{
					controller.MOVING_FORWARDS = false;
					shooting = true;
					
				}
				else
				{
					shooting = false;
				}
		
			}
			else
			{
				shooting = false;
			}
		}
		else
		{
			controller.MOVING_FORWARDS = false;
		}
	}
	
	/// <summary>
	/// Picks a point 6 to 9 units away on x and on z, each with a random sign, since the int form
	/// of Random.Range excludes its upper bound; the point is built from localPosition, not world
	/// position.
	/// </summary>
	void GetNewWayPoint()
	{
		int sign = UnityEngine.Random.Range(0,2) == 0 ? 1 : -1;
		int x = UnityEngine.Random.Range(6, 10) * sign;

		int sign2 = UnityEngine.Random.Range(0,2) == 0 ? 1 : -1;
		int z = UnityEngine.Random.Range(6, 10) * sign2;
		
		wayPoint = new Vector3(transform.localPosition.x + x,transform.localPosition.y,transform.localPosition.z + z);
	}

	/// <summary>
	/// Steps through the cells between the mob and the target, up to the distance truncated to
	/// whole units; any solid cell blocks sight.
	/// </summary>
	public bool CanSeeTarget()
	{	
		Vector3 originpos = transform.position;	
		Vector3 direction = Target.transform.position - transform.position;
		Ray ray = new Ray( originpos, direction.normalized );	
		
		float range = WeaponsManager.GetWeaponRange(SelectedWeapon);
		
		foreach( Vector3 v in world.GetCellsOnRay(ray,(int)Vector3.Distance(transform.position,Target.position)) )
		{
			BlockType block = (BlockType)world.GetBlock( v );
			if( block != BlockType.None )
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Ignored once dead; otherwise plays the hit clip and calls Die when Health reaches zero or
	/// below.
	/// </summary>
	public void TakeDamage(float amount)
	{
		if (Dead)
			return;
			
		Model.GetComponent<Animation>().Play(Animation_Hit);
		Health -= amount;
		
		if (Health <= 0)
		{
			Die();
		}
	}
	
	void Die()
	{
		Dead = true;
		
		TimeOfDeath = DateTime.Now;
		
		Model.GetComponent<Animation>().Play(Animation_Die);

		GetComponent<Collider>().enabled = false;



		// The reward applies only when the last hit came from the player.
		if (LastShotPlayer)
		{
			PlayerController playerController = GameObject.Find("Player").GetComponent<PlayerController>();
			playerController.Kills++;
			
			GameObject.Find("HUD Message").GetComponent<HUDMessage>().ShowMessage("You killed an enemy!\n(Total kills: " + playerController.Kills + ")");
			
			Inventory inv = GameObject.Find("Player").GetComponent<Inventory>();
			
			// Blocks are granted only while the stock is below MAX_BLOCKS minus BLOCK_REWARD, so
			// the total never passes MAX_BLOCKS.
			if (inv.NumBlocks < Inventory.MAX_BLOCKS - Inventory.BLOCK_REWARD)
			{
				inv.NumBlocks += Inventory.BLOCK_REWARD;
			}
		}
	}
	
	
	/// <summary>
	/// Replaces every child of WeaponsObject with a new instance of Resources/Gun Models/&lt;weapon
	/// name&gt;; Destroy takes effect after the frame, so the loop still visits each old child.
	/// </summary>
	public void SetWeapon(Weapon weapon)
	{
			SelectedWeapon = weapon;
	
		for (int i = 0; i < WeaponsObject.transform.childCount; i++)
		{
	        Destroy( WeaponsObject.transform.GetChild(i).gameObject );
	    }
	    
	    GameObject weaponPrefab = Resources.Load("Gun Models/" + weapon.ToString()) as GameObject;
	    
	    
	    GameObject weaponObject = Instantiate(weaponPrefab, WeaponsObject.transform.position, Quaternion.identity) as GameObject;
	    weaponObject.transform.parent = WeaponsObject.transform;
	}

	/// <summary>
	/// On a dead mob this first drops a GunDrop carrying the current weapon. It then resets Health
	/// to 100, poses the model at the first frame of the die clip, re-enables the collider and
	/// moves the mob one unit above its team's spawn point.
	/// </summary>
	void Respawn()
	{
		if (Dead) {
			GameObject newPackItem = Instantiate (GunDropPrefab, transform.position, Quaternion.identity) as GameObject;
			newPackItem.GetComponent<GunDrop> ().SetWeapon (SelectedWeapon);
		}
		Health = 100;
		Dead = false;
		
		Model.GetComponent<Animation>()[Animation_Die].clip.SampleAnimation(Model, 0.0f);
		
		GetComponent<Collider>().enabled = true;
		
        Vector3 spawnPoint = world.Cache.GetSpawnPoint(MyTeam);
        transform.position = new Vector3(spawnPoint.x, spawnPoint.y + 1, spawnPoint.z);

		
		FindTarget();
	}
}
