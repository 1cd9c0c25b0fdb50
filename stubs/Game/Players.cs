// Stand-in for the game's local player: PlayerAvatar, PlayerHealth (health; death sets deadSet),
// PlayerTumble (an impact on a tumbling player hurts it) and SemiFunc's player name.
using UnityEngine;

public class PlayerAvatar : MonoBehaviour
{
    public static PlayerAvatar instance;

    public string playerName = "Player";
    public bool deadSet;
    public PlayerHealth playerHealth;
    public PlayerTumble tumble;

    private void Awake()
    {
        instance = this;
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

    public void ImpactHurtSet(float time, int damage)
    {
        _impactHurtTimer = time;
        _impactHurtDamage = damage;
    }

    private void Update()
    {
        _impactHurtTimer -= Time.deltaTime;
    }
}

public static class SemiFunc
{
    public static string PlayerGetName(PlayerAvatar player) => player.playerName;

    /// <summary>
    /// The hurt of falling out of the level; a static method, so it has no caller object.
    /// </summary>
    public static void PlayerFellOutOfLevel(PlayerAvatar player, int damage)
    {
        player.playerHealth.Hurt(damage, false);
    }
}
