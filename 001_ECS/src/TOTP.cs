/*
 * Builds time-based six-digit codes and account signatures from the UTC clock alone. DefaultTotp
 * and DynAccountSignature derive a key string from square-root digits of date values, Base64 it,
 * drop the padding and reorder it by hour with HourConfuse. They then pass it to Totp, which
 * hashes a time counter with Hotp and truncates the hash. Both results change with the hour and
 * the time step.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public class TOTP
{
    //获取开根号后小数部分的数字列表，按照密码本规则转换
    public static string[] GetPwdnum(int num, int[] order)
    {
        // Digits come from the fractional part of √num as text with its first character cut, so
        // index 0 is the separator and orders pick from 1 up. Example: √2 gives ".4142135…", and
        // {2,4,7,1,3,6} picks "125443". A perfect square leaves an empty string, and the indexing
        // throws.
        double fac = Math.Pow(num, 0.5);//用开根号代替后天八卦和阶乘运算
        string pwd_num_str = (fac - (int)fac).ToString();
        string pwd_num_str_error = pwd_num_str;
        int start = 1;
        int end = pwd_num_str.Length - start;
        pwd_num_str = pwd_num_str_error.Substring(start, end);//截掉最前面的几位数
        char[] charList = new char[order.Length];
        for (int i = 0; i < order.Length; i++)
        {
            charList[i] = pwd_num_str[order[i]];//随机数不能超过order的总长度
        }
        string result = string.Join("", charList);
        return new string[] { result, pwd_num_str };
    }

    public static byte[] Hotp(byte[] key, int counter)
    {
        byte[] value = BitConverter.GetBytes(counter);//正常是8个字节，只有4个字节就要转成8字节模式
        byte[] new_value = new byte[8];
        for (int i = 0; i < value.Length; i++)//正常是8个字节，只有4个字节就要转成8字节模式
        {
            new_value[i] = value[i];
        }

        //用HmacSHA1 结合new_value进行加密
        byte[] hash_bytes = new HMACSHA1(key).ComputeHash(new_value);
        return hash_bytes;
    }

    private static int truncate(byte[] hash_bytes)
    {
        // The low nibble of the last byte picks an offset of 0–15, so the 4-byte window ends at
        // index 18 or earlier in the 20-byte hash; the mask clears the sign bit. Example: a last
        // byte of 0x5A reads bytes 10–13.
        int offset_bits = hash_bytes[hash_bytes.Length - 1] & 0xF;
        int p = BitConverter.ToInt32(hash_bytes[offset_bits..(offset_bits + 4)]) & 0x7FFFFFFF;
        return p;
    }

    //根据HMAC算法HASH结果动态获取成6位数字
    public static int Totp(string string_key, int time_step = 30)
    {
        var key = Encoding.ASCII.GetBytes(string_key);
        // The counter is UTC seconds since 1970, rounded to an int and integer-divided by
        // time_step; % 1000000 keeps the code in 0–999999.
        int counter = Convert.ToInt32((DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds) / time_step;
        var int_hotp = truncate(Hotp(key, counter));
        return int_hotp % 1000000;
    }
    public static byte[] HexStrToBytes(string hex_str)
    {
        int length = hex_str.Length / 2;
        byte[] result = new byte[length];
        for (int i = 0; i < length; i++)
        {
            byte num = Convert.ToByte(hex_str.Substring(i * 2, 2), 16);
            result[i] = num;
        }
        return result;
    }

    //根据时间打乱key的混淆方法增加混淆度
    //每2个小时就会动态改变整体结果
    public static string HourConfuse(string key, int hour, int n = 2)
    {
        // split_index rounds hour down to a multiple of n and must not exceed the key length. The
        // result is the right part without its first character, then the left part without its
        // first, then the left's first, then the right's first. Example: "ABCDEFGH" with hour 7
        // splits at 6 and returns "H"+"BCDEF"+"A"+"G" = "HBCDEFAG".
        int split_index = hour / n * n;
        int lenght = key.Length;
        string left_shift_str = key[..split_index];
        string right_shift_str = key[split_index..];
        string left_shift = "";
        string left_shift_first = "";
        string right_shift = "";
        string right_shift_end = "";
        if (right_shift_str.Length > 0)
        {
            left_shift = right_shift_str[1..];
            right_shift_end = right_shift_str[0..(1 - 0)];
        }
        if (left_shift_str.Length > 0)
        {
            right_shift = left_shift_str[1..];
            left_shift_first = left_shift_str[0..(1 - 0)];
        }
        string res = left_shift + right_shift + left_shift_first + right_shift_end;
        return res;
    }

    //由当前时间生成动态密码
    //无需额外初始密钥，即开即用
    public static string DefaultTotp()
    {
        var date = DateTime.UtcNow;
        string bankey = GetPwdnum(date.Year % 100 * 10000 + date.Month * 100 + date.Day, new int[] { 2, 4, 7, 1, 3, 6 })[0];
        string ckey = GetPwdnum(date.Month * 10000 + date.Day * 100 + date.Hour, new int[] { 1, 3, 6, 2, 4, 7 })[0];
        string enkey = $"{bankey}-ser!renas-{ckey}";
        var key_enkey = Convert.ToBase64String(Encoding.ASCII.GetBytes(enkey));
        // The key string is 23 ASCII bytes, so its Base64 form ends in one '=' that the range cuts
        // off. A length divisible by 3 would make IndexOf return -1, and the range would throw. D6
        // pads a code such as 4271 to "004271".
        int totp = Totp(HourConfuse(key_enkey[..(key_enkey.IndexOf("=") - 0)], date.Hour, n: 2), time_step: 180);
        return $"{totp:D6}";
    }

    //动态配置。无需额外初始信息和密钥，即开即用
    public static string DynAccountSignature(string account, string prod = "zhvr001")
    {
        var data = DateTime.UtcNow;
        int key2 = data.Month * 6 + data.Day * 3 + data.Hour;
        string ckey = GetPwdnum(data.Year % 100 * 10000 + data.Month * 100 + data.Day, new int[] { 2, 4, 7, 1, 3, 6 })[0];
        string ckey2 = GetPwdnum(data.Month * 10000 + data.Day * 100 + data.Hour, new int[] { 1, 3, 6, 2, 4, 7 })[0];
        string enkey = $"{ckey}-renas!ser-{ckey2}";
        var key_enkey = Convert.ToBase64String(Encoding.ASCII.GetBytes(enkey));
        // The code times key2 stays within int: at most 999999 × 188 when month, day and hour are
        // at their maxima. The product followed by prod keys HMAC-SHA512 over the account, and the
        // 64-byte hash is Base64 encoded.
        int totp = Totp(HourConfuse(key_enkey[..(key_enkey.IndexOf("=") - 0)], data.Hour, n: 2), time_step: 600) * key2;
        return Convert.ToBase64String(new HMACSHA512(Encoding.UTF8.GetBytes(totp + prod)).ComputeHash(Encoding.UTF8.GetBytes(account)));
    }
}
