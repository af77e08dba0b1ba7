/*
 * Dialog for buying faction buff levels with YuanBao: an AdjustNumberControl with YuanBao as input
 * and useCount as output reports steps, and AmountChangeHandler accepts a step only if it stays
 * affordable and under the faction buff cap, then updates the count, remaining YuanBao and prompt
 * labels. Refresh must run before the control is used, since it wires the control once and sets
 * the starting count.
 */
using System;
using SLGSanGuo.DataClass;
using UnityEngine;

public class FBBuffBuyDialog : FixedDialog
{
    public Action Event_OnClick;

    public AdjustNumberControl adjustNumberControl;

    public UILabel speedUpItemLabel;
    //购买次数
    public UILabel numberLabel;


    bool isInited = false;

    AttackCityArmyItem currentAttackCityArmyItem;

    public int useCount = 1;

    int currentBuff;

    public void Refresh(int buff)
    {
        if (!isInited)
        {
            InitAdjustNumberControl();
            isInited = true;
        }

        if (Player.YuanBao >= Constant.factionBuffPrice)
        {
            useCount = 1;
        }
        else
        {
            useCount = 0;
        }
        numberLabel.text = useCount.ToString();

        currentBuff = buff;
        // Each buff unit shows as 0.1 percent, e.g. buff 30 with useCount 1 reads 3% + 0.1%.
        contentLabel.text = string.Format("{0}: [00bb00]{1}%[-] + [00bb00]{2}%[-]", TextManager.GetText("fb_buy_buff_prompt"), currentBuff * 0.1f, useCount * 0.1f);

        speedUpItemLabel.text = (Player.YuanBao - Constant.factionBuffPrice * useCount).ToString();
    }

    void InitAdjustNumberControl()
    {
        adjustNumberControl.inputList.Clear();
        adjustNumberControl.outputList.Clear();

        adjustNumberControl.Event_Alert = (msg, obj) =>
        {
        };
        adjustNumberControl.Event_Transformed = (amount) =>
        {
        };

        AdjustUnit adjustInput = new AdjustUnit();
        adjustInput.unitObject = Player.YuanBao;
        adjustInput.getCurrentAmount = (obj) =>
        {
            return Player.YuanBao;
        };
        adjustInput.getLowerLimit = (obj) =>
        {
            return 0;
        };
        adjustInput.rate = 1;
        adjustNumberControl.inputList.Add(adjustInput);

        AdjustUnit adjustOutput = new AdjustUnit();
        adjustOutput.unitObject = useCount;
        adjustOutput.getCurrentAmount = (obj) =>
        {
            return useCount;
        };

        adjustOutput.getUpperLimit = (obj) =>
        {
            return Constant.factionBuffTotal - UISystem.Instance.factionBattleUI.MyFactionBuff;
        };
        adjustOutput.getLowerLimit = (obj) =>
        {
            return 0;
        };
        adjustNumberControl.outputList.Add(adjustOutput);

        adjustNumberControl.Event_Transformed += AmountChangeHandler;
    }

    void AmountChangeHandler(int amount)
    {
        // An unaffordable step above one is cut to what remains, e.g. YuanBao 100, price 20,
        // useCount 2, amount 5 gives (100 - 40) / 20 = 3; an unaffordable single step is dropped.
        if (Player.YuanBao - (useCount + amount) * Constant.factionBuffPrice < 0)
        {
            if (amount > 1)
            {
                amount = (Player.YuanBao - useCount * Constant.factionBuffPrice) / Constant.factionBuffPrice;
            }
            else
            {
                return;
            }
        }
        int count = useCount + amount - 1;
        //超过Buff上限则
        bool outBuff = UISystem.Instance.factionBattleUI.MyFactionBuff + count >= Constant.factionBuffTotal;
        if (!outBuff)
        {
            useCount += amount;
            numberLabel.text = useCount.ToString();
            speedUpItemLabel.text = (Player.YuanBao - useCount * Constant.factionBuffPrice).ToString();
            contentLabel.text = string.Format("{0}: [00bb00]{1}%[-] + [00bb00]{2}%[-]", TextManager.GetText("fb_buy_buff_prompt"), currentBuff * 0.1f, useCount * 0.1f);
        }
    }

    public override void YesButtonOnClick()
    {
        base.YesButtonOnClick();
    }

    public void OnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (Event_OnClick != null)
        {
            Event_OnClick();
        }
    }

}
