using System;
using System.Collections.Generic;

/// <summary>
/// Runs its dispatch tasks one after the other, each after the reply of the one before, then
/// passes the heroes of the failed tasks that could not move.
/// </summary>
public class DispatchTaskChain
{
    private List<DispatchTask> mTaskList = new List<DispatchTask>();
    private List<Hero> mFailedHeroList = new List<Hero>();
    private Action<List<Hero>> mOnFinished;

    public void ClearAndReset()
    {
        mTaskList.Clear();
        mFailedHeroList = new List<Hero>();
        mOnFinished = null;
    }

    public void AddDispatchTask(DispatchTask task)
    {
        mTaskList.Add(task);
    }

    public void Run(Action<List<Hero>> onFinished)
    {
        mOnFinished = onFinished;
        RunTask(0);
    }

    private void RunTask(int index)
    {
        if (index >= mTaskList.Count)
        {
            if (mOnFinished != null)
            {
                mOnFinished(mFailedHeroList);
            }
            return;
        }
        mTaskList[index].Run(failedHeroList =>
        {
            if (failedHeroList != null)
            {
                mFailedHeroList.AddRange(failedHeroList);
            }
            RunTask(index + 1);
        });
    }
}
