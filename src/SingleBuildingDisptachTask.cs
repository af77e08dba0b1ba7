/*
 * Sends one building's new hero list to the server. On reply, it hands the result to the base
 * Finish together with the building, its current heroes, the new list and the InBuilding state;
 * Finish reports the outcome to onFinished.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Sets the heroes of one building.
/// </summary>
public class SingleBuildingDisptachTask : DispatchTask
{
    private BuildingId mBuildingId;
    private List<Hero> mHeroList;

    public SingleBuildingDisptachTask(BuildingId buildingId, List<Hero> heroList)
    {
        mBuildingId = buildingId;
        mHeroList = heroList;
    }

    public override void Run(Action<List<Hero>> onFinished)
    {
        Building building = GameSystem.Buildings[mBuildingId];
        NetworkManager.DispatchBuildingHeros(mBuildingId, mHeroList, data => Finish(data, building, building.Heros, mHeroList, HeroState.InBuilding, onFinished));
    }
}
