/*
 * Schedules Android local notifications by calling static methods of a Java plugin class.
 * StartNotification cancels everything, then schedules three repeating daily reminders with fixed
 * ids. It also schedules one notification for a building still under construction, one for when AP
 * will be full, and one three days ahead. Every schedule goes through NotificationMessage, which
 * passes the delay from now in milliseconds as a string. Notifications without a fixed id take
 * their id from a counter saved through PlayerProfile. On other platforms both CleanNotification
 * and NotificationMessage do nothing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SLGSanGuo.DataClass;
    
public class NotificationManager
{
    public enum NotificationExecuteMode
    {
        Inexact = 0,
        Exact = 1,
        ExactAndAllowWhileIdle = 2,
    }

    /// <summary>
    /// The counter cycles from 0 to MaxId; the three fixed ids sit just above it, so they never
    /// clash with counter ids.
    /// </summary>
    private const int MaxId = 1073741823;
    /// <summary>
    /// Reloaded from PlayerProfile before each use, so this only caches the saved value.
    /// </summary>
    private static int notificationID;

    private const int BaoZiId1 = 1073741824;
    private const int BaoZiId2 = 1073741825;
    private const int BaoZiId3 = 1073741826;

    #region 安卓本地推送

    /// <summary>
    /// Java class whose static methods CancelAll, SetNotification and SetRepeatingNotification are
    /// called; mainActivityClassName is passed as the last argument of both Set methods.
    /// </summary>
    private static string fullClassName = "com.go.xxzg.UnityNotificationManager";
    private static string mainActivityClassName = "com.go.xxzg.UnityPlayerNativeActivity";

    /// <summary>
    /// 开启本地推送
    /// </summary>
    public static void StartNotification()
    {
        // Cancelling first means this call's notifications replace the earlier ones instead of
        // adding to them.
        CleanNotification(false);
		NofiticationEatBaoZi();
        NotificationBuildFinish();
        NotificationAPFull();
		NotificationNewVersion();
    }

    /// <summary>
    /// 清除所有本地推送
    /// </summary>
	public static void CleanNotification(bool delay = true)
    {
		if(UnityEngine.Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass androidPlugin = new AndroidJavaClass(fullClassName);
            //Unity与java交互消息的调用，传输内容中的第一个
            if (androidPlugin != null)
            {
                androidPlugin.CallStatic("CancelAll");
                // Releases the Java class reference as soon as the call is done.
                androidPlugin.Dispose();
            }
        }

    }

    private static IEnumerator DoClearNotification()
    {
        
        yield return new WaitForSeconds(0.1f);
    }

    private static void NofiticationEatBaoZi()
    {
        string message = TextManager.GetText("notification_eat_bao_zi");

        //-----------每天早中晚吃包子-------
        NotificationMessage(message, 12, true, BaoZiId1);
        NotificationMessage(message, 18, true, BaoZiId2);
        NotificationMessage(message, 21, true, BaoZiId3);
    }

    private static void NotificationBuildFinish()
    {
        if (GameSystem.Buildings == null)
            return;

        // The break means only the first building found in the Building state gets a notification,
        // in the order Buildings.Values returns.
        foreach (Building building in GameSystem.Buildings.Values)
        {
            if (building != null && building.BuildState == BuildState.Building)
            {
                string message = string.Format(TextManager.GetText("notification_build_finish"), building.NameText);
                DateTime buildFinishTime = DateTime.Now.AddSeconds(building.BuildingRemainingTime);
                NotificationMessage(message, buildFinishTime, false);
                break;
            }
        }
    }

    private static void NotificationAPFull()
    {
        string message = TextManager.GetText("notification_ap_full");
        //--------体力未满且非第一次登陆游戏情况下发送----
        if (!NetworkManager.Instance.neverEnterGame && Player.AP < Constant.AP_MAX + DataManager.GetVipData(Player.Vip).ApPlus)
        {
            float time;
            // For example, if AP_MAX plus ApPlus is 120 and APFloat is 115.5, missingAP is 4.5 and
            // the delay is 4.5 times AP_RECOVER_INTERVAL seconds.
            float missingAP = (Constant.AP_MAX + DataManager.GetVipData(Player.Vip).ApPlus) - Player.APFloat;
            time = missingAP * Constant.AP_RECOVER_INTERVAL;
            
            DateTime apFullTime = DateTime.Now.AddSeconds(time);

            NotificationMessage(message, apFullTime, false);
        }
    }

    private static void NotificationNewVersion()
    {
        string message = TextManager.GetText("notification_new_version");
        // A one-shot notification exactly three days from now.
        DateTime newTime = DateTime.Now.AddDays(3);
        NotificationMessage(message, newTime, false);
    }

    /// <summary>
    /// 本地推送 - 每天推送
    /// </summary>
    /// <param name="message"></param>
    /// <param name="hour"></param>
    private static void NotificationMessage(string message, int hour, bool isRepeatDay, int specifyId = 0)
    {
        int Year = DateTime.Now.Year;
        int Month = DateTime.Now.Month;
        int Day = DateTime.Now.Day;

        // Today's date at the given hour, minutes and seconds zero; an hour outside 0 to 23 makes
        // this constructor throw.
        var newDate = new System.DateTime(Year, Month, Day, hour, 0, 0);
        NotificationMessage(message, newDate, isRepeatDay, specifyId);
    }

    /// <summary>
    /// 本地推送
    /// 安卓为毫秒格式
    /// </summary>
    /// <param name="message"></param>
    /// <param name="newDate">DateTime格式</param>
    /// <param name="isRepeatDay"></param>
    private static void NotificationMessage(string message, DateTime newDate, bool isRepeatDay, int specifyId = 0)
    {
        // Only repeating notifications are moved a day ahead; a one-shot date in the past keeps
        // its negative delay.
        if (newDate < DateTime.Now)
        {
            // 是否重复
            if (isRepeatDay)
            {
                newDate = newDate.AddDays(1);
            }
		}

        if(UnityEngine.Application.platform == RuntimePlatform.Android)
        {
            // A specifyId of zero or less takes the next counter id; a positive one is used as
            // given.
            if (specifyId <= 0)
            {
                notificationID = PlayerProfile.LoadAndroidNotificationID();
                AndroidJavaClass androidPlugin = new AndroidJavaClass(fullClassName);
                if (androidPlugin != null)
                {
                    if (isRepeatDay)
                    {
                        // 设置重复通知     第一个参数是标识
                        androidPlugin.CallStatic("SetRepeatingNotification", notificationID.ToString(), 
                                                ((long)(newDate - DateTime.Now).TotalMilliseconds).ToString(), message, 
                                                ((long)(24 * 3600 * 1000)).ToString(), mainActivityClassName);
                    }
                    else
                    {
                        //多长时间后发送 设置通知     第一个参数是标识
                        androidPlugin.CallStatic("SetNotification", notificationID.ToString(),
                                                ((long)(newDate - DateTime.Now).TotalMilliseconds).ToString(), message, mainActivityClassName);
                    }

                    // After MaxId the counter wraps to 0; saving it lets the next call, even in a
                    // later session, continue from there.
                    if (notificationID == MaxId)
                    {
                        notificationID = 0;
                    }
                    else
                    {
                        notificationID++;
                    }

                    PlayerProfile.SaveAndroidNotificationID(notificationID);
                    androidPlugin.Dispose();
                }
            }
            else
            { //---------指定ID------
                AndroidJavaClass androidPlugin = new AndroidJavaClass(fullClassName);
                if (androidPlugin != null)
                {
                    // Only the fixed-id path catches plugin exceptions, logging a warning and
                    // still disposing the class.
                    try
                    {
                        if (isRepeatDay)
                        {
                            // 设置重复通知     第一个参数是标识
                            androidPlugin.CallStatic("SetRepeatingNotification", specifyId.ToString(), ((long)(newDate - DateTime.Now).TotalMilliseconds).ToString(), message, ((long)(24 * 3600 * 1000)).ToString(), mainActivityClassName);
                        }
                        else
                        {
                            //多长时间后发送 设置通知     第一个参数是标识
                            androidPlugin.CallStatic("SetNotification", specifyId.ToString(), ((long)(newDate - DateTime.Now).TotalMilliseconds).ToString(), message, mainActivityClassName);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning(e.ToString());
                    }
                    androidPlugin.Dispose();
                }
            }
        } 
    }

    #endregion
}
