// Stand-in for the game's run and level content: the run (main menu, truck, level) with its main
// menu page, its truck screen and its level points, and the content the game would load as prefabs (enemies, items, valuables), built here
// as plain object trees under one inactive holder.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelPoint : MonoBehaviour
{
}

/// <summary>
/// The main menu's page.
/// </summary>
public class MenuPageMain : MonoBehaviour
{
    public static MenuPageMain instance;

    private void Awake()
    {
        instance = this;
    }
}

/// <summary>
/// The screen in the truck, which starts with the truck.
/// </summary>
public class TruckScreenText : MonoBehaviour
{
    private void Start()
    {
    }
}

public class RunManager : MonoBehaviour
{
    public const string MenuName = "Main Menu";
    public const string TruckName = "Truck";
    public const string LevelName = "Level";

    public static RunManager instance;

    /// <summary>
    /// Whether this game is the host's (or singleplayer); a client's is not.
    /// </summary>
    public static bool IsMasterClientOrSingleplayer = true;

    public string levelCurrent;

    /// <summary>
    /// Loads the level's scene and builds it: the local player, and in the level the enemy
    /// director and level points from 10 m to 400 m away in four directions.
    /// </summary>
    public void ChangeLevel(string levelName)
    {
        SceneManager.LoadScene(levelName);
        levelCurrent = levelName;
        if (levelName == MenuName)
        {
            new GameObject("Menu Page Main", typeof(MenuPageMain));
            return;
        }

        StandInWorld.SpawnPlayer("Streamer");
        if (levelName == TruckName)
        {
            new GameObject("Truck", typeof(TruckScreenText));
            return;
        }

        new GameObject("Enemy Director", typeof(EnemyDirector));
        foreach (float distance in new[] { 10f, 30f, 60f, 120f, 250f, 400f })
        {
            foreach (Vector3 direction in new[] { new Vector3(1f, 0f, 0f), new Vector3(-1f, 0f, 0f), new Vector3(0f, 0f, 1f), new Vector3(0f, 0f, -1f) })
            {
                new GameObject("Level Point", typeof(LevelPoint)).transform.position = direction * distance;
            }
        }
    }
}

public static class StandInWorld
{
    private static GameObject s_Holder;

    public static List<EnemySetup> Enemies { get; } = new List<EnemySetup>();
    public static List<Item> Items { get; } = new List<Item>();
    public static List<GameObject> Valuables { get; } = new List<GameObject>();

    /// <summary>
    /// Starts the game: its content and the run, in the main menu.
    /// </summary>
    public static RunManager StartGame()
    {
        s_Holder = new GameObject("Prefabs");
        s_Holder.SetActive(false);
        Object.DontDestroyOnLoad(s_Holder);
        foreach (string name in new[] { "Huntsman", "Trudge", "Headman", "Apex Predator" })
        {
            var setup = new EnemySetup { name = "Enemy - " + name };
            setup.spawnObjects.Add(BuildEnemy(name, s_Holder.transform));
            Enemies.Add(setup);
        }

        Items.Add(new Item { name = "Item Rubber Duck", itemName = "Rubber Duck", prefab = BuildRubberDuck() });
        Items.Add(new Item { name = "Item Orb Zero Gravity", itemName = "Zero Gravity Orb", prefab = BuildOrb() });
        Valuables.Add(BuildTrapValuable("Valuable Manor Animal Crate").AddComponent<AnimalCrateTrap>().gameObject);
        Valuables.Add(BuildTrapValuable("Valuable Manor Bottle"));
        Valuables.Add(BuildTrapValuable("Valuable Wizard Chomp Book"));

        var run = new GameObject("Run Manager", typeof(RunManager));
        Object.DontDestroyOnLoad(run);
        RunManager.instance = run.GetComponent<RunManager>();
        RunManager.instance.ChangeLevel(RunManager.MenuName);
        return RunManager.instance;
    }

    public static PlayerAvatar SpawnPlayer(string name)
    {
        var player = new GameObject("Player", typeof(PhotonView), typeof(Rigidbody), typeof(PlayerAvatar), typeof(PlayerHealth), typeof(PlayerTumble), typeof(PlayerController));
        new GameObject("Camera", typeof(Camera)).transform.SetParent(player.transform, false);
        PlayerAvatar avatar = player.GetComponent<PlayerAvatar>();
        avatar.localCamera = player.GetComponentInChildren<Camera>();
        avatar.playerName = name;
        return avatar;
    }

    /// <summary>
    /// An enemy: EnemyParent, the enabled part with the Enemy, a body that hits a tumbling player,
    /// and a HurtCollider.
    /// </summary>
    public static EnemyParent SpawnEnemy(string enemyName, Vector3 position)
    {
        GameObject enemy = BuildEnemy(enemyName, null);
        enemy.transform.position = position;
        return enemy.GetComponent<EnemyParent>();
    }

    private static GameObject BuildEnemy(string enemyName, Transform parent)
    {
        var root = Child("Enemy - " + enemyName, parent);
        var enemyParent = root.AddComponent<EnemyParent>();
        enemyParent.enemyName = enemyName;
        enemyParent.EnableObject = Child("Enable", root.transform);
        var enemy = Child("Enemy", enemyParent.EnableObject.transform).AddComponent<Enemy>();
        enemy.StateStunned = enemy.gameObject.AddComponent<EnemyStateStunned>();
        if (enemyName == "Apex Predator")
        {
            enemy.gameObject.AddComponent<EnemyDuck>().enemy = enemy;
        }

        var body = Child("Enemy Rigidbody", enemyParent.EnableObject.transform);
        body.AddComponent<EnemyRigidbody>().enemy = enemy;
        PhysGrabObject physGrabObject = PhysObject(body);
        physGrabObject.isEnemy = true;
        Child("Hurt Collider", body.transform).AddComponent<HurtCollider>();
        return root;
    }

    /// <summary>
    /// A physics object; a harmful one has a HurtCollider child, an explosive one can explode.
    /// </summary>
    public static PhysGrabObject SpawnPhysObject(string name, Vector3 position, bool harmful = false, bool explosive = false)
    {
        var item = new GameObject(name);
        item.transform.position = position;
        PhysGrabObject physGrabObject = PhysObject(item);
        if (harmful)
        {
            Child("Hurt Collider", item.transform).AddComponent<HurtCollider>();
        }

        if (explosive)
        {
            item.AddComponent<ParticleScriptExplosion>();
        }

        return physGrabObject;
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

    private static GameObject Child(string name, Transform parent)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent, false);
        return child;
    }

    private static PhysGrabObject PhysObject(GameObject gameObject)
    {
        var physGrabObject = gameObject.AddComponent<PhysGrabObject>();
        physGrabObject.rb = gameObject.AddComponent<Rigidbody>();
        physGrabObject.impactDetector = gameObject.AddComponent<PhysGrabObjectImpactDetector>();
        return physGrabObject;
    }

    private static GameObject BuildItem(string name, out ItemBattery battery, out ItemToggle toggle)
    {
        GameObject item = Child(name, s_Holder.transform);
        PhysObject(item);
        item.AddComponent<ItemEquippable>();
        toggle = item.AddComponent<ItemToggle>();
        battery = item.AddComponent<ItemBattery>();
        return item;
    }

    private static GameObject BuildRubberDuck()
    {
        GameObject item = BuildItem("Item Rubber Duck", out ItemBattery battery, out _);
        var duck = item.AddComponent<ItemRubberDuck>();
        duck.itemBattery = battery;
        duck.rb = item.GetComponent<Rigidbody>();
        return item;
    }

    private static GameObject BuildOrb()
    {
        GameObject item = BuildItem("Item Orb Zero Gravity", out ItemBattery battery, out ItemToggle toggle);
        var orb = item.AddComponent<ItemOrb>();
        orb.itemBattery = battery;
        orb.itemToggle = toggle;
        orb.physGrabObject = item.GetComponent<PhysGrabObject>();
        orb.itemEquippable = item.GetComponent<ItemEquippable>();
        return item;
    }

    private static GameObject BuildTrapValuable(string name)
    {
        GameObject valuable = Child(name, s_Holder.transform);
        PhysObject(valuable);
        valuable.AddComponent<ValuableObject>();
        valuable.AddComponent<Trap>();
        valuable.AddComponent<SyncedEventTimer>();
        return valuable;
    }
}
