// Stands in for the analytics SDK (Statistics): each call is written to the log and nothing is kept.
using System.Collections.Generic;
using UnityEngine;

public class Statistics
{
    static void Send(string what)
    {
        Debug.Log("Statistics: " + what);
    }

    public static void OnStart()
    {
        Send("start");
    }

    public static void OnEnd()
    {
        Send("end");
    }

    public static void SetAccount(string account, string game, string company)
    {
        Send(string.Format("account {0} {1} {2}", account, game, company));
    }

    public static string GetDeviceID()
    {
        return DeviceInterface.GetDeviceID();
    }

    public static void OnMission(int type, string mission, string state)
    {
        Send(string.Format("mission {0} {1} {2}", type, mission, state));
    }

    public static void UseItem(string item, int number)
    {
        Send(string.Format("item {0} {1}", item, number));
    }

    public static void OnPay(bool success, string orderId, string name, float price, int number, string payType)
    {
        Send(string.Format("pay {0} {1} {2} {3} {4} {5}", success, orderId, name, price, number, payType));
    }

    public static void OnEvent(string name, Dictionary<string, object> data)
    {
        Send("event " + name + " " + string.Join(",", data));
    }

    public static void OnReward(int type, string name)
    {
        Send(string.Format("reward {0} {1}", type, name));
    }
}
