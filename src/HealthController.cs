/*
 * Tracks a health value that starts at MaxHealth, falls through TakeDamage, rises through
 * RegenHealthPercent, and records when death happens.
 */
using UnityEngine;

public class HealthController : MonoBehaviour
{

	public bool Dead = false;

	public float MaxHealth = 100f;

	float health;

	public System.DateTime TimeOfDeath = System.DateTime.Now;

	public float Health {
		get { return (health);}
		set { health = value;}
	}

	public float TotalHealth
	{
		get { float total = this.MaxHealth; return total;}
	}

	void Start () {
		Health = MaxHealth;
	}

	
	void Update ()
	{


	
	}

	public void RegenHealthPercent (int percent)
	{
		if (percent > 100)
			percent = 100;
		// The percent is of the maximum, e.g. 25 with a maximum of 100 adds 25; the result is then
		// capped at the maximum.
		Health += ( TotalHealth / 100 ) * percent;
					
		if (Health > TotalHealth) {
			Health = TotalHealth;
		}
	}
	
	public void TakeDamage (float amount)
	{
		// Health is clamped at zero once it reaches or falls below it.
		health -= amount;
		
		if (health <= 0)
		{
			health = 0;
			Dead = true;
			TimeOfDeath = System.DateTime.Now;
		}
	}
	
	public void Die ()
	{
		Dead = true;
		TimeOfDeath = System.DateTime.Now;

		// Shows an ad on about one death in three, since Random.Range(0, 3) returns 0, 1 or 2.
		if (Random.Range(0,3) == 0)
		{
			GameObject.Find("Ad Manager").GetComponent<CallUnityAds>().ShowAd();
		}
	}

}
