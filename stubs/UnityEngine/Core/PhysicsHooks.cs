// Part of the Unity engine stand-in: the points where the 2D physics joins the player loop.
namespace UnityEngine
{
    public static partial class Physics2D
    {
        static partial void Simulate(float step);

        static partial void Clear();

        internal static void FixedStep(float step)
        {
            Simulate(step);
        }

        internal static void ResetWorld()
        {
            Clear();
        }
    }
}
