/*
 * Declares two value-type records; PluginMessage carries a native pointer in an IntPtr field.
 */
using System;
using UnityEngine;

public struct ruby_data
{
    public int num1;
    public int num2;
    public string txt;
};

public struct PluginMessage
{
    public int eventdata;
    public int message_ipaddr;
    public int optlen;
    public IntPtr optdata;
};
