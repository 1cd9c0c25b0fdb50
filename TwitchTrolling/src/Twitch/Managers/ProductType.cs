/*
 * Kinds of product that can be bought: a specific or random enemy or event.
 */
namespace com.github.valrovia.TwitchTrolling.Twitch.Managers
{
    internal enum ProductType
    {
        Enemy,
        Event,
        RandomEnemy,
        RandomEvent
    }
}
