using System;
using System.Collections.Generic;

/// <summary>
/// Posts groups of heroes to their storages: first frees every listed hero from where it is, then
/// sets each storage's heroes.
/// </summary>
public static class HeroDispatch
{
    /// <summary>
    /// onFinished gets the heroes that could not be freed, or else those that could not be posted
    /// (either may be null).
    /// </summary>
    public static void DispatchGroup(Dictionary<IHeroStorage, List<Hero>> groups, Action<List<Hero>, List<Hero>> onFinished)
    {
        // The setter takes each hero once and only heroes that are posted somewhere.
        List<Hero> postedHeroList = new List<Hero>();
        foreach (var group in groups)
        {
            foreach (Hero hero in group.Value)
            {
                if (hero.State != HeroState.Free && !postedHeroList.Contains(hero))
                {
                    postedHeroList.Add(hero);
                }
            }
        }
        if (postedHeroList.Count == 0)
        {
            PostGroups(groups, onFinished);
            return;
        }
        new HeroFreeStateSetter().StartSetState(postedHeroList, () => PostGroups(groups, onFinished),
                                                failedHeroList => onFinished(failedHeroList, null));
    }

    private static void PostGroups(Dictionary<IHeroStorage, List<Hero>> groups, Action<List<Hero>, List<Hero>> onFinished)
    {
        DispatchTaskChain chain = new DispatchTaskChain();
        foreach (var group in groups)
        {
            Building building = group.Key as Building;
            if (building != null)
            {
                chain.AddDispatchTask(new SingleBuildingDisptachTask(building.Id, group.Value));
                continue;
            }
            Soldier soldier = GameSystem.Soldiers[(SoldierId)group.Key.Id];
            if (group.Key == soldier.InvadeSoldierStorage)
            {
                chain.AddDispatchTask(new SingleInvadeSoldierDispatchTask(soldier.Id, group.Value));
            }
            else
            {
                chain.AddDispatchTask(new SingleAttackCitySoldierDispatchTask(soldier.Id, group.Value));
            }
        }
        chain.Run(failedHeroList => onFinished(null, failedHeroList));
    }

    public static string GetHeroNames(List<Hero> heroList)
    {
        return string.Join(", ", heroList.ConvertAll(hero => hero.NameText).ToArray());
    }
}
