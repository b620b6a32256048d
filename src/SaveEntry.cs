/*
 * Fills one save row: user-defined saves show their own name and other save types show the type's
 * name, with localised prefixes before the timestamp and the gold.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SaveEntry : MonoBehaviour
{
    public TextMeshProUGUI FileNameLabel;
    public TextMeshProUGUI dateLabel;
    public TextMeshProUGUI goldLabel;
    public TextMeshProUGUI scoreLabel;
    public Button loadButton;
    public Button deleteButton;


    public void updateContent(SaveEntryData data)
    {
        FileNameLabel.SetText(data.SaveType == SaveType.UserDefined ? data.SaveName : data.SaveType.ToString());
        dateLabel.SetText(LocalisationSystem.GetLocalisedValue("lbl_loadgame_date") + data.TimeStamp);
        goldLabel.SetText(LocalisationSystem.GetLocalisedValue("lbl_loadgame_gold") + data.Gold);
    }
}
