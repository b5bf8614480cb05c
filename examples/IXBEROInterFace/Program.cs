// Example for IXBEROInterFace: plays the rating terminal by handing the driver the bytes the device
// would send (CEVIF.SP_DataReceived is the driver's own input point), and prints what comes back.
using System;
using System.Reflection;
using System.Threading;
using IXBEROInterFace;
using NorreVo;

class Program
{
    static void Main()
    {
        var up = new UartPort(
            ev => Console.WriteLine("rating: " + ev),
            status => Console.WriteLine("link: " + status),
            (jindu, title) => Console.WriteLine("progress: " + title + " " + jindu));
        // UartPort keeps its CEVIF private; no port is opened, so nothing is written to a device.
        var cif = (CEVIF)typeof(UartPort).GetField("CIF", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(up);
        Console.WriteLine("device type: " + up.GetDeviceType() + ", port " + up.getStatue());

        // A customer presses key 4 (55 C5 04), then the staff check answers "ok" (55 C1 00).
        cif.SP_DataReceived(new byte[] { 0x55, 0xC5, 0x04, 0x55, 0xC1, 0x00 });
        Thread.Sleep(500);
        Console.WriteLine("CheckLogin with the reply: 0x" + up.CheckLogin(new byte[9]).ToString("X2"));

        // A screen-ack frame (AA C1 0F 4F 4B 12 01 CC 33 C3 3C) and a rating 5 in one read.
        cif.SP_DataReceived(new byte[] { 0xAA, 0xC1, 0x0F, 0x4F, 0x4B, 0x12, 0x01, 0xCC, 0x33, 0xC3, 0x3C, 0x55, 0xC5, 0x05 });
        Thread.Sleep(500);
        Console.WriteLine("screen ack value: " + cif.getRepeadValue("scr"));

        // A staff reply nobody asks for goes stale and is dropped, so it cannot answer a later check.
        cif.SP_DataReceived(new byte[] { 0x55, 0xC1, 0x00 });
        Thread.Sleep(6000);
        Console.WriteLine("CheckLogin after a stale reply: 0x" + up.CheckLogin(new byte[9]).ToString("X2"));

        up.Dispose();
        Console.WriteLine("done");
    }
}
