/*
 * Singleton that places the mod credits prop. On Start, only the host or a single-player game
 * spawns the networked credits prefab at a marker transform's position and rotation. It does
 * nothing when the marker is unassigned.
 */
using UnityEngine;
using REPOLib.Modules;

namespace com.github.valrovia.TwitchTrolling.MonoBehaviours
{
    public class TruckProps : MonoBehaviour
    {
        public static TruckProps Instance { get; private set; }

        [SerializeField] private Transform _modCreditsPositionTransform;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            gameObject.name = "TwitchTrolling TruckProps";

            Logger.LogInfo($"Instantiated \"{gameObject.name}\"", true);
        }

        private void Start()
        {
            SpawnModCredits();
        }

        private void SpawnModCredits()
        {
            // Only the host or a single-player game issues the networked spawn, so clients do not
            // each create their own copy.
            if (!SemiFunc.IsMasterClientOrSingleplayer())
            {
                return;
            }

            if (_modCreditsPositionTransform == null)
            {
                return;
            }

            // The marker's world position and rotation are used, so the credits follow wherever
            // the marker sits in the scene.
            Vector3 pos = _modCreditsPositionTransform.position;
            Quaternion rot = _modCreditsPositionTransform.rotation;

            NetworkPrefabs.SpawnNetworkPrefab(Assets.ModCreditsPrefabRef, pos, rot);
        }
    }
}
