// Stand-in for Rewired.Controller and Rewired.ControllerType (Rewired): an input device and its kind.
namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
    }

    public class Controller
    {
        internal Controller(ControllerType type, string name)
        {
            this.type = type;
            this.name = name;
        }

        public ControllerType type { get; private set; }
        public string name { get; private set; }
    }
}
