// Stand-in for the Unity engine: UI graphics, buttons and TextMesh Pro text and dropdowns, which
// keep what is set on them.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [field: UnityEngine.SerializeField] public virtual Color color { get; set; } = new Color(1, 1, 1, 1);

        [field: UnityEngine.SerializeField] public virtual Material material { get; set; }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
    }

    public class Selectable : MonoBehaviour
    {
    }

    public class Button : Selectable
    {
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        [field: UnityEngine.SerializeField] public virtual string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_Dropdown : UnityEngine.UI.Selectable
    {
        [field: UnityEngine.SerializeField] public int value { get; set; }
    }
}
