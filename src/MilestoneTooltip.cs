/*
 * Fills a milestone tooltip with its localised title and description and its icon, plus a slider
 * from 0 to the progress target with matching text. An achieved milestone is shown full: for
 * example, progress (3, 10) on an achieved milestone shows 10/10.
 */
using ModCore;
using TMPro;
using UI;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

public class MilestoneTooltip : BaseTooltip {
    public TMP_Text title;
    public TMP_Text description;
    public Image icon;
    public Slider progress;
    public TMP_Text progressText;


    public void Init(MilestoneDefinition milestone) {
        SetPosition();

        title.text = LocalisationSystem.GetLocalisedValue(milestone.TitleKey);
        description.text = LocalisationSystem.GetLocalisedValue(milestone.DescriptionKey);
        icon.sprite = milestone.Icon;
        var progressTuple = milestone.GetProgress();
        progress.maxValue = progressTuple.Item2;
        progress.minValue = 0;
        var progressValue = milestone.Achieved ? progressTuple.Item2 : progressTuple.Item1;
        progress.value = progressValue;
        progressText.text = $"{progressValue}/{progressTuple.Item2}";
    }
}
