/*
 * Immutable request passed to EnemyManager.SpawnEnemy, which loops TotalSpawnCount times and hands
 * the whole object on to the spawn message.
 */
using com.github.valrovia.TwitchTrolling.Twitch.Objects;

namespace com.github.valrovia.TwitchTrolling.Objects
{
    /// <summary>
    /// An empty or null TargetEnemyName asks for random enemies.
    /// </summary>
    public class ViewerSpawnData
    {
        public ViewerData Viewer { get; }
        public int TotalSpawnCount { get; }
        public string SpawnReason { get; }
        public string TargetEnemyName { get; }

        public ViewerSpawnData(ViewerData viewer, int spawnCount, string spawnReason, string targetEnemyName = null)
        {
            Viewer = viewer;
            // A count of zero or less means the spawn loop never runs, so no message is shown.
            TotalSpawnCount = spawnCount;
            SpawnReason = spawnReason;
            TargetEnemyName = targetEnemyName;
        }
    }
}
