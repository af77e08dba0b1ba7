/*
 * Sends the heroes chosen for one soldier's raid army to the server; the reply goes to the base
 * Finish together with that soldier's raid storage, its hero list, those heroes, HeroState.InArmy
 * and onFinished.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Sets the heroes of one soldier's raid army.
/// </summary>
public class SingleInvadeSoldierDispatchTask : DispatchTask
{
    private SoldierId mSoldierId;
    private List<Hero> mHeroList;

    public SingleInvadeSoldierDispatchTask(SoldierId soldierId, List<Hero> heroList)
    {
        mSoldierId = soldierId;
        mHeroList = heroList;
    }

    public override void Run(Action<List<Hero>> onFinished)
    {
        // The storage is looked up once, before the request, so the callback works on that same
        // object.
        BaseSoldierStorage storage = GameSystem.Soldiers[mSoldierId].InvadeSoldierStorage;
        NetworkManager.DispatchInvadeHeros(mSoldierId, mHeroList, data => Finish(data, storage, storage.Heros, mHeroList, HeroState.InArmy, onFinished));
    }
}
