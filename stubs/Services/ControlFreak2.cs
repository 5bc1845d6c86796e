// Stand-in for Control Freak 2 (ControlFreak2): CF2Input reads the host-set UnityEngine.Input axes and buttons.
namespace ControlFreak2
{
    public static class CF2Input
    {
        public static float GetAxis(string name) => UnityEngine.Input.GetAxis(name);
        public static bool GetButton(string name) => UnityEngine.Input.GetButton(name);
    }
}
