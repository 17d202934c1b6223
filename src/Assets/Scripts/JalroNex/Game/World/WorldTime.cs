/*
 * The two phases DayNightCycle alternates between, Day being the default value.
 */
namespace JalroNex.Game.World
{
    public enum WorldTime
    {
        Day,
        Night
    }
}
