/*
 * Chooses the game language at startup. A saved PlayerPrefs choice is reused unless it is empty or
 * "English". In that case the system language is read, mapped to a CHS, CHT, ENG or JPN code for
 * the platform, then saved and applied.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 初始化游戏时检测系统内置语言，并设置为游戏默认语言
/// </summary>
public static class UseSystemLangByDefault
{
    static Dictionary<string, int> qt;

    /// <summary>
    /// 检测系统语言并设置为游戏语言
    /// </summary>
    /// <returns></returns>
    public static string CheckAndSet()
    {
        string localLan = PlayerPrefs.GetString("GameLanguage", string.Empty);
        // The codes this method saves never equal "English", so once detection has run, the saved
        // code is reused on later starts.
        if (localLan == string.Empty || localLan == "English")
        {
            string lanstring = LanguagePlugin.GetSystemCurrentLanguage();
            Debug.Log("-Language-: " + lanstring);

            // iOS tags are matched by prefix, so "zh-Hans-CN" gives CHS; Android needs exact
            // Chinese tags, so "zh_HK" falls through to ENG.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                //简体中文zh-Hans-CN 台湾zh-Hant-TW 香港zh-Hant-HK
                if (lanstring.StartsWith("zh-Hans"))
                    lanstring = "CHS";
                else if (lanstring.StartsWith("zh-Hant"))
                    lanstring = "CHT";
                else if (lanstring.StartsWith("en"))
                    lanstring = "ENG";
                else if (lanstring.StartsWith("ja"))
                    lanstring = "JPN";
                else
                    lanstring = "ENG";
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                //简体中文 zh_CN 台湾 zh_TW
                if (lanstring == "zh_CN" || lanstring == "zh")
                    lanstring = "CHS";
                else if (lanstring == "zh_TW")
                    lanstring = "CHT";
                else if (lanstring.StartsWith("en"))
                    lanstring = "ENG";
                else if (lanstring.StartsWith("ja"))
                    lanstring = "JPN";
                else
                    lanstring = "ENG";
            }
            else
            {
                // Other platforms report language names; "Chinese" maps to CHT and any unlisted
                // name maps to ENG.
                switch (lanstring)
                {
                    case "Chinese":
                        lanstring = "CHT";
                        break;
                    case "English":
                        lanstring = "ENG";
                        break;
                    case "Japanese":
                        lanstring = "JPN";
                        break;
                    default:
                        lanstring = "ENG";
                        break;
                }
            }

            PlayerPrefs.SetString("GameLanguage", lanstring);
            Localization.language = lanstring;
            // The preference and language are already set when this throws, which happens when the
            // first known language name is longer than three characters.
            if (Localization.knownLanguages[0].Length > 3)
            {
                //会覆盖NGUI的Localization.txt里语言列表，因为语言可以删改。自设的缩写不能多余3个字符
                throw new System.Exception("别提交NGUI的Localization.txt语言文件，删掉它");
            }
            return lanstring;
        }
        Localization.language = localLan;
        return localLan;
    }
}
