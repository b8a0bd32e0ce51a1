/*
 * Extension helpers that format numbers, convert between strings and bytes in several encodings,
 * hash to uppercase hex MD5, and cut or parse strings.
 */
using System;
using System.Text;
using System.Globalization;
using System.Security.Cryptography;

/*
* UTF-8 編碼範圍  字元位數
* 000000-00007F	1個字元
* 000080-0007FF	2個字元
* 000800-00FFFF	3個字元

* 10FFFF以上的編碼並非有效的字元編碼區域，它為UTF-16[註 10]編碼機制所保留。
*/

public static class StringUtil
{
    #region 數字轉字串
    public static string ToMoneyString(this ulong value)
    {
        // Zero is special-cased because "#,#" renders 0 as an empty string; 1234567 becomes
        // "1,234,567" with commas in any culture.
        return value > 0 ? value.ToString("#,#", CultureInfo.InvariantCulture) : "0";
    }

    public static string ToMoneyString(this uint value)
    {
        return value > 0 ? value.ToString("#,#", CultureInfo.InvariantCulture) : "0";
    }

    /// <summary>
    /// 固定長度 00#
    /// </summary>
    /// <param name="num"></param>
    /// <param name="totalwidth">總長</param>
    /// <returns></returns>
    public static string PadLeftZero(int num, byte totalwidth)
    {
        // Pads only: 7 with width 3 gives "007", while 12345 stays whole.
        return num.ToString().PadLeft(totalwidth, '0');
    }
    #endregion

    public static byte[] ToBytes(this string value)
    {
        // UTF-16 little-endian, two bytes per char; ToText reverses it.
        return Encoding.Unicode.GetBytes(value);
    }

    /// <summary>
    /// 轉換成轉UTF8 byte[]陣列
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static byte[] ToUTF8Bytes(this string value)
    {
        return Encoding.UTF8.GetBytes(value);
    }

    /// <summary>
    /// 轉換MD5用的function
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static string ToMD5(this byte[] value)
    {
        MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();
        // 先進行一次MD5的HASH  
        byte[] hashValue = MD5.ComputeHash(value);
        string hashStr = string.Empty;
        // 再進行HEX,大寫的  
        for (int i = 0; i < hashValue.Length; i++)
        {
            // Each byte becomes two uppercase hex digits; for example 0x0A gives "A", padded to
            // "0A".
            hashStr += Convert.ToString(hashValue[i], 16).ToUpper().PadLeft(2, '0');
        }
        // Sixteen bytes already give 32 characters, so this pad does not change the result.
        return hashStr.PadLeft(32, '0');
    }

    /// <summary>
    /// 轉換成字串
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static string ToText(this byte[] value)
    {
        return Encoding.Unicode.GetString(value);
    }

    public static string ToDefaultText(this byte[] value)
    {
        // Encoding.Default depends on the platform, so results can differ between machines.
        return Encoding.Default.GetString(value);
    }

    /// <summary>
    /// 轉換MD5用的function
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static string ToMD5(this string value)
    {
        // Hashes UTF-8 bytes, not the UTF-16 bytes of ToBytes, so the two routes give different
        // hashes.
        return Encoding.UTF8.GetBytes(value).ToMD5();
    }

    public static string Get8Char(this string value)
    {
        // Throws for strings shorter than eight characters.
        return value.Substring(0, 8);
    }

    public static string GetLengthCharFromEnd(this string value, int length)
    {
        // "abcdef" with length 3 gives "def"; a shorter string is returned whole.
        if (value.Length >= length)
            return value.Substring(value.Length - length, length);
        else
            return value.Substring(0, value.Length);
    }

    /// <summary>
    /// 真實做型轉換
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int ToInt(this string value)
    {
        try
        {
            // Null converts to 0; text that is not a whole number or is out of Int32 range throws
            // and is caught, also giving 0.
            return Convert.ToInt32(value);
        }
        catch { return 0; }
    }
}
