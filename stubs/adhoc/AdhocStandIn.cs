// Controls of the native ad-hoc plug-in stand-in (adhoc.c beside this file, built into libadhoc.so
// next to the program): the other devices in range, whether ad-hoc mode is on, and the calls made.
using System;
using System.Net;
using System.Runtime.InteropServices;

public static class AdhocStandIn
{
    [DllImport("adhoc")] static extern void AdhocStandInReset();
    [DllImport("adhoc")] static extern void AdhocStandInSetAvailable(int on);
    [DllImport("adhoc")] static extern void AdhocStandInAddPeer(int ip, int mode, int port);
    [DllImport("adhoc")] static extern IntPtr AdhocStandInLog();

    /// <summary>A fresh radio: no peers, ad-hoc mode on, nothing logged.</summary>
    public static void Reset() => AdhocStandInReset();
    /// <summary>Whether the device can enter ad-hoc mode (the init result the callback gets).</summary>
    public static bool Available { set => AdhocStandInSetAvailable(value ? 1 : 0); }
    /// <summary>A device in range hosting a match on the port.</summary>
    public static void AddHost(string ip, int port) => AdhocStandInAddPeer(Address(ip), 1, port);
    /// <summary>A device in range looking for a host on the port.</summary>
    public static void AddClient(string ip, int port) => AdhocStandInAddPeer(Address(ip), 2, port);
    /// <summary>The calls made, one a line ("create 1 port=25001", "select 1 192.168.0.2", ...).</summary>
    public static string Log => Marshal.PtrToStringUTF8(AdhocStandInLog());

    static int Address(string ip) => BitConverter.ToInt32(IPAddress.Parse(ip).GetAddressBytes(), 0);
}
