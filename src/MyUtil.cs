/*
 * Parses "year-month-day hour:minute:second" strings into DateTime values and reads the device's
 * unique identifier, returning an empty string if it cannot be read.
 */
using UnityEngine;
using System;

/**
 * @ingroup ay_Util
 */
/*! @class MyUtil
 * @brief 便利クラス
 * - ゲーム内で使われるユーティリティ関数をまとめたクラス
 */

public class MyUtil : MonoBehaviour
{
    /// <summary>
    /// The text must hold a date and a time separated by a single space, with parts split by '-'
    /// and ':'. Text after a second space is ignored. A missing part throws
    /// IndexOutOfRangeException, a non-numeric part makes int.Parse throw, and out-of-range values
    /// make the DateTime constructor throw. The default argument parses to year 9999, month 12, day
    /// 31 at 23:59:59.
    /// </summary>
    public static System.DateTime PhpTimeToUnityTime(string date_str = "9999-12-31 23:59:59")
    {        
        date_str = date_str.Trim();

        string[] time_temp = date_str.Split(' ');
		int year = 0, month = 0, day = 0;
		int hour = 0, minute = 0, second = 0;

        // 日付の生成
        string[] date_temp = time_temp[0].Split('-');
        year = int.Parse(date_temp[0]);
        month = int.Parse(date_temp[1]);
        day = int.Parse(date_temp[2]);

        string[] time_parts = time_temp[1].Split(':');
        hour = int.Parse(time_parts[0]);
        minute = int.Parse(time_parts[1]);
        second = int.Parse(time_parts[2]);

		return new System.DateTime(year, month, day, hour, minute, second);
    }

    /// <summary>
    /// Returns SystemInfo.deviceUniqueIdentifier, or an empty string when reading it throws or
    /// yields null or empty.
    /// </summary>
    public static string GetAndroidDeviceID()
    {
        string deviceId = string.Empty;

        // 通常のやり方でIDを取れるかの試行
        try
        {
            //
            // Androidではハードウェア依存による十分な一意性が保証されていないために、いくつかの端末ではnullが返ってくる。
            // ※ AndroidManifest.xmlにUSE_GET_ACCOUNTSの権限を付与することで対応可能な場合があります。
            // ※ http://answers.unity3d.com/questions/829317/why-systeminfodeviceuniqueidentifier-not-return-an.html
            //
            deviceId = SystemInfo.deviceUniqueIdentifier;

            // 成功すればここに来る
            UnityEngine.Debug.Log("DeviceID type1: " + deviceId);
        }
        // 失敗すればここに来る
        catch (Exception)
        {
            UnityEngine.Debug.Log("DeviceID type1: null");
        }

        if (!string.IsNullOrEmpty(deviceId))
        {
            return deviceId;
        }

        // それでもAndroid端末が返すIDが取れない場合、AndroidManifest.xmlにUSE_GET_ACCOUNTSの権限を付与とUnity側での対応が必要
        return string.Empty;
    }
}
