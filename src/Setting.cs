/*
 * Reads key=value lines from setting.txt into a static dictionary when Init runs. The values are
 * then served as strings or ints, with a default from the caller. On mobile platforms the file is
 * never read, so every lookup returns its default.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class Setting
{
    /// <summary>
    /// Only Init fills this. Running Init again adds and overwrites entries but never removes keys.
    /// </summary>
    public static Dictionary<string, string> mSettingDic = new Dictionary<string, string>();

    public static bool HasSetting()
    {
        /// 移植到移动端的设置项 默认不存在配置文件
        if (Application.isMobilePlatform)
        {
            return false;
        }
        return File.Exists("setting.txt");
    }

    public static void Init()
    {
        if (HasSetting())
        {
            // The text is split on '\n' only; a trailing '\r' on a line is removed later by Trim.
            string text = File.ReadAllText("setting.txt");
            string[] lines = text.Split(new char[]
            {
                '\n'
            });

            foreach (string line in lines)
            {
                if (!line.Contains("="))
                {
                    continue;
                }

                // The split stops at two parts, so the value may contain '='. For example, "a =
                // b=c" gives the key "a" and the value "b=c".
                string[] parts = line.Split(new char[]
                {
                    '='
                }, 2);
                if (parts.Length != 2)
                {
                    continue;
                }
                string key = parts[0].Trim();
                string value = parts[1].Trim();

                // When a key appears more than once, the last line wins.
                if (mSettingDic.ContainsKey(key))
                {
                    mSettingDic[key] = value;
                }
                else
                {
                    mSettingDic.Add(key, value);
                }
            }
        }
    }

    public static string GetString(string key, string def)
    {
        string res;
        if (mSettingDic.Count > 0 && (mSettingDic.TryGetValue(key, out res)))
        {
            return res;
        }
        return def;
    }

    /// <summary>
    /// Returns def when the key is missing or its value isn't a whole number. For example, "12"
    /// gives 12, but "12.5" or "" gives def.
    /// </summary>
    public static int GetInt(string key, int def)
    {
        int value = 0;
        string res;

        if (mSettingDic.Count > 0 && mSettingDic.TryGetValue(key, out res))
        {
            if (int.TryParse(res, out value))
            {
                return value;
            }
        }

        return def;
    }
}
