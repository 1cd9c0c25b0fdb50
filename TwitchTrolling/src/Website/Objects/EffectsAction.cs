/*
 * Two actions for effects. Unlike EffectType, this enum has no string converter attached.
 */
namespace com.github.valrovia.TwitchTrolling.Website.Objects
{
    public enum EffectsAction
    {
        Set,
        Update
    }
}
