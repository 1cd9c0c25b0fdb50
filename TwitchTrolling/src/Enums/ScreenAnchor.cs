/*
 * The four screen corners an element can be anchored to.
 */
namespace com.github.valrovia.TwitchTrolling.Enums
{
    public enum ScreenAnchor
    {
        BottomRight,
        BottomLeft,
        TopRight,
        TopLeft
    }
}
