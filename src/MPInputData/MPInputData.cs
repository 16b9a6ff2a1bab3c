/*
 * Names the two sticks and the four axis directions used for input.
 */
namespace MPInputData
{
    public enum Sticks
    {
        RightStick,
        LeftStick
    }

    public enum AxisDirections
    {
        Up,
        Down,
        Left,
        Right
    }
}
