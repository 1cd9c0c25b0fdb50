// Stand-in for the game's local player: PlayerAvatar, PlayerHealth (health; death sets deadSet),
// PlayerTumble (an impact on a tumbling player hurts it), PlayerController (its own gravity) and
// SemiFunc's queries.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerAvatar : MonoBehaviour
{
    public static PlayerAvatar instance;

    public string playerName = "Player";
    public bool deadSet;
    public PlayerHealth playerHealth;
    public PlayerTumble tumble;
    public bool isLocal = true;
    public PhotonView photonView;
    public Camera localCamera;

    private void Awake()
    {
        instance = this;
        photonView = GetComponent<PhotonView>();
        localCamera = GetComponentInChildren<Camera>();
    }
}

public class PhotonView : Component
{
    private static int s_NextViewId = 1;

    public int ViewID { get; } = s_NextViewId++;
}

/// <summary>
/// Moves the local player's body; its gravity is its own force, CustomGravity, each physics step.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public static PlayerController instance;

    public Rigidbody rb;
    public float CustomGravity = 20f;

    private void Awake()
    {
        instance = this;
        rb = GetComponent<Rigidbody>();
        rb.useGravity = false;
    }

    private void FixedUpdate()
    {
        rb.AddForce(Vector3.down * CustomGravity, ForceMode.Force);
    }
}

public class PlayerHealth : MonoBehaviour
{
    public PlayerAvatar playerAvatar;
    public int health = 100;
    public int maxHealth = 100;

    private void Awake()
    {
        playerAvatar = GetComponent<PlayerAvatar>();
        playerAvatar.playerHealth = this;
    }

    public void Hurt(int damage, bool savingGrace, int enemyIndex = -1, bool hurtByHeal = false)
    {
        if (playerAvatar.deadSet)
        {
            return;
        }

        // A heal passes a negative damage.
        health = Mathf.Clamp(health - damage, 0, maxHealth);
        if (health == 0)
        {
            playerAvatar.deadSet = true;
        }
    }

    public void Heal(int amount)
    {
        Hurt(-amount, false, -1, true);
    }
}

public class PlayerTumble : MonoBehaviour
{
    public PlayerAvatar playerAvatar;
    public bool isTumbling;

    private float _impactHurtTimer;
    private float _tumbleOverrideTimer;
    private int _impactHurtDamage;

    private void Awake()
    {
        playerAvatar = GetComponent<PlayerAvatar>();
        playerAvatar.tumble = this;
    }

    /// <summary>
    /// A tumble that ends while an impact's hurt is still set lands hard and hurts the player.
    /// </summary>
    public void TumbleSet(bool tumbling)
    {
        bool landed = isTumbling && !tumbling;
        isTumbling = tumbling;
        if (landed && _impactHurtTimer > 0f && _impactHurtDamage > 0)
        {
            _impactHurtTimer = 0f;
            playerAvatar.playerHealth.Hurt(_impactHurtDamage, false);
        }
    }

    /// <summary>
    /// Tumbles the player for the given time, then stands it up.
    /// </summary>
    public void TumbleOverrideTime(float time)
    {
        _tumbleOverrideTimer = time;
        TumbleSet(true);
    }

    public void ImpactHurtSet(float time, int damage)
    {
        _impactHurtTimer = time;
        _impactHurtDamage = damage;
    }

    private void Update()
    {
        _impactHurtTimer -= Time.deltaTime;
        if (_tumbleOverrideTimer > 0f && (_tumbleOverrideTimer -= Time.deltaTime) <= 0f)
        {
            TumbleSet(false);
        }
    }
}

public static class SemiFunc
{
    public static string PlayerGetName(PlayerAvatar player) => player.playerName;

    public static bool IsMasterClientOrSingleplayer() => RunManager.IsMasterClientOrSingleplayer;

    public static bool RunIsLevel() => RunManager.instance != null && RunManager.instance.levelCurrent == RunManager.LevelName;

    public static List<PlayerAvatar> PlayerGetAllPlayerAvatarWithinRange(float range, Vector3 position)
    {
        return Object.FindObjectsOfType<PlayerAvatar>().Where(player => Vector3.Distance(player.transform.position, position) <= range).ToList();
    }

    public static List<PhysGrabObject> PhysGrabObjectGetAllWithinRange(float range, Vector3 position)
    {
        return Object.FindObjectsOfType<PhysGrabObject>().Where(item => Vector3.Distance(item.transform.position, position) <= range).ToList();
    }

    /// <summary>
    /// The hurt of falling out of the level; a static method, so it has no caller object.
    /// </summary>
    public static void PlayerFellOutOfLevel(PlayerAvatar player, int damage)
    {
        player.playerHealth.Hurt(damage, false);
    }
}
