/*
 * Static helpers that switch the game to full screen and format a count of seconds as zero-padded
 * hours, minutes and seconds.
 */
using UnityEngine;

public class Util_Tool : MonoBehaviour {
        public static void FullScreen()
        {
            Resolution[] resolutions = Screen.resolutions;
            int i = resolutions.Length - 1;

            // Passing true applies the chosen resolution in full-screen mode.
            Screen.SetResolution(resolutions[i].width, resolutions[i].height, true);
            Screen.fullScreen = true;
       }

    /// <summary>
    /// 时间转化 例程:12小时13分14秒
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    public static string TimeConvertStr2(int t)
    {
        string tr = null;
        int hour = t / 3600;
        // Minutes wrap at 60 after whole hours are removed; e.g. t = 3725 gives hour 1, minute 62
        // % 60 = 2 and second 5, so this returns 01小时02分05秒.
        int minute = t / 60 % 60;
        int second = t % 60;
        string h = (hour < 10) ? ("0" + hour) : ("" + hour);
        string m = (minute < 10) ? ("0" + minute) : ("" + minute);
        string s = (second < 10) ? ("0" + second) : ("" + second);
        tr = h + "小时" + m + "分" + s + "秒";
        return tr;
    }
    /// <summary>
    /// 时间转化 例程:12:13:14
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    public static string TimeConvertStr(int t)
    {
        string tr = null;
        int hour = t / 3600;
        int minute = t / 60 % 60;
        int second = t % 60;
        // A leading zero is added only below 10, so 3725 gives 01:02:05 and 360000 gives
        // 100:00:00.
        string h = (hour < 10) ? ("0" + hour) : ("" + hour);
        string m = (minute < 10) ? ("0" + minute) : ("" + minute);
        string s = (second < 10) ? ("0" + second) : ("" + second);
        tr = h + ":" + m + ":" + s;
        return tr;
    }
}
