/*
 * Checks for a hardware lock through a D8 instance and reports each outcome as a message string
 * plus a success flag through one callback. Init locates the port, then runs the requested
 * conditions, where ReadDogleCode checks the lock's date against the local clock and decodes its
 * stored bytes as the lock code. TryGetDogle reuses one static instance and reads the values its
 * callback captured, which works because Init invokes the callback before returning.
 */
using SerDongle;
using System;
using System.Text;
using UnityEngine;
using SyvoZo;
public class DogleJudge : IController
{
    /// <summary>
    /// Number of bytes read from the lock's memory, and the size of the buffer that receives them.
    /// </summary>
    private uint byteLength = 40;

    /// <summary>
    /// Static, so every instance shares the port that FindPort last wrote here.
    /// </summary>
    private static string KeyPath;
    /// <summary>
    /// 当前狗子
    /// </summary>
    private static DogleJudge curDogle;
    public DogleJudge(Action<string, bool> CallbackEvent, params JungeCondition[] jungeCondition)
    {
        Action = CallbackEvent;
        Init(jungeCondition);
    }
    private D8 mD8;
    /// <summary>
    /// 初始化加密锁
    /// </summary>
    private void Init(params JungeCondition[] jungeCondition)
    {
        mD8 = new D8();
        // A zero result when probing index 1 is treated as more than one lock being present, so
        // Init reports failure and runs no condition.
        if (mD8.FindPort(1, ref KeyPath) == 0)
        {
            Action?.Invoke("系统中存在多把加密锁，只对默认的锁进行操作。", false);
            return;
        }
        if (mD8.FindPort(0, ref KeyPath) != 0)
        {
            Action?.Invoke("未找到加密锁,请插入加密锁后，再进行操作。", false);
            return;
        }
        // Stops at the first condition that succeeds, and with no conditions nothing is reported.
        foreach (var item in jungeCondition)
        {
            switch (item)
            {
                case JungeCondition.DogCode:
                    if (ReadDogleCode())
                        return;
                    break;
            }
        }
    }
    public Action<string, bool> Action;
    /// <summary>
    /// 读取并且比较加密锁
    /// </summary>
    private bool ReadDogleCode()
    {
        string password = "";
        // The password filled in here is needed by the date check and the memory read that follow.
        int mret = mD8.FindD8(0, "YOUR_DONGLE_KEY", ref password);
        if (mret != 0)
        {
            Action?.Invoke(string.Format("加密狗错误!错误码：{0}", mret), false);
            this.SendMsgTipCom(string.Format("{0}{1}", UIArch.Interface.GetSystem<MultiLanguageSystem>().GeTextData(20008).Content, mret), ShowStyleEnum.Custom);
            return false;
        }
        //以下2步是对加密锁的时间进行校验
        string nowTime = DateTime.Now.ToString("yyyy/MM/dd/HH/mm/ss");
        // A nonzero result ends the check with only a tip shown, without invoking Action.
        if (mD8.CheckDate(nowTime, password) != 0)
        {
            //致命错误，可能被修改了系统时间
            this.SendMsgTipCom(string.Format("{0}{1}", UIArch.Interface.GetSystem<MultiLanguageSystem>().GeTextData(20009).Content, mret), ShowStyleEnum.Custom);
            return false;
        }
        //以下读取40个字节数据
        byte[] readData = new byte[byteLength];
        mret = mD8.ReadEprom(readData, 0, byteLength, "ffffffff", "ffffffff", password);
        if (mret == 0)
        {
            //读取成功
            string dogCode = Encoding.Default.GetString(readData);
            Action?.Invoke(dogCode, true);
            return true;
        }
        else
        {
            Action?.Invoke(string.Format("读取失败，错误码：{0}", mret), false);
            return false;
        }
    }
    /// <summary>
    /// 填充校验条件
    /// </summary>
    /// <param name="CallbackEvent"></param>
    public void Judge(Action<string, bool> CallbackEvent, params JungeCondition[] jungeCondition)
    {
        // Replaces the previous callback before running the conditions again.
        Action = CallbackEvent;
        Init(jungeCondition);
    }

    /// <summary>
    /// 尝试获取锁
    /// </summary>
    /// <param name="dogleMessage"></param>
    /// <param name="jungeCondition"></param>
    /// <returns></returns>
    public static bool TryGetDogle(out string dogleMessage, params JungeCondition[] jungeCondition)
    {
        bool Succes = false;
        string msg = "";
        // The first call creates the shared instance, and later calls rerun Judge on it with a new
        // callback.
        if(curDogle==null)
            curDogle = new DogleJudge((o,x)=>
            {
                Succes = x;
                msg = o;
            }, jungeCondition);
        else
            curDogle.Judge((o, x) =>
            {
                Succes = x;
                msg = o;
            }, jungeCondition);
        // If no callback fired, this returns false with an empty message.
        dogleMessage = msg;
        return Succes;
    }

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
