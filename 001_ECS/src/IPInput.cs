using System;
using SyvoZo;
using TMPro;
using UnityEngine;

public class IPInput : MonoBehaviour, IController
{
    public TMP_InputField one;
    public TMP_InputField two;
    public TMP_InputField three;
    public TMP_InputField four;
    public TMP_InputField five;
    public void Open()
    {
        one.text = "";
        two.text = "";
        three.text = "";
        four.text = "";
        five.text = "";
    }

    /// <summary>
    /// True when any of the five fields has no text; PLCPathEditor checks this before it calls
    /// GetIP.
    /// </summary>
    public bool IsAnOptionIsEmpty()
    {
        if (five.text.Length == 0 || four.text.Length==0|| three.text.Length == 0|| two.text.Length == 0|| one.text.Length == 0)
        {
            return true;
        }
        else
        {
            return false;
        }

    }
    public void SetData(string ip)
    {
        if (String.IsNullOrEmpty(ip))
        {
            Open();
            return;
        }

        string[] ips = ip.Split(".");
        // Fewer than four dot-separated parts clears every field; parts after the fourth are
        // ignored.
        if (ips.Length<4)
        {
            Open();
            return;
        }
        one.text=ips[0];
        two.text=ips[1];
        three.text=ips[2];
        // The port follows a comma in the fourth part; with no comma the fifth field is cleared.
        string[] IPS = ips[3].Split(",");
        four.text=IPS[0];
        five.text=IPS.Length>1?IPS[1]:"";

    }
    public string GetIP()
    {
        if (String.IsNullOrEmpty(one.text)||String.IsNullOrEmpty(two.text)||String.IsNullOrEmpty(three.text)||String.IsNullOrEmpty(four.text)||String.IsNullOrEmpty(five.text))
        {
            this.SendEvent<ShowMsgBoxCommand>(new ShowMsgBoxCommand(ShowStyleEnum.ShowMsgBox_Delay, "请补齐连接串"));
            // Returns an empty string after the message, so callers get no partial address.
            return "";
        }
        return one.text + "." + two.text + "." + three.text + "." + four.text + "," + five.text;
    }

    public void Event_OnValueChange(int t_inputIndex)
    {
        switch (t_inputIndex)
        {
            case 0:
                // Length above 2 means three characters; the fifth field has no next field, so
                // index 4 falls to default.
                if (one.text.Length>2)
                {
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(two.gameObject);
                }
                break;
            case 1:
                if (two.text.Length>2)
                {
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(three.gameObject);
                }
                break;
            case 2:
                if (three.text.Length>2)
                {
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(four.gameObject);
                }
                break;
            case 3:
                if (four.text.Length>2)
                {
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(five.gameObject);
                }
                break;
            default:
                break;
        }

    }

    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}
