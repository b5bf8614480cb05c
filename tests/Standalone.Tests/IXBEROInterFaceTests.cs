/*
 * Drives the serial-device layer without hardware. Raw bytes go into RFFrames, or into
 * CEVIF.SP_DataReceived through the private CIF field of a UartPort, as if they came off the wire.
 * The tests then read back split frames, parsed type/value pairs, and the replies seen by
 * CheckLogin and getRepeadValue. Replies expire after a while, so the sleeps decide which side of
 * that window a read falls on.
 */
using System.Reflection;
using System.Threading;
using IXBEROInterFace;
using NorreVo;
using Xunit;

public class IXBEROInterFaceTests
{
    [Fact]
    public void RFFramesSplitsTheStreamAndWaitsForIncompleteFrames()
    {
        var rf = new RFFrames();
        // The leading 0x00 and the bytes between the expected frames are not returned. The stream
        // ends with 55 C1 and no third byte, which stays buffered.
        rf.dataIn(new byte[] { 0x00, 0x55, 0xC5, 0x03, 0x55, 0xC0, 0xAA, 0xC1, 0x0F, 0x4F, 0x4B, 0x12, 0x01, 0xCC, 0x33, 0xC3, 0x3C, 0x55, 0xC1 });
        Assert.Equal(new byte[] { 0x55, 0xC5, 0x03 }, rf.getFrame());
        Assert.Equal(new byte[] { 0x55, 0xC0 }, rf.getFrame());
        Assert.Equal(new byte[] { 0xAA, 0x12, 0x01 }, rf.getFrame());
        // Null means no complete frame is buffered. The partial 55 C1 is kept, not dropped, and
        // completes once 0x07 arrives.
        Assert.Null(rf.getFrame());
        rf.dataIn(new byte[] { 0x07 });
        Assert.Equal(new byte[] { 0x55, 0xC1, 0x07 }, rf.getFrame());
    }

    [Theory]
    [InlineData(new byte[] { 0x55, 0xC5, 0x03 }, "ev", 3)]
    [InlineData(new byte[] { 0x55, 0xC0 }, "hand", -1)]
    [InlineData(new byte[] { 0xAA, 0x12, 0x01 }, "scr", 9)]
    [InlineData(new byte[] { 0xAA, 0x0F, 0x01 }, "scr", -1)]
    public void FramesMapToTheirTypeAndValue(byte[] frame, string type, int value)
    {
        // The last case keeps the first byte of the scr case but changes the second, and the value
        // falls back to -1.
        var dr = new DataRepead(frame);
        Assert.Equal(type, dr.type);
        Assert.Equal(value, dr.value);
    }

    [Fact]
    public void FreshStaffReplyAnswersCheckLoginAndAStaleOneIsDropped()
    {
        var up = new UartPort(ev => { }, status => { }, (jindu, title) => { });
        // CIF is private, so reflection reaches the receive side, and feeding SP_DataReceived
        // simulates the device answering.
        var cif = (CEVIF)typeof(UartPort).GetField("CIF", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(up);
        try
        {
            cif.SP_DataReceived(new byte[] { 0x55, 0xC1, 0x00 });
            Thread.Sleep(500);
            // A reply 500 ms old still counts, so CheckLogin answers 0x00.
            Assert.Equal(0x00, up.CheckLogin(new byte[9]));

            cif.SP_DataReceived(new byte[] { 0x55, 0xC1, 0x00 });
            Thread.Sleep(6000);
            // After 6 s the same reply is treated as stale and discarded, so CheckLogin returns
            // 0xFF.
            Assert.Equal(0xFF, up.CheckLogin(new byte[9]));
        }
        finally
        {
            up.Dispose();
        }
    }

    [Fact]
    public void RepliesQueuedWhileACallerReadsThemAreEachReadOnce()
    {
        var up = new UartPort(ev => { }, status => { }, (jindu, title) => { });
        var cif = (CEVIF)typeof(UartPort).GetField("CIF", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(up);
        const int sent = 5000;
        int read = 0;
        try
        {
            var end = System.DateTime.Now.AddSeconds(30);
            // The device sends func replies (55 C6 00) while this thread reads them, at most 100 ahead.
            var device = new Thread(() => { for (int i = 1; i <= sent; i++) { cif.SP_DataReceived(new byte[] { 0x55, 0xC6, 0x00 }); while (i - Volatile.Read(ref read) > 100 && System.DateTime.Now < end) Thread.Sleep(1); } });
            device.Start();
            // The 30 s deadline bounds both loops, so a lost reply fails the assertion instead of
            // hanging. A 0 from getRepeadValue counts one consumed reply.
            while (read < sent && System.DateTime.Now < end)
                if (cif.getRepeadValue("func") == 0) read++;
            device.Join();
            // After the device thread stops, a short pause lets the last replies arrive before the
            // drain loop takes what is still queued. Exactly 5000 reads shows none was lost or
            // read twice.
            Thread.Sleep(300);
            while (cif.getRepeadValue("func") == 0) read++;
            Assert.Equal(sent, read);
        }
        finally
        {
            up.Dispose();
        }
    }

    [Fact]
    public void SendOnAClosedPortReportsFailure()
    {
        var up = new UartPort(ev => { }, status => { }, (jindu, title) => { });
        try
        {
            // The port was never opened, so the send must report 0x00.
            Assert.Equal(0x00, up.portSendDat(new byte[] { 0x73, 0x40 }, 2));
        }
        finally
        {
            up.Dispose();
        }
    }

    [Fact]
    public void ModbusCrc16StartsAtBeginAndPutsTheLowByteFirst()
    {
        // The Modbus CRC-16 of 01 03 00 00 00 01 is 0x0A84, returned low byte first as 84 0A. The
        // second call skips two leading FF bytes through the start offset and gets the same
        // result.
        Assert.Equal(new byte[] { 0x84, 0x0A }, UartPort.GetModbusCrc16(new byte[] { 0x01, 0x03, 0x00, 0x00, 0x00, 0x01 }, 0));
        Assert.Equal(new byte[] { 0x84, 0x0A }, UartPort.GetModbusCrc16(new byte[] { 0xFF, 0xFF, 0x01, 0x03, 0x00, 0x00, 0x00, 0x01 }, 2));
    }
}
