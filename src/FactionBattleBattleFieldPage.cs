/*
 * Animates a faction-battle scene in which five lanes each replay a clash between two soldier
 * figures. Start stores the component in the static instance, which every static method reads.
 * ShowArmys resets the lanes. Update then drives each lane through a repeating cycle: enter from
 * both sides, fight for five seconds, hide a loser, exit, then restart with new random soldiers.
 * UpdatePosition moves the figures and switches state when they meet or leave.
 */
using GOLib;
using GOLib.Tool;
using UnityEngine;

/// <summary>
/// 帮战战斗场地
/// </summary>
public class FactionBattleBattleFieldPage : MonoBehaviour
{
    /// <summary>
    /// armyContainers, leftArmys, rightArmys and warSmokes are indexed 0 to 4 by ShowArmys and
    /// Update, so each needs at least five entries.
    /// </summary>
    const int ARMY_COUNT_MAX = 5;
    /// <summary>
    /// Left figures start at -500 and right figures at +500, and an exiting lane restarts once its
    /// right figure reaches +500.
    /// </summary>
    static int ARMY_INIT_POS_X = 500;
    static int ARMY_FIGHT_POS_X = 100;
    const float ARMY_MOVE_SPEED_X = 150f;
    /// <summary>
    /// Set in Start, so calling the static methods before Start has run throws a
    /// NullReferenceException.
    /// </summary>
    [HideInInspector] public static FactionBattleBattleFieldPage instance;
    public GameObject[] armyContainers;
    public BattleArmyItem[] leftArmys;
    public BattleArmyItem[] rightArmys;
    public ParticleSystem[] warSmokes;
    public UISprite blueSky;
    public UISprite land;
    public GameObject clouds;
    private bool showArmys;
    private UnityEngine.Vector3 leftArmyPos = new UnityEngine.Vector3();
    private UnityEngine.Vector3 rightArmyPos = new UnityEngine.Vector3();
    private FactionArmyRunState[] runState = new FactionArmyRunState[ARMY_COUNT_MAX];
    private float[] standTime = new float[ARMY_COUNT_MAX];

    void Start()
    {
        instance = this;
    }

    public static void Init()
    {
        for (int i = 0; i < instance.warSmokes.Length; i++)
        {
            instance.warSmokes[i].Stop();
        }
    }

    /// <summary>
    /// Night dims the sky and land with grey tints and hides the clouds; day restores white tints
    /// and shows them.
    /// </summary>
    public static void SetNight(bool night)
    {
        if (night)
        {
            instance.blueSky.color = new UnityEngine.Color32(60, 60, 60, 255);
            instance.land.color = new UnityEngine.Color32(150, 150, 150, 255);
        }
        else
        {
            instance.blueSky.color = UnityEngine.Color.white;
            instance.land.color = UnityEngine.Color.white;
        }
        instance.clouds.SetActive(!night);
    }

    /// <summary>
    /// Walks the soldier table in enumeration order until the counter reaches the random index;
    /// returns null if the table is empty or the index is never reached.
    /// </summary>
    Soldier GetRandomSoldier()
    {
        int randomIndex = RandomTool.Int(0, GameSystem.Soldiers.Values.Count);
        int i = 0;
        Soldier result = null;
        foreach (Soldier soldier in GameSystem.Soldiers.Values)
        {
            if (i >= randomIndex)
            {
                result = soldier;
                break;
            }
            i++;
        }
        return result;
    }

    /// <summary>
    /// Hiding only deactivates the containers. Showing also resets each lane to Enter with both
    /// figures active, new soldiers, positions at ±500, a new sideways offset and stopped smoke.
    /// </summary>
    public static void ShowArmys(bool show)
    {
        instance.showArmys = show;
        for (int i = 0; i < ARMY_COUNT_MAX; i++)
        {
            instance.armyContainers[i].SetActive(instance.showArmys);
            if (instance.showArmys)
            {
                instance.runState[i] = FactionArmyRunState.Enter;

                instance.leftArmys[i].gameObject.SetActive(true);
                instance.leftArmys[i].Soldier = instance.GetRandomSoldier();

                instance.rightArmys[i].gameObject.SetActive(true);
                instance.rightArmys[i].Soldier = instance.GetRandomSoldier();

                instance.leftArmyPos.x = -ARMY_INIT_POS_X;
                instance.rightArmyPos.x = ARMY_INIT_POS_X;
                instance.leftArmys[i].transform.localPosition = instance.leftArmyPos;

                instance.rightArmys[i].transform.localPosition = instance.rightArmyPos;
                instance.armyContainers[i].transform.localPosition = new UnityEngine.Vector3(RandomTool.IntRange(-ARMY_FIGHT_POS_X, ARMY_FIGHT_POS_X), 0, 0);
                instance.warSmokes[i].Stop();
            }
        }
    }

    public void Update()
    {
        if (gameObject.activeSelf && showArmys)
        {
            for (int i = 0; i < ARMY_COUNT_MAX; i++)
            {
                switch (runState[i])
                {
                    case FactionArmyRunState.Enter:
                        UpdatePosition(i, true);
                        // At 150 units per second from -500, the left figure passes -150 after
                        // about 2.3 seconds, so the smoke starts roughly a second before the
                        // figures meet.
                        if (leftArmys[i].transform.localPosition.x >= -ARMY_MOVE_SPEED_X)
                        {
                            warSmokes[i].Play();
                            runState[i] = FactionArmyRunState.EnterAfterSmoke;
                        }
                        break;
                    case FactionArmyRunState.EnterAfterSmoke:
                        UpdatePosition(i, true);
                        break;
                    case FactionArmyRunState.Fight:
                        standTime[i] -= UnityEngine.Time.deltaTime;
                        if (standTime[i] <= 0)
                        {
                            // A positive roll hides the left figure, otherwise the right one; the
                            // hidden figure still moves during Exit.
                            if (RandomTool.IntRange(-200, 200) > 0)
                            {
                                leftArmys[i].gameObject.SetActive(false);
                            }
                            else
                            {
                                rightArmys[i].gameObject.SetActive(false);
                            }
                            runState[i] = FactionArmyRunState.Exit;
                            warSmokes[i].Stop();
                        }
                        break;
                    case FactionArmyRunState.Exit:
                        UpdatePosition(i, false);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Distances scale with frame time, and positions are written back at the end so that snapped
    /// values take effect.
    /// </summary>
    private void UpdatePosition(int i, bool enter)
    {
        float distance = ARMY_MOVE_SPEED_X * UnityEngine.Time.deltaTime;
        leftArmyPos = leftArmys[i].transform.localPosition;
        rightArmyPos = rightArmys[i].transform.localPosition;
        if (enter)
        {
            leftArmyPos.x += distance;
            rightArmyPos.x -= distance;
            // The figures start 1000 apart and close at 300 per second, so they meet after about
            // 3.3 seconds and are snapped to 0.
            if (leftArmyPos.x >= rightArmyPos.x)
            {
                leftArmyPos.x = 0;
                rightArmyPos.x = 0;
                runState[i] = FactionArmyRunState.Fight;
                standTime[i] = 5;
            }
        }
        else
        {
            leftArmyPos.x -= distance;
            rightArmyPos.x += distance;
            // Only the right figure's x is checked; the lane is then rebuilt as in ShowArmys,
            // except that the smoke was already stopped in Fight.
            if (rightArmyPos.x >= ARMY_INIT_POS_X)
            {
                leftArmyPos.x = -ARMY_INIT_POS_X;
                rightArmyPos.x = ARMY_INIT_POS_X;
                runState[i] = FactionArmyRunState.Enter;
                leftArmys[i].gameObject.SetActive(true);
                leftArmys[i].Soldier = instance.GetRandomSoldier();
                rightArmys[i].gameObject.SetActive(true);
                rightArmys[i].Soldier = instance.GetRandomSoldier();
                instance.armyContainers[i].transform.localPosition = new UnityEngine.Vector3(RandomTool.IntRange(-ARMY_FIGHT_POS_X, ARMY_FIGHT_POS_X), 0, 0);
            }
        }
        leftArmys[i].transform.localPosition = leftArmyPos;
        rightArmys[i].transform.localPosition = rightArmyPos;
    }
}
