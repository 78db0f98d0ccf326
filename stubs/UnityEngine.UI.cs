// Stand-in for the engine's UI module (UnityEngine.UI): the Text that src/ reads and writes.
namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text = "";
        public Color color = new Color(1, 1, 1);
    }
}
