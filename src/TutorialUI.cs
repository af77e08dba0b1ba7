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
        TutorialManager.Instance.Event_AfterIndexChange += ShowStep;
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
    /// At the go-to-building step the tap stands for reaching the building, which unlocks it. At the
    /// enter-battle step it opens the battle page for the tutorial fight against Zhang Jiao (hero 4);
    /// the fight's end moves the step on from the fight step.
    /// </summary>
    public void NextButtonOnClick()
    {
        if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoBuilding)
        {
            TutorialManager.UnlockGoToBuilding();
        }
        if (TutorialManager.CurrentIndex == TutorialManager.Index_EnterBattle)
        {
            string enemy = TextManager.GetText("hero_name_4");
            UISystem.Instance.preBattleUI.BattleType = BattleType.Tutorial;
            UISystem.Instance.battleUI.BattleFieldPrepare(0, Player.HeadIconId, HeadIconChoosingUI.TranslateNPCNameToHeadiconId(enemy), Player.PlayerName, enemy);
        }
        TutorialManager.NextStep();
    }
}
