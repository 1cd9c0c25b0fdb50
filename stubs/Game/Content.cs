// Stand-in for the game's enemies, items, valuables and traps, as far as the plug-ins use them:
// plain state that the events set and the tests read.
using System.Collections.Generic;
using UnityEngine;

public class EnemySetup : ScriptableObject
{
    public List<GameObject> spawnObjects = new List<GameObject>();
}

public class Item : ScriptableObject
{
    public string itemName;
    public GameObject prefab;
}

public class Enemy : MonoBehaviour
{
    public EnemyStateStunned StateStunned;
    public Vector3? investigatePoint;
}

public class EnemyStateStunned : MonoBehaviour
{
    public float stunTimer;

    public bool IsStunned => stunTimer > 0f;

    public void Set(float time)
    {
        stunTimer = time;
    }

    private void Update()
    {
        stunTimer -= Time.deltaTime;
    }
}

public class EnemyRigidbody : MonoBehaviour
{
    public Enemy enemy;
}

/// <summary>
/// A duck turns aggressive when a stun starts.
/// </summary>
public class EnemyDuck : MonoBehaviour
{
    public Enemy enemy;
    public bool aggressive;

    private bool _wasStunned;

    private void Update()
    {
        bool stunned = enemy.StateStunned.IsStunned;
        if (stunned && !_wasStunned)
        {
            OnStunnedStart();
        }

        _wasStunned = stunned;
    }

    private void OnStunnedStart()
    {
        aggressive = true;
    }
}

public class EnemyDirector : MonoBehaviour
{
    public static EnemyDirector instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Enemies within the radius go to investigate the position.
    /// </summary>
    public void SetInvestigate(Vector3 position, float radius)
    {
        foreach (Enemy enemy in FindObjectsOfType<Enemy>())
        {
            if (Vector3.Distance(enemy.transform.position, position) <= radius)
            {
                enemy.investigatePoint = position;
            }
        }
    }
}

public class ValuableObject : MonoBehaviour
{
}

public class ItemEquippable : MonoBehaviour
{
}

public class ItemToggle : MonoBehaviour
{
    public bool toggleState;
    public int playerTogglePhotonID;

    public void ToggleItem(bool toggle, int player)
    {
        toggleState = toggle;
        playerTogglePhotonID = player;
    }
}

public class ItemBattery : MonoBehaviour
{
    public bool isUnchargable;
    public float batteryLife = 100f;
    public int batteryLifeInt = 6;

    private void Update()
    {
        if (TryGetComponent(out ItemToggle toggle) && toggle.toggleState)
        {
            batteryLife -= Time.deltaTime;
        }
    }
}

public class ItemRubberDuck : MonoBehaviour
{
    public ItemBattery itemBattery;
    public Rigidbody rb;
}

/// <summary>
/// The orb is active while it is toggled on and its battery lasts.
/// </summary>
public class ItemOrb : MonoBehaviour
{
    public bool itemActive;
    public float orbRadius = 1f;
    public ItemBattery itemBattery;
    public PhysGrabObject physGrabObject;
    public ItemEquippable itemEquippable;
    public ItemToggle itemToggle;

    private void Update()
    {
        itemActive = itemToggle.toggleState && itemBattery.batteryLife > 0f;
    }
}

public class SyncedEventTimer : MonoBehaviour
{
    public float timerMin = 5f;
    public float timerMax = 10f;
}

/// <summary>
/// A trap set to fire on its timer fires once that time has passed after activation.
/// </summary>
public class Trap : MonoBehaviour
{
    public bool triggerOnTimer;
    public bool trapActive;
    public bool trapTriggered;

    private float _timer;

    public void TrapActivateSync()
    {
        trapActive = true;
        _timer = TryGetComponent(out SyncedEventTimer timer) ? Random.Range(timer.timerMin, timer.timerMax) : 0f;
    }

    private void Update()
    {
        if (trapActive && triggerOnTimer && !trapTriggered && (_timer -= Time.deltaTime) <= 0f)
        {
            trapTriggered = true;
        }
    }
}

public class AnimalCrateTrap : MonoBehaviour
{
    public bool animalsReleased;

    public void TrapActivate()
    {
        animalsReleased = true;
    }
}
