/*
 * Mouse modes: none, or placing blocks.
 */
namespace JalroNex.Game.Mouse
{
    public enum MouseState
    {
        None,
        Building
    }
}
