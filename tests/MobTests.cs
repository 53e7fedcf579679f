/*
 * Mob behaviour is checked in the Game scene on a flat floor, with a mob from the base class's
 * MobInFront placed ahead of the player and then tuned for each case. Each test moves the scene on
 * a frame at a time and polls the mob, the player's health or the target until the awaited state
 * appears, within a frame cap. The checks cover chasing and stopping, wandering, target choice,
 * death and respawn, gun drops, and the fixed weapon tables.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MobTests : SceneTest
{
    /// <summary>
    /// Looked up again on each read, so it always returns the current player's HealthController.
    /// </summary>
    HealthController Health { get { return Get<HealthController>("Player"); } }

    [Fact]
    public void MobChasesThenStopsAndShootsForHalfDamage()
    {
        StartPlayer();
        Mob mob = MobInFront(20);
        // MobInFront sets both radii to zero so the mob stands still; giving them back makes the
        // mob, 20 units ahead, aggro at once and stop at 15.
        mob.AggroRadius = 25;
        mob.AttackDistance = 15;
        mob.SetWeapon(Weapon.AK47);
        Run("frames 20");
        Assert.True(mob.transform.position.z < Player.position.z + 19.5f);
        // Up to 150 frames, ending early once the mob is within 15 units of the player.
        for (int i = 0; i < 150 && mob.transform.position.z > Player.position.z + 15; i++) Run("frames 1");
        Run("frames 10");
        // Ten frames later it must still be 3 to 15 units away, so it stopped rather than walking
        // into the player.
        Assert.InRange(mob.transform.position.z - Player.position.z, 3, 15);
        for (int i = 0; i < 300 && Health.Health == 100; i++) Run("frames 1");
        Assert.True(Health.Health < 100);
        // Damage must come in whole steps of 7.5, half of the AK47's 15 in the mob table: one hit
        // leaves 92.5, and 7.5 % 7.5 is 0.
        Assert.Equal(0, (100 - Health.Health) % 7.5f);
    }

    [Fact]
    public void MobWandersWithoutATarget()
    {
        StartPlayer();
        Mob mob = MobInFront(10);
        Run("frames 1");
        // Cleared after one frame, so any target picked on the first frame is dropped.
        mob.Target = null;
        Vector3 start = mob.transform.position;
        Run("frames 100");
        Assert.True(Vector3.Distance(start, mob.transform.position) > 1);
    }

    [Fact]
    public void NearestLivingMobIsTargetedElseThePlayer()
    {
        StartPlayer();
        Mob mob = MobInFront(10);
        // Mob 2 placed 2 units beside Mob 1, nearer than the player 10 units away.
        Mobs[1].SetActive(true);
        Mobs[1].transform.position = mob.transform.position + new Vector3(2, 0, 0);
        Run("send \"Mob 1\" FindTarget");
        Assert.Equal(Mobs[1].transform, mob.Target);
        // Once Mob 2 counts as dead, FindTarget must pass over it and fall back to the player.
        Mobs[1].GetComponent<Mob>().Dead = true;
        Run("send \"Mob 1\" FindTarget");
        Assert.Equal(Player, mob.Target);
    }

    [Fact]
    public void PlayerKillRewardsThenTheMobRespawnsLeavingItsGun()
    {
        StartPlayer();
        Mob mob = MobInFront();
        // With 10 health, a short burst from the player kills it.
        mob.Health = 10;
        Weapon weapon = mob.SelectedWeapon;
        Run("mouse 0 down", "frames 10", "mouse 0 up", "frames 1");
        Assert.True(mob.Dead);
        Assert.False(mob.GetComponent<Collider>().enabled);
        Assert.Equal(1, Get<PlayerController>("Player").Kills);
        Assert.StartsWith("You killed an enemy!", Get<UILabel>("HUD Message").text);
        Assert.True(Inventory.NumBlocks >= 5);

        // A dead mob still takes damage; the check pins its health at -5 after 50 more.
        mob.TakeDamage(50);
        Assert.Equal(-5, mob.Health);
        // Still dead after 180 frames; within 40 more it must come back at full health near its
        // team's spawn point.
        Run("frames 180");
        Assert.True(mob.Dead);
        for (int i = 0; i < 40 && mob.Dead; i++) Run("frames 1");
        Assert.False(mob.Dead);
        Assert.Equal(100, mob.Health);
        Vector3 spawn = World.Cache.GetSpawnPoint(mob.MyTeam);
        // Compared to one decimal place.
        Assert.Equal(spawn.x, mob.transform.position.x, 1);
        // The drop left at the death point holds the weapon the mob had before it died.
        Assert.Equal(weapon, GameObject.Find("Gun Drop(Clone)").GetComponent<GunDrop>().SelectedWeapon);
    }

    [Fact]
    public void WalkingOntoAGunDropTakesItsWeapon()
    {
        StartPlayer();
        // A drop made from the mob's own prefab, 3 units ahead of the player.
        GameObject drop = (GameObject)Object.Instantiate(Mobs[0].GetComponent<Mob>().GunDropPrefab, Player.position + new Vector3(0, 0, 3), Quaternion.identity);
        drop.GetComponent<GunDrop>().SetWeapon(Weapon.Shotgun);
        Run("frames 5");
        // Within 5 frames the drop shows a model of its weapon under WeaponsObject.
        Assert.Equal("Shotgun(Clone)", drop.transform.FindChild("WeaponsObject").GetChild(0).gameObject.name);
        // Walking onto it must hand over the Shotgun with 8 rounds and remove the drop.
        Run("key W down", "frames 30");
        Assert.Equal(Weapon.Shotgun, Weapons.SelectedWeapon);
        Assert.Equal(8, Weapons.Ammo);
        Assert.Null(GameObject.Find("Gun Drop(Clone)"));
    }

    [Fact]
    public void MobWeaponTables()
    {
        // Each row pins one table for the listed weapons, in order, such as a range of 32 for
        // None.
        Assert.Equal(new[] { 15f, 15f, 35f, 55f, 25f }, new[] { Weapon.M16, Weapon.AK47, Weapon.Shotgun, Weapon.SniperRifle, Weapon.Rifle }.Select(WeaponsManager.GetWeaponDamageAgainstMob));
        Assert.Equal(new[] { 350f, 750f, 1250f, 1000f }, new[] { Weapon.AK47, Weapon.Shotgun, Weapon.SniperRifle, Weapon.Rifle }.Select(WeaponsManager.GetWeaponSpeed));
        Assert.Equal(new[] { 75f, 25f, 125f, 100f, 32f }, new[] { Weapon.M16, Weapon.Shotgun, Weapon.SniperRifle, Weapon.Rifle, Weapon.None }.Select(WeaponsManager.GetWeaponRange));
    }
}
