/*
 * Sends the family team's new hero list. The current team is every hero in the FamilyTeamIdle
 * state, collected before the request. The reply goes to the base Finish with no building and that
 * state.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Sets the heroes of the player's family team.
/// </summary>
public class SingleFamilyTeamDispatchTask : DispatchTask
{
    private List<Hero> mHeroList;

    public SingleFamilyTeamDispatchTask(List<Hero> heroList)
    {
        mHeroList = heroList;
    }

    public override void Run(Action<List<Hero>> onFinished)
    {
        List<Hero> team = new List<Hero>(GameSystem.Heros.Values).FindAll(hero => hero.State == HeroState.FamilyTeamIdle);
        NetworkManager.DispatchFamilyTeamHeros(mHeroList, data => Finish(data, null, team, mHeroList, HeroState.FamilyTeamIdle, onFinished));
    }
}
