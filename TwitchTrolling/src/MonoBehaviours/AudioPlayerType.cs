/*
 * Kinds of audio player: the default one and one for enemy spawns.
 */
namespace com.github.valrovia.TwitchTrolling.MonoBehaviours
{
    public enum AudioPlayerType
    {
        Default,
        EnemySpawn
    }
}
