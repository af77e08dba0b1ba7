using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One request of a DispatchTaskChain: it sets the heroes of one holder on the server, then in the
/// game. Run calls back with the heroes that could not move (null when all did).
/// </summary>
public abstract class DispatchTask
{
    public abstract void Run(Action<List<Hero>> onFinished);

    /// <summary>
    /// The holder's heroes become the given ones: the others of current are freed, the given ones
    /// leave their former storage and take the state.
    /// </summary>
    protected static void Post(IHeroStorage storage, IList<Hero> current, List<Hero> heros, HeroState state)
    {
        foreach (Hero hero in current.ToArray())
        {
            if (!heros.Contains(hero))
            {
                hero.SetState(HeroState.Free, null);
            }
        }
        foreach (Hero hero in heros)
        {
            if (hero.State != state || hero.IHeroStorage != storage)
            {
                hero.SetState(state, storage);
            }
        }
    }

    /// <summary>
    /// The heroes a post would move: those joining and those leaving.
    /// </summary>
    protected static List<Hero> Moving(IList<Hero> current, List<Hero> heros)
    {
        List<Hero> moving = heros.FindAll(hero => !current.Contains(hero));
        moving.AddRange(current.Where(hero => !heros.Contains(hero)));
        return moving;
    }

    /// <summary>
    /// Takes a post's reply: on OK the holder's heroes become the given ones and none failed, else the
    /// heroes the post would have moved failed.
    /// </summary>
    protected static void Finish(SimpleJson.JsonObject data, IHeroStorage storage, IList<Hero> current, List<Hero> heros,
                                 HeroState state, Action<List<Hero>> onFinished)
    {
        if (IsOk(data))
        {
            Post(storage, current, heros, state);
            onFinished(null);
        }
        else
        {
            onFinished(Moving(current, heros));
        }
    }

    protected static bool IsOk(SimpleJson.JsonObject data)
    {
        return Convert.ToInt32(data["code"]) == NetworkManager.CODE_OK;
    }
}
