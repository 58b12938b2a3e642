/*
 * Serializable holder of two public string fields, read and written by field name.
 */
using System;

[Serializable]
public class StatusJSONDataVO
{
    public string MsgID;
    public string GameState;
}
