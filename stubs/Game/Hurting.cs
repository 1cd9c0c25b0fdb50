// Stand-in for what hurts the player in the game: HurtCollider (hurts a player it touches), enemies
// (EnemyParent), physics objects (PhysGrabObject) and their impacts on a tumbling player, and
// explosions (ParticleScriptExplosion).
using UnityEngine;

public class HurtCollider : MonoBehaviour
{
    public int playerDamage = 10;
    public float radius = 1f;
    public float playerDamageCooldown = 1f;

    private float _cooldown;

    private void Update()
    {
        _cooldown -= Time.deltaTime;
        PlayerAvatar player = PlayerAvatar.instance;
        if (_cooldown <= 0f && player != null && !player.deadSet && Vector3.Distance(player.transform.position, transform.position) <= radius)
        {
            PlayerHurt(player);
        }
    }

    private void PlayerHurt(PlayerAvatar player)
    {
        _cooldown = playerDamageCooldown;
        player.playerHealth.Hurt(playerDamage, true);
    }
}

/// <summary>
/// An enemy spawned despawned stays hidden for a while before it appears.
/// </summary>
public class EnemyParent : MonoBehaviour
{
    public string enemyName;
    public GameObject EnableObject;

    private float _despawnedTimer;

    public bool Spawned => EnableObject == null || EnableObject.activeSelf;

    public void Despawn(float time)
    {
        _despawnedTimer = time;
        EnableObject?.SetActive(false);
    }

    private void Update()
    {
        if (_despawnedTimer > 0f && (_despawnedTimer -= Time.deltaTime) <= 0f)
        {
            EnableObject?.SetActive(true);
        }
    }
}

public class PhysGrabObject : MonoBehaviour
{
    public Rigidbody rb;
    public PhysGrabObjectImpactDetector impactDetector;
    public bool isEnemy;
    public float grabDisableTimer;

    private void Update()
    {
        grabDisableTimer -= Time.deltaTime;
    }

    public void DestroyPhysGrabObject()
    {
        Destroy(gameObject);
    }
}

/// <summary>
/// An enemy's or object's body: within its radius it hits a tumbling player, setting the tumble's
/// impact hurt, and a standing one too when it has a player damage.
/// </summary>
public class PhysGrabObjectImpactDetector : MonoBehaviour
{
    public int playerTumbleDamage = 10;
    public int playerHurtDamage;
    public float radius = 3f;

    private float _cooldown;

    /// <summary>
    /// A valuable breaks and is gone.
    /// </summary>
    public void DestroyObject(bool effects, bool destroyedByPlayer)
    {
        Destroy(gameObject);
    }

    private void FixedUpdate()
    {
        _cooldown -= Time.fixedDeltaTime;
        PlayerAvatar player = PlayerAvatar.instance;
        if (_cooldown > 0f || player == null || player.deadSet || Vector3.Distance(player.transform.position, transform.position) > radius)
        {
            return;
        }

        if (player.tumble.isTumbling)
        {
            _cooldown = 1f;
            player.tumble.ImpactHurtSet(1f, playerTumbleDamage);
        }
        else if (playerHurtDamage > 0)
        {
            _cooldown = 1f;
            player.playerHealth.Hurt(playerHurtDamage, false);
        }
    }
}

public class ParticlePrefabExplosion : MonoBehaviour
{
    public HurtCollider HurtCollider;
}

public class ParticleScriptExplosion : MonoBehaviour
{
    /// <summary>
    /// Spawns an explosion whose HurtCollider hurts a player within the size, then fades.
    /// </summary>
    public ParticlePrefabExplosion Spawn(Vector3 position, float size, int damage, int enemyDamage)
    {
        var explosion = new GameObject("Part Prefab Explosion");
        explosion.transform.position = position;
        var prefab = explosion.AddComponent<ParticlePrefabExplosion>();
        prefab.HurtCollider = explosion.AddComponent<HurtCollider>();
        prefab.HurtCollider.radius = size;
        prefab.HurtCollider.playerDamage = damage;
        Destroy(explosion, 0.5f);
        return prefab;
    }
}
