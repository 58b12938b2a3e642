/*
 * One rider's values as a JSON message carries them; deserialization fills the public fields by
 * name.
 */
using System;

/// <summary>
/// 一个骑手的数据 (MsgID "1")
/// </summary>
[Serializable]
public class BicycleJSONDataVO
{
    public string MsgID;
    public int ID;
    //"机器名,玩家名"
    public string userName;
    //km/h
    public float speed;
    public float forceLeft;
    public float forceRight;
    public int steps;
    public float calories;
}
