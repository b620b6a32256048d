// Stand-in for TMPro.TextMeshProUGUI (UI text component).
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
