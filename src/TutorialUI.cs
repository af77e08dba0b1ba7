using UnityEngine;
using SLGSanGuo.DataClass;

/// <summary>
/// The tutorial guide: shows what the current step says; the next tap finishes the step.
/// </summary>
public class TutorialUI : BaseUI
{
    public UILabel contentLabel;

    void Start()
    {
        UISystem.Instance.tutorialUI = this;
        pageGameObject.SetActive(false);
    }

    public void StartTutorial()
    {
        pageGameObject.SetActive(true);
        ShowStep();
    }

    private void ShowStep()
    {
        TutorialDatas tutorialDatas = DataManager.GetTutorialDatas();
        if (TutorialManager.CurrentIndex >= tutorialDatas.list.Count)
        {
            pageGameObject.SetActive(false);
            return;
        }
        contentLabel.text = TextManager.GetText(tutorialDatas.list[TutorialManager.CurrentIndex].Content);
    }

    /// <summary>
    /// At the go-to-building step the tap stands for reaching the building, which unlocks it.
    /// </summary>
    public void NextButtonOnClick()
    {
        if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoBuilding)
        {
            TutorialManager.UnlockGoToBuilding();
        }
        TutorialManager.NextStep();
        ShowStep();
    }
}
