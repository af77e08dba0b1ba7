/*
 * Drives one workshop equipment entry: it shows a resource's icon, name, stock, description and
 * quality colors, fills two required-resource slots, and wires an AdjustNumberControl whose inputs
 * are the consumed resources and whose output is the equipment itself. Assigning Equipment moves
 * the stock-change subscription, then runs Refresh and InitAdjustNumberControl. Steps from the
 * control produce equipment through WorkShop, and a short input shows a timed notice and may offer
 * a jump to the market.
 */
using System;
using System.Linq;
using UnityEngine;
using SLGSanGuo.DataClass;


public class EquipmentItem : MonoBehaviour {

    const float PRESSED_START_TIME = 0.3f;
    const float COUNT_INVERVAL = 0.07f;

    public UISprite equipSprite;
    public UILabel numberLabel;
    public UILabel nameLabel;
    public UILabel descriptionLabel;
    public UILabel resNotEnoughText;
    public UISprite outlineSprite;
    public UIGradientSprite iconBackgroundSprite;
    public TweenPosition bodyPositionTween;
    public TweenAlphaAddon bottomAlphaTween;

    Resource equipment;
    /// <summary>
    /// Filled by Refresh from the first two consume entries; indexes 0 and 1 are used without
    /// checks, so both slots must be assigned.
    /// </summary>
    public RequiredResourceItem[] requiredResourceItemArray = new RequiredResourceItem[2];

    public AdjustNumberControl adjustNumberControl;

    /// <summary>
    /// Seconds before the not-enough notice hides; values at or below zero mean no countdown, so -1
    /// keeps Update idle until AlertMsgHandler sets 3.6.
    /// </summary>
    float resNotEnoughTimer = -1;

    public Resource Equipment {
        get {
            return equipment;
        }

        // Leaving the old resource's event first stops a reused item from reacting to the previous
        // equipment; Refresh reads equipment without a null check, so a non-null value is
        // expected.
        set {
            if (equipment != null) {
                equipment.Event_CountChanged -= CountChanged;
            }

            equipment = value;

            if (equipment != null) {
                equipment.Event_CountChanged += CountChanged;
            }

            Refresh();

            InitAdjustNumberControl();
        }
    }

    protected void Start()
    {
        resNotEnoughText.gameObject.SetActive(false);
    }

    public void Reset()
    {
        CountChanged(null);
    }

    protected void Update()
    {
        // Hides the notice on the frame the timer drops below zero; the timer then stays negative,
        // so hiding happens once per alert.
        if (resNotEnoughTimer > 0)
        {
            resNotEnoughTimer -= Time.deltaTime;
            if (resNotEnoughTimer < 0)
            {
                resNotEnoughText.gameObject.SetActive(false);
            }
        }
    }

    void OnEnable()
    {
        resNotEnoughText.gameObject.SetActive(false);
    }

    public void Refresh() {
        equipSprite.spriteName = equipment.SpriteNameText;
        nameLabel.text = equipment.NameText;
        equipSprite.MakePixelPerfect();
        CountChanged(null);
        descriptionLabel.text = equipment.DescriptionText;

        // Quality is 1-based and clamped to the workshop quality color list, e.g. quality 0 gives
        // -1, then 0, and a quality past the end gives the last index; that index also reads the
        // outline sprites and both color arrays.
        var qualityIndex = Equipment.ResourceData.Quality - 1;
        if (qualityIndex < 0)
        {
            qualityIndex = 0;
        }
        else if (qualityIndex >= UISystem.Instance.workshopUI.qualityColorList.Count)
        {
            qualityIndex = UISystem.Instance.workshopUI.qualityColorList.Count - 1;
        }
        outlineSprite.spriteName = UISystem.Instance.heroUI.outlineSpriteList[qualityIndex].spriteName;
        iconBackgroundSprite.TopColor = Constant.propItemTopColorArray[qualityIndex];
        iconBackgroundSprite.BottomColor = Constant.propItemBottomColorArray[qualityIndex];

        // Slot i shows consume entry i, with d1 cast to a ResourceId and d2 as the required
        // amount; with one entry, slot 1 gets a null Resource.
        for (int i = 0; i < 2; i++)
        {
            if (i < Equipment.ResourceData.ConsumeResourceList.Count)
            {
                var eachRequiredResource = GameSystem.Resources[(ResourceId)Equipment.ResourceData.ConsumeResourceList[i].d1];
                requiredResourceItemArray[i].Resource = eachRequiredResource;
                requiredResourceItemArray[i].RequiredAmount = Equipment.ResourceData.ConsumeResourceList[i].d2;
            }
            else
            {
                requiredResourceItemArray[i].Resource = null;
            }
        }
    }

    /// <summary>
    /// Cancels production, resets the equipment list and hides the save dialog before passing the
    /// dialog result on to the market jump.
    /// </summary>
    void ConfirmJumpToShop(bool result)
    {
        WorkShop.Instance.CancelProduceEquip();
        UISystem.Instance.workshopUI.ResetEquipments();
        UISystem.Instance.saveDialog.Show(false);

        MarketUI.JumpToMarket(result);
    }

    /// <summary>
    /// The argument is ignored, so the same method serves as the count-changed handler and as a
    /// plain refresh, e.g. a count of 12 shows the stock text, a colon and 12.
    /// </summary>
    public void CountChanged(Resource res) {
        numberLabel.text = string.Format("{0}: {1}", LocalizationTool.GetText("stock"), equipment.ResourceCount.ToString());
    }

    public void InitAdjustNumberControl()
    {
        adjustNumberControl.inputList.Clear();
        adjustNumberControl.outputList.Clear();
        // Replacing the delegates drops handlers from earlier calls, so repeated Equipment
        // assignments do not stack the handlers added at the end.
        adjustNumberControl.Event_Alert = (msg, obj) =>
        {
        };
        adjustNumberControl.Event_Transformed = (amount) =>
        {
        };

        if (Equipment != null)
        {
            // Each consume entry becomes an input reading its live count, with floor 0 and rate
            // d2, the value Refresh shows as the required amount.
            for (int i = 0; i < Equipment.ResourceData.ConsumeResourceList.Count; i++)
            {
                var eachRequiredResource = GameSystem.Resources[(ResourceId)Equipment.ResourceData.ConsumeResourceList[i].d1];
                var rate = Equipment.ResourceData.ConsumeResourceList[i].d2;
                AdjustUnit adjustObject = new AdjustUnit();
                adjustObject.unitObject = eachRequiredResource;
                adjustObject.getCurrentAmount = (obj) =>
                {
                    return (obj as Resource).ResourceCount;
                };
                adjustObject.getLowerLimit = (obj) =>
                {
                    return 0;
                };
                adjustObject.rate = rate;
                adjustNumberControl.inputList.Add(adjustObject);
            }
            {
                AdjustUnit adjustObject = new AdjustUnit();
                adjustObject.unitObject = Equipment;
                adjustObject.getCurrentAmount = (obj) =>
                {
                    return (obj as Resource).ResourceCount;
                };
                adjustObject.getLowerLimit = (obj) =>
                {
                    return 0;
                };
                adjustNumberControl.outputList.Add(adjustObject);
            }
        }

        adjustNumberControl.Event_Transformed += AmountChangeHandler;
        adjustNumberControl.Event_Alert += AlertMsgHandler;
    }

    /// <summary>
    /// Produces amount units, then refreshes the stock label; in the brick tutorial step, reaching
    /// 10 bricks advances the tutorial and stops the buttons; sound plays only for nonzero steps.
    /// </summary>
    void AmountChangeHandler(int amount)
    {
        Resource resource;
        WorkShop.Instance.ProduceEquip(equipment.Id, amount, out resource);
        CountChanged(null);

        if (equipment.Id == ResourceId.Brick && TutorialManager.CurrentIndex == TutorialManager.Index_ProduceBrick && GameSystem.Resources[equipment.Id].ResourceCount >= 10)
        {
            TutorialManager.NextStep();
            adjustNumberControl.StopButtonResponse();
        }

        if (amount != 0)
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_number_change);
        }
    }

    /// <summary>
    /// Only the lower-limit alert acts: the event object is read as the short Resource, and the
    /// market dialog is offered only for resources other than Money and Diamond.
    /// </summary>
    void AlertMsgHandler(AlertMsg msg, object eventObject)
    {
        if (msg == AlertMsg.PRESS_AT_MAX_OR_MIN)
        {
        }
        else if (msg == AlertMsg.AdjustNumberResumed)
        {
        }
        else if (msg == AlertMsg.InputReachLowerLimitAndDoNothing)
        {
            var resource = eventObject as Resource;

            resNotEnoughText.text = string.Format("{0}{1}", LocalizationTool.GetText("resource"), LocalizationTool.GetText("not_enough"));
            resNotEnoughText.gameObject.SetActive(true);
            resNotEnoughText.GetComponent<TweenAlpha>().ResetToBeginning();
            resNotEnoughTimer = 3.6f;

            string content = string.Format(LocalizationTool.GetText("resource_not_enough"), resource.NameText);
            if (resource.ResourceData.ResourceType == (int)ResourceType.Money || resource.ResourceData.ResourceType == (int)ResourceType.Diamond)
            {

            }
            else
            {
                UISystem.ShowDialog(content, null, ConfirmStyle.Yes, XiaoChanStyle.naughty, ConfirmJumpToShop, null, LocalizationTool.GetText("jump_to"), string.Empty);
            }
        }
    }

    /// <summary>
    /// The bottom fade starts 0.2 s after the body slide, e.g. delay 0.5 gives 0.5 s and 0.7 s.
    /// </summary>
    public void FadeInAnimation(float delay)
    {
        bodyPositionTween.ResetToBeginning();
        bodyPositionTween.delay = delay;
        bodyPositionTween.PlayForward();
        
        bottomAlphaTween.ResetToBeginning();
        bottomAlphaTween.delay = 0.2f + delay;
        bottomAlphaTween.PlayForward();
    }
}
