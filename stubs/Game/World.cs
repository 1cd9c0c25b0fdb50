// Stand-in for the game's level content: builds the local player, enemies, physics objects, traps
// and explosive objects as plain object trees, where the game would load its prefabs.
using UnityEngine;

public static class StandInWorld
{
    public static PlayerAvatar SpawnPlayer(string name)
    {
        var player = new GameObject("Player", typeof(PlayerAvatar), typeof(PlayerHealth), typeof(PlayerTumble));
        PlayerAvatar avatar = player.GetComponent<PlayerAvatar>();
        avatar.playerName = name;
        return avatar;
    }

    /// <summary>
    /// An enemy: EnemyParent, a body that hits a tumbling player, and a HurtCollider child.
    /// </summary>
    public static EnemyParent SpawnEnemy(string enemyName, Vector3 position)
    {
        var enemy = new GameObject("Enemy - " + enemyName, typeof(EnemyParent));
        enemy.transform.position = position;
        var parent = enemy.GetComponent<EnemyParent>();
        parent.enemyName = enemyName;
        var body = new GameObject("Enemy Rigidbody", typeof(PhysGrabObjectImpactDetector));
        body.transform.SetParent(enemy.transform, false);
        var hurt = new GameObject("Hurt Collider", typeof(HurtCollider));
        hurt.transform.SetParent(body.transform, false);
        return parent;
    }

    /// <summary>
    /// A physics object; a harmful one has a HurtCollider child, an explosive one can explode.
    /// </summary>
    public static PhysGrabObject SpawnPhysObject(string name, Vector3 position, bool harmful = false, bool explosive = false)
    {
        var item = new GameObject(name, typeof(PhysGrabObject), typeof(PhysGrabObjectImpactDetector));
        item.transform.position = position;
        if (harmful)
        {
            new GameObject("Hurt Collider", typeof(HurtCollider)).transform.SetParent(item.transform, false);
        }

        if (explosive)
        {
            item.AddComponent<ParticleScriptExplosion>();
        }

        return item.GetComponent<PhysGrabObject>();
    }

    /// <summary>
    /// A HurtCollider of the level itself, with no enemy or object above it.
    /// </summary>
    public static HurtCollider SpawnTrap(Vector3 position)
    {
        var trap = new GameObject("Spike Trap", typeof(HurtCollider));
        trap.transform.position = position;
        return trap.GetComponent<HurtCollider>();
    }
}
