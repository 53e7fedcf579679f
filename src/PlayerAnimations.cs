/*
 * Exposes a Model field holding a player's model object.
 */
using UnityEngine;

public class PlayerAnimations : MonoBehaviour
{
	public GameObject Model;

	void Start()
	{
	}

	void Update()
	{
	}
}
