/*
 * Static helpers used across the client: TryReadDic reads typed values from Photon parameter
 * dictionaries and plain byte-keyed dictionaries without throwing, FormatMoney and SecondFormat
 * turn numbers into display text, and ToQualityColor maps a quality code to a colour on
 * GameManager.Instance. The static constructor parses the three money colours before any member is
 * first used.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hope.Common.Meta.Model;
using UnityEngine;

public static class GameUtils
{
    /// <summary>
    /// Returns false when the key is missing or the value cannot be cast; in both cases v is
    /// default. The cast unboxes, so the stored type must match exactly: a boxed byte read as int
    /// throws, is caught, is logged and returns false.
    /// </summary>
    public static bool TryReadDic<T1>(this Dictionary<byte, object> dic, byte key, out T1 v)
    {
        v = default(T1);
        try
        {
            if (dic.TryGetValue(key, out object o))
            {
                v = (T1) o;
                return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogFormat("读取Dic失败. key={0},ValueType={1},{2}", key, v, e.Message);
        }

        return false;
    }

    /// <summary>
    /// Copies every entry into a new plain dictionary. The source is keyed by byte, so Add never
    /// meets a duplicate key.
    /// </summary>
    public static Dictionary<byte, object> ToDic(this ParameterDictionary dic)
    {
        Dictionary<byte, object> d = new Dictionary<byte, object>();

        foreach (var entry in dic)
        {
            d.Add(entry.Key,entry.Value);
        }

        return d;
    }

    /// <summary>
    /// Same behaviour as the Dictionary overload, for Photon's ParameterDictionary.
    /// </summary>
    public static bool TryReadDic<T1>(this ParameterDictionary dic, byte key, out T1 v)
    {
        v = default(T1);
        try
        {
            if (dic.TryGetValue(key, out object o))
            {
                v = (T1) o;
                return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogFormat("读取Dic失败. key={0},ValueType={1},{2}", key, v, e.Message);
        }

        return false;
    }


    public static Color 百万颜色;
    public static Color 千万颜色;
    public static Color 亿级颜色;

    /// <summary>
    /// If a hex string fails to parse, the colour stays at its default value.
    /// </summary>
    static GameUtils()
    {
        ColorUtility.TryParseHtmlString("#0dcce8", out 百万颜色);
        ColorUtility.TryParseHtmlString("#e87e0d", out 千万颜色);
        ColorUtility.TryParseHtmlString("#e8e50d", out 亿级颜色);
    }

    /// <summary>
    /// Holds for non-negative input.
    /// </summary>
    public static bool IsOdd(int num)
    {
        return num % 2 == 1;
    }

    /// <summary>
    /// Formats with thousands separators in the current culture. Amounts from 1,000,000 to
    /// 9,999,999 get one colour, up to 99,999,999 a second, and up to 999,999,999,999 a third;
    /// 25,000,000 gets 千万颜色, while amounts below a million or above the top bound, negatives
    /// included, stay white.
    /// </summary>
    public static void FormatMoney(long money, out string str, out Color color)
    {
        str = money.ToString("N0");
        color = Color.white;
        if (money >= 1000000 && money <= 9999999)
        {
            color = 百万颜色;
        }
        else if (money >= 10000000 && money <= 99999999)
        {
            color = 千万颜色;
        }
        else if (money >= 100000000 && money <= 999999999999)
        {
            color = 亿级颜色;
        }
    }

    /// <summary>
    /// Zero and negative input give "00:00:00". At one day or more a day count comes first: 90061
    /// becomes "1天01:01:01", while 3600 becomes "01:00:00".
    /// </summary>
    public static string SecondFormat(int second)
    {
        if (second <= 0)
        {
            return "00:00:00";
        }


        TimeSpan ts = TimeSpan.FromSeconds(second);
        string t = "";
        if (second >= 86400)
        {
            t += (ts.ToString("%d") + "天");
        }

        t += ts.ToString(@"hh\:mm\:ss");
        return t;
    }
    
    /// <summary>
    /// Green, blue and red map to the colours of the same name on GameManager; every other code
    /// gets the white one. GameManager.Instance must already exist.
    /// </summary>
    public static Color ToQualityColor(this QualityTypeCode qualityTypeCode)
    {
        if (qualityTypeCode == QualityTypeCode.绿色)
        {
            return GameManager.Instance.绿色颜色;
        }
        else if (qualityTypeCode == QualityTypeCode.蓝色)
        {
            return GameManager.Instance.蓝色颜色;
        }
        else if (qualityTypeCode == QualityTypeCode.红色)
        {
            return GameManager.Instance.红色颜色;
        }
        return GameManager.Instance.白色颜色;
    }
}
