using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Sets the heroes of soldiers' armies prepared for a city attack, in one request.
/// </summary>
public class SingleAttackCitySoldierDispatchTask : DispatchTask
{
    private Dictionary<SoldierId, List<Hero>> mHeroLists = new Dictionary<SoldierId, List<Hero>>();

    /// <summary>
    /// Takes the given heroes out of each soldier's prepared army.
    /// </summary>
    public SingleAttackCitySoldierDispatchTask(Dictionary<SoldierId, List<Hero>> releasedHeroLists)
    {
        foreach (var item in releasedHeroLists)
        {
            mHeroLists[item.Key] = GameSystem.Soldiers[item.Key].AttackCityPreparedSoldierStorage.Heros.Where(hero => !item.Value.Contains(hero)).ToList();
        }
    }

    /// <summary>
    /// Makes the given heroes the soldier's prepared army.
    /// </summary>
    public SingleAttackCitySoldierDispatchTask(SoldierId soldierId, List<Hero> heroList)
    {
        mHeroLists[soldierId] = heroList;
    }

    public override void Run(Action<List<Hero>> onFinished)
    {
        NetworkManager.DispatchAttackCityHeros(mHeroLists, data =>
        {
            List<Hero> failedHeroList = IsOk(data) ? null : new List<Hero>();
            foreach (var item in mHeroLists)
            {
                BaseSoldierStorage storage = GameSystem.Soldiers[item.Key].AttackCityPreparedSoldierStorage;
                if (failedHeroList == null)
                {
                    Post(storage, storage.Heros, item.Value, HeroState.AttackCityPrepared);
                }
                else
                {
                    failedHeroList.AddRange(Moving(storage.Heros, item.Value));
                }
            }
            onFinished(failedHeroList);
        });
    }
}
