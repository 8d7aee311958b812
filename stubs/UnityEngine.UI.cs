// Stand-in for Unity's UI: the Image, whose fill shows a bar.
namespace UnityEngine.UI;

public class Image : Component
{
    public float fillAmount = 1;
}
