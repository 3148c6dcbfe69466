// Stand-in for Unity UI (UnityEngine.UI), which no registry serves: Graphic and Image hold what
// the scripts set (raycastTarget is read by the host to decide which taps reach a button), and
// Slider keeps its value between minValue and maxValue.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = new Color(1, 1, 1);
        public bool raycastTarget { get; set; } = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Slider : MonoBehaviour
    {
        float min, max = 1, current;

        public float minValue { get => min; set { min = value; this.value = current; } }
        public float maxValue { get => max; set { max = value; this.value = current; } }
        public float value { get => current; set => current = value < min ? min : value > max ? max : value; }
    }
}
