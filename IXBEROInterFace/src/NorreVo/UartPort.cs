/*
 * Talks to a display device over a serial port. FindUart probes every port at two baud rates and
 * records in DeviceType which reply came back. Most command methods use that field to pick a byte
 * format, or to send nothing. Replies reach the CIF object through a DataReceived handler, and
 * query methods read them back from CIF after a fixed sleep. Picture upload packs JPEGs from a
 * downpic folder into one file with an offset table and a CRC, then streams it in 128-byte blocks
 * and reports progress through the Porgress callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.IO;
using System.Threading;

namespace NorreVo
{
    /// <summary>
    /// Command methods block the caller with Thread.Sleep, usually 200 to 500 ms per command and
    /// many seconds for an upload. None of them opens the port, so FindUart must have returned 0xff
    /// first; otherwise writes on the closed SerialPort throw or are logged as failures.
    /// </summary>
    public class UartPort : IDisposable
    {
        public delegate void ReturnEv(string dat);
        public delegate void OnlineStatu(string statu);

        /// <summary>
        /// Receives a completion fraction from 0.0 to 1.0 and a title; writeIclFileC passes an
        /// empty title for the steps in between.
        /// </summary>
        public delegate void Porgress(double jindu,string title);

        public ReturnEv EvDat;
        public OnlineStatu O_Send;

        /// <summary>
        /// DownStaffPic and writeIclFileC invoke this without a null check, so the constructor's
        /// jindu argument must not be null if pictures are uploaded.
        /// </summary>
        Porgress ShowDlg;
        /// <summary>
        /// Created fresh in the constructor with both of its flags false.
        /// </summary>
        public isLocal islocal;

        /// <summary>
        /// The one port object for the instance: FindUart reconfigures and reopens it for each
        /// probe, and the constructor hands the same object to CIF.
        /// </summary>
        private SerialPort uart = new SerialPort();

        private IXBEROInterFace.CEVIF CIF;

        /// <summary>
        /// Last progress fraction sent to ShowDlg, kept between blocks so that writeIclFileC can
        /// skip small changes.
        /// </summary>
        private double jindushow = 0.0;

        /// <summary>
        /// The 115200-baud probe sets 0xff, which selects the short 0x73-prefixed commands; the
        /// 9600-baud probe sets 0x00. Because it starts at 0xff, the command methods behave as for
        /// the first type until a 9600-baud device is found.
        /// </summary>
        private byte DeviceType = 0xff;
        public byte heardFlg = 0;                

        /// <summary>
        /// CIF is built around the still-closed port and this instance, and its thread is started
        /// here; Dispose is the method that calls CIF.closeThread.
        /// </summary>
        public UartPort(ReturnEv idat, OnlineStatu stSend, Porgress jindu)
        {
            EvDat = idat;
            ShowDlg = jindu;
            O_Send = stSend;
            CIF = new IXBEROInterFace.CEVIF(uart, this);
            CIF.threadStart();
            islocal = new isLocal();
        }

        /// <summary>
        /// Returns 0xff when a device answers, leaving the port open with the matching receive
        /// handler attached, and 0x00 otherwise. Every port is first tried at 115200 baud; only if
        /// none answers are they all tried again at 9600 baud with a different probe. Each try
        /// polls three times at 300 ms, so three silent ports cost about 1.8 s per pass, 3.6 s in
        /// all. The empty catch skips ports that fail to open.
        /// </summary>
        public byte FindUart()
        {
            byte[] atcom = { 0x73, 0x40 };
            byte[] attry = new byte[2];
            byte[] qwcom = { 0x70,0x6a,0x6c,0x6c,0x44,0x45,0x31,0x42,0x42,0x42,0x38,
                             0x35,0x39,0x37,0x44,0x31,0x31,0x46,0x41,0x32 };
            byte[] qwtry = new byte[2];

            string[] PortNames = SerialPort.GetPortNames();
            // An empty name list skips both loops and also ends with 0x00.
            if (PortNames == null)
            {
                return 0x00;
            }

            foreach (string PortName in PortNames)
            {
                // SerialPort refuses a PortName change while the port is open, so the previous
                // probe's port is closed first.
                if (uart.IsOpen)
                {
                    uart.Close();                    
                }
                try
                {
                    uart.PortName = PortName;
                    uart.BaudRate = 115200;
                    uart.DataBits = 8;
                    uart.Parity = Parity.None;
                    uart.StopBits = StopBits.One;
                    uart.Open();

                    // Drops bytes left from earlier traffic so that the reply read below belongs
                    // to this probe.
                    uart.DiscardInBuffer();
                    uart.DiscardOutBuffer();

                    uart.Write(atcom, 0, 2);
                    for (byte i = 0; i < 3; i++)
                    {
                        System.Threading.Thread.Sleep(300);
                        // Reads only once two bytes have arrived; a one-byte reply is read on a
                        // later poll if the second byte comes in time.
                        if (uart.BytesToRead > 1)
                        {
                            uart.Read(attry, 0, 2);
                            if (attry[0] == 0x55 && attry[1] == 0xc0)
                            {
                                // The handler is attached only after the two probe bytes have been
                                // consumed, so those bytes are not passed to CIF.
                                uart.DataReceived += new SerialDataReceivedEventHandler(ReceiveICLDataInterrupt);
                                DeviceType = 0xff;
                                return 0xff;
                            }
                        }
                    }
                    // No matching reply: the port is closed so the next name can be assigned.
                    uart.Close();
                }
                catch { }
                
            }

            // Second pass, reached only when no port answered at 115200 baud.
            foreach (string PortName in PortNames)
            {
                if (uart.IsOpen)
                {
                    uart.Close();                    
                }

                try
                {
                    uart.PortName = PortName;
                    uart.BaudRate = 9600;
                    uart.DataBits = 8;
                    uart.Parity = Parity.None;
                    uart.StopBits = StopBits.One;
                    uart.Open();

                    uart.DiscardInBuffer();
                    uart.DiscardOutBuffer();

                    //PCB1同步命令
                    uart.Write(qwcom, 0, 20);
                    for (byte i = 0; i < 3; i++)
                    {
                        System.Threading.Thread.Sleep(300);
                        // Any byte count triggers a read, but only one byte is read per poll. At
                        // most the first three bytes received are compared with 0x32, and the rest
                        // stay buffered.
                        if (uart.BytesToRead != 0)
                        {
                            uart.Read(qwtry, 0, 1);
                            if (qwtry[0] == 0x32)
                            {
                                uart.DataReceived += new SerialDataReceivedEventHandler(ReceiveDataInterrupt);
                                DeviceType = 0x00;
                                // Both device types give the same 0xff result; callers tell them
                                // apart through GetDeviceType.
                                return 0xff;
                            }
                        }
                    }
                    uart.Close();
                }
                catch { }                                    
            }
            return 0x00;
        }

        /// <summary>
        /// Closes only the port and does not touch CIF; Dispose is the call that reaches
        /// CIF.closeThread.
        /// </summary>
        public void close()
        {
            uart.Close();
        }

        /// <summary>
        /// Only 0xff maps to the first label; every other value, 0x00 included, gives NORMAL.
        /// </summary>
        public string GetDeviceType()
        {
            if (DeviceType == 0xff)
            {
                return "TFT43_ICL";
            }
            else
                return "NORMAL";
        }
        ~UartPort()
        {

        }

        /// <summary>
        /// Leaves the port as it is; close() is the separate call for the port.
        /// </summary>
        public void Dispose()
        {
            if (CIF != null)
            {
                CIF.closeThread();
            }
        }

        /// <summary>
        /// Turns UartSendSomDat's true or false into 0xff or 0x00, the byte convention the query
        /// methods also use.
        /// </summary>
        public byte portSendDat(byte[] sdat, int datnum)
        {
            try
            {
                return UartSendSomDat(sdat, datnum) ? (byte)0xff : (byte)0x00;
            }
            catch
            {
                return 0x00;
            }
        }

        public string getStatue()
        {
            if (uart.IsOpen)
                return "open";
            else
                return "close";
        }

        public void SendLogout()//登出
        {
            // The 0x00 device type has no form of this command, so for it the call sends nothing;
            // SendSetDirect, SendClearDirect, SendPause and SendCancelEvaluate work the same way.
            if (DeviceType == 0xff)
            {
                byte[] BJXTcmdBuf = { 0x73, 0x42 };
                UartSendSomDat(BJXTcmdBuf, BJXTcmdBuf.Length);
            }
        }

        public void SendSetDirect()
        {
            if (DeviceType == 0xff)
            {
                byte[] BJXTcmdBuf = { 0x73, 0x66 };
                UartSendSomDat(BJXTcmdBuf, BJXTcmdBuf.Length);
            }
        }

        public void SendClearDirect()
        {
            if (DeviceType == 0xff)
            {
                byte[] BJXTcmdBuf = { 0x73, 0x67 };
                UartSendSomDat(BJXTcmdBuf, BJXTcmdBuf.Length);
            }
        }

        public void SendWelcome()//欢迎
        {
            // The first type gets a two-byte command and the other type gets a fixed nine-byte
            // frame instead; neither branch waits afterwards.
            if (DeviceType == 0xff)
            {
                byte[] BJXTcmdBuf = { 0x73, 0x43 };
                UartSendSomDat(BJXTcmdBuf, BJXTcmdBuf.Length);
                
            }
            else
            {
                byte[] PCB_ICLcmdBuf = { 0x68,0x03,0x03,0x68,0x01,0x01,0x0a,0x0c,0x16};
                UartSendSomDat(PCB_ICLcmdBuf, PCB_ICLcmdBuf.Length);                

            }
        }

        public void SendWait()//请等待
        {
            if (DeviceType == 0xff)
            {
                byte[] BJXTcmdBuf = { 0x73, 0x44 };
                UartSendSomDat(BJXTcmdBuf, BJXTcmdBuf.Length);
            }
            else
            {
                // Ten-byte frame for the 0x00 type, one byte longer than the one SendWelcome uses.
                byte[] PCB_ICLcmdBuf = { 0x68, 0x04, 0x04, 0x68, 0x01, 0x01, 0x01,0x0f,0x12,0x16 };
                UartSendSomDat(PCB_ICLcmdBuf, PCB_ICLcmdBuf.Length);               
            }
        }

        public void SendPause()
        {
            if (DeviceType == 0xff)
            {
                byte[] BJXTcmdBuf = { 0x73, 0x4b };
                UartSendSomDat(BJXTcmdBuf, BJXTcmdBuf.Length);
            }
        }
   
        public void SendEvaluate()//评价
        {
            if (DeviceType == 0xff)
            {
                byte[] BJXTcmdBuf = { 0x73, 0x45 };
                UartSendSomDat(BJXTcmdBuf, BJXTcmdBuf.Length);
            }
            else
            {
                // The 0x00 type gets a different two-byte command here instead of being skipped.
                byte[] PCB_ICLcmdBuf = { 0x1b, 0x50 };
                UartSendSomDat(PCB_ICLcmdBuf, PCB_ICLcmdBuf.Length);
            }
        }

        public void SendCancelEvaluate()//取消评价  
        {
            if (DeviceType == 0xff)
            {
                byte[] BJXTcmdBuf = { 0x73, 0x49 };
                UartSendSomDat(BJXTcmdBuf, BJXTcmdBuf.Length);
            }
        }

        public void SendBeginPic()//开始传图片
        {
            // Sent for both device types; writeIclFileC sends it before the first block and then
            // waits 20 ms.
            byte[] MXJcmdBuf = { 0x73, 0x50 };
            UartSendSomDat(MXJcmdBuf, MXJcmdBuf.Length);
        }

        public void SendOverPic()//图片传输结束  
        {
            // Sent for both device types after the last block of an upload.
            byte[] MXJcmdBuf = { 0x1b, 0x5f, 0x43, 0x4c, 0x4f, 0x53, 0x45, 0x50, 0x4F, 0x52, 0x54 };//[_CLOSEPORT] 
            UartSendSomDat(MXJcmdBuf, MXJcmdBuf.Length);
        }

        public void SetNoEvaWaitTime(byte time)
        {
            // Both branches build the same three bytes with time in the third position, so time 30
            // gives 73 48 1E. The 200 ms sleep runs for either type.
            if (DeviceType == 0xff)
            {
                byte[] MXJcmdBuf = { 0x73, 0x48, 0x00};
                MXJcmdBuf[2] = time;
                UartSendSomDat(MXJcmdBuf, MXJcmdBuf.Length);
            }
            else
            {
                byte[] PCB_ICLcmdBuf = { 0x73, 0x48,0x00 };
                PCB_ICLcmdBuf[2] = time;
                UartSendSomDat(PCB_ICLcmdBuf, PCB_ICLcmdBuf.Length);
            }
            System.Threading.Thread.Sleep(200);
        }

        public void SaveLogin(byte[] staffmess, byte dwindi)//存储登录员工信息
        {
            // Only the first type is served. The 13-byte frame is 0x73 0x41, nine record bytes,
            // the slot index dwindi, then 0x0d. staffmess needs at least nine bytes or indexing
            // throws, and extra bytes are ignored. The sleep runs only when a frame was sent.
            if (DeviceType == 0xff)
            {
                byte i = 0;
                byte[] BJXTcmdBuf = new byte[13];
                BJXTcmdBuf[0] = 0x73;
                BJXTcmdBuf[1] = 0x41;
                BJXTcmdBuf[11] = dwindi;
                BJXTcmdBuf[12] = 0x0d;
                for (i = 0; i < 9; i++)
                {
                    BJXTcmdBuf[i + 2] = staffmess[i];
                }
                UartSendSomDat(BJXTcmdBuf, BJXTcmdBuf.Length);
                System.Threading.Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Sends the 0x73 0x46 frame with the index, five name bytes and 0x0d, waits 200 ms, then
        /// asks CIF for its "func" value: 0 gives 0x00 and any other value 0xff. A write error is
        /// only logged, and CIF is still asked. The 0x00 device type gets 0xff without any traffic.
        /// </summary>
        public byte CheckFunctionName(byte num, byte[] name)
        {
            if (DeviceType == 0xff)
            {
                byte i = 0;
                byte[] BJXTcmdBuf = new byte[9];
                BJXTcmdBuf[0] = 0x73;
                BJXTcmdBuf[1] = 0x46;
                BJXTcmdBuf[2] = num;
                for (i = 0; i < 5; i++)
                {
                    BJXTcmdBuf[i + 3] = name[i];
                }
                BJXTcmdBuf[8] = 0x0d;
                try
                {
                    uart.Write(BJXTcmdBuf, 0, BJXTcmdBuf.Length);
                    System.Threading.Thread.Sleep(200);
                }
                catch
                {
                    Console.WriteLine("串口发生错误");
                }
                int repeat = CIF.getRepeadValue("func");
                if (repeat == 0)
                    return 0x00;
                else
                    return 0xff;
            }
            else
                return 0xff;
        }

        /// <summary>
        /// Same layout as CheckFunctionName with dwinid inserted before the 0x0d, making ten bytes.
        /// The write is direct, so a closed or failing port throws to the caller instead of being
        /// logged.
        /// </summary>
        public void SaveFunctionName(byte num, byte[] name,byte dwinid)//存储功能名称+通知屏幕立即更新
        {
            if (DeviceType == 0xff)
            {
                byte i = 0;
                byte[] BJXTcmdBuf = new byte[10];
                BJXTcmdBuf[0] = 0x73;
                BJXTcmdBuf[1] = 0x46;
                BJXTcmdBuf[2] = num;
                for (i = 0; i < 5; i++)
                {
                    BJXTcmdBuf[i + 3] = name[i];
                }
                BJXTcmdBuf[8] = dwinid;
                BJXTcmdBuf[9] = 0x0d;
                uart.Write(BJXTcmdBuf, 0, BJXTcmdBuf.Length);
                System.Threading.Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Eight-byte frame of 0x73 0x47, five name bytes and 0x0d. The answer is CIF's "adv" value
        /// after a 500 ms wait, read as in CheckFunctionName. Write errors propagate to the caller.
        /// </summary>
        public byte CheckAdvName(byte[] advname)
        {
            if (DeviceType == 0xff)
            {
                byte i = 0;
                byte[] BJXTcmdBuf = new byte[8];
                BJXTcmdBuf[0] = 0x73;
                BJXTcmdBuf[1] = 0x47;
                for (i = 0; i < 5; i++)
                {
                    BJXTcmdBuf[i + 2] = advname[i];
                }
                BJXTcmdBuf[7] = 0x0d;
                uart.Write(BJXTcmdBuf, 0, BJXTcmdBuf.Length);
                System.Threading.Thread.Sleep(500);
                int repeat = CIF.getRepeadValue("adv");
                if (repeat == 0)
                    return 0x00;
                else
                    return 0xff;
            }
            else
                return 0xff;            
        }

        /// <summary>
        /// No DeviceType check. model 0x02 sends 73 4A 00; any other value, 0x01 for example, sends
        /// 73 4A FF.
        /// </summary>
        public void SaveAdvModel(byte model)
        {
            byte[] BJXTcmdBuf ={0x73,0x4A,0x00};
            if (model == 0x02)
            {
                uart.Write(BJXTcmdBuf, 0, BJXTcmdBuf.Length);
            }
            else
            {
                BJXTcmdBuf[2] = 0xff;
                uart.Write(BJXTcmdBuf, 0, BJXTcmdBuf.Length);
            }
            System.Threading.Thread.Sleep(200);
        }

        /// <summary>
        /// Five bytes: 0x73 0x47, the slot, the time and 0x0d, with no DeviceType check.
        /// CheckAdvName and SaveAdvName start with the same two bytes and differ from this only in
        /// length (8 and 9 bytes).
        /// </summary>
        public void SaveAdvTime(byte dwinid, byte time)
        {
            byte[] BJXTcmdBuf = { 0x73, 0x47, 0x00, 0x00, 0x0d };
            BJXTcmdBuf[2] = dwinid;
            BJXTcmdBuf[3] = time;
            uart.Write(BJXTcmdBuf, 0, BJXTcmdBuf.Length);
            System.Threading.Thread.Sleep(200);
        }

        /// <summary>
        /// Nine bytes: the five name bytes followed by 0x00 and 0x0d, one byte longer than
        /// CheckAdvName's frame with the same start. No DeviceType check.
        /// </summary>
        public void SaveAdvName(byte[] name)
        {
            byte i = 0;
            byte[] BJXTcmdBuf = new byte[9];
            BJXTcmdBuf[0] = 0x73;
            BJXTcmdBuf[1] = 0x47;
            for (i = 0; i < 5; i++)
            {
                BJXTcmdBuf[i + 2] = name[i];
            }
            BJXTcmdBuf[7] = 0x00;
            BJXTcmdBuf[8] = 0x0d;
            uart.Write(BJXTcmdBuf, 0, BJXTcmdBuf.Length);
            System.Threading.Thread.Sleep(200);
        }

        /// <summary>
        /// star is expected as "1" to "5". The first type gets 73 51 0n; the other type gets four
        /// bytes whose last byte is 0x35 to 0x39, so "3" gives 0x37. Any other string still sends
        /// the frame, with that byte left at 0x00. The write is direct with no sleep, so port
        /// errors reach the caller.
        /// </summary>
        public void SetLedShow(string star)
        {
            if (DeviceType == 0xff)
            {
                byte[] BJXTcmdBuf = { 0x73, 0x51, 0x00};
                switch (star)
                {
                    case "1":
                        BJXTcmdBuf[2] = 0x01;
                        break;
                    case "2":
                        BJXTcmdBuf[2] = 0x02;
                        break;
                    case "3":
                        BJXTcmdBuf[2] = 0x03;
                        break;
                    case "4":
                        BJXTcmdBuf[2] = 0x04;
                        break;
                    case "5":
                        BJXTcmdBuf[2] = 0x05;
                        break;
                }
                uart.Write(BJXTcmdBuf, 0, BJXTcmdBuf.Length);
            }
            else
            {
                byte[] PcbLedCmdBuf = { 0x1b, 0x5b, 0x2f, 0x00 };
                switch (star)
                {
                    case "1":
                        PcbLedCmdBuf[3] = 0x35;
                        break;
                    case "2":
                        PcbLedCmdBuf[3] = 0x36;
                        break;
                    case "3":
                        PcbLedCmdBuf[3] = 0x37;
                        break;
                    case "4":
                        PcbLedCmdBuf[3] = 0x38;
                        break;
                    case "5":
                        PcbLedCmdBuf[3] = 0x39;
                        break;
                }
                uart.Write(PcbLedCmdBuf, 0, PcbLedCmdBuf.Length);
            }
        }

        /// <summary>
        /// Spins until the driver's output buffer is empty, so the callers' Sleep delays start
        /// after the bytes have left. Errors are logged and give false instead of an exception.
        /// </summary>
        public bool UartSendSomDat(byte[] sdat, int sdatnum)//send data for UARTSERIAL
        {
            try
            {
                // A count larger than the array makes SerialPort.Write throw, and the catch turns
                // that into false like any port error.
                uart.Write(sdat, 0, sdatnum);
                do
                { } while (uart.BytesToWrite > 0);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("串口发送错1！" + e.Message);
                return false;
            }
        }

        public void ReceiveICLDataInterrupt(object sender, SerialDataReceivedEventArgs e)
        {
            // Runs on the thread that SerialPort raises events on, not the caller's. It takes
            // whatever is buffered at that moment, so one device message can arrive split over
            // several calls, and CIF receives each piece as a separate array.
            int bytes = uart.BytesToRead;
            byte[] commandBuf = new byte[bytes];
            uart.Read(commandBuf,0,bytes);

            // A zero count reads nothing, and nothing is passed on.
            if (bytes > 0)
            {
                CIF.SP_DataReceived(commandBuf);
            }

        }

        public void ReceiveDataInterrupt(object sender, SerialDataReceivedEventArgs e)
        {                     
            // Same body as ReceiveICLDataInterrupt; FindUart attaches this one for the 9600-baud
            // device, so both types reach CIF the same way.
            int bytes = uart.BytesToRead;
            byte[] commandBuf = new byte[bytes];
            uart.Read(commandBuf,0,bytes);

            if (bytes > 0)
            {
                CIF.SP_DataReceived(commandBuf);
            }

        }

        /// <param name="funum">功能序号</param>
        /// <param name="funame">功能名称</param>

        public void DownFunctionPic(byte funum, byte[] funame)
        {

        }
        /// <summary>
        /// funame must be at least 4 by 5. Row i becomes name number i with display id 100 + i, so
        /// row 2 is sent as num 2, id 102. bname is reused for every row, which works because
        /// SaveFunctionName copies it into a new frame before returning. For the 0x00 type
        /// SaveFunctionName sends nothing.
        /// </summary>
        public void DownFunctionPic(byte[,] funame)
        {
            byte i = 0;
            byte j = 0;
            byte[] bname = new byte[5];
            for (i = 0; i < 4; i++)
            {
                for (j = 0; j < 5; j++)
                {
                    bname[j] = funame[i,j];
                }
                SaveFunctionName(i, bname, (byte)(i+100));
            }
        }

        /// <summary>
        /// Sends the name once, then one SaveAdvTime per slot until the first zero time; {5, 8, 0,
        /// ...} sends slot 0 with time 5 and slot 1 with time 8. advtime needs 50 entries unless a
        /// zero comes sooner. Each step sleeps 200 ms, so 50 slots take over 10 s.
        /// </summary>
        public void DownAdvPic(byte[] advtime,byte[] advname)        
        {
            byte i = 0;
            SaveAdvName(advname);
            for (i = 0; i < 50; i++)
            {
                if (advtime[i] == 0)
                    return;
                SaveAdvTime(i,advtime[i]);
            }
        }
        /// <param name="staffnum">员工工号</param>
        /// <param name="staffname">员工名字</param>
        public void DownStaffPic(byte[] staffnum, byte[] staffname)
        {
           
        }

        /// <summary>
        /// Progress runs from 0 to 1 around buildIclFile, which builds the image file and uploads
        /// it; writeIclFileC reports the steps in between.
        /// </summary>
        public void DownStaffPic(byte[,] staffmes)
        {
            jindushow = 0;
            ShowDlg(0,"正在下载图片......");

            buildIclFile();

            ShowDlg(1.0, "正在下载图片......");
        }

        /// <summary>
        /// Sends a first record of nine 0xff bytes to slot 104, then row i of mess to slot 104 + i.
        /// Rows stop at the first all-zero row or after 80, so mess needs that many nine-byte rows
        /// unless a zero row ends it earlier. Each record costs 300 ms here plus 200 ms inside
        /// SaveLogin for the first type; for the 0x00 type only the 300 ms sleeps happen.
        /// </summary>
        public void downloadNamelist(byte[,] mess)
        {
            byte[] BJXTcmdBuf = { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };

            SaveLogin(BJXTcmdBuf, 104);
            System.Threading.Thread.Sleep(300);
            for (int i = 0; i < 80; i++)
            {
                if (mess[i, 0] == 0 && mess[i, 1] == 0 && mess[i, 2] == 0 && mess[i, 3] == 0 &&
                    mess[i, 4] == 0 && mess[i, 5] == 0 && mess[i, 6] == 0 && mess[i, 7] == 0 && mess[i, 8] == 0)
                {
                    break;
                }
                byte[] staffmes = new byte[9];
                for (int j = 0; j < 9; j++)
                {
                    staffmes[j] = mess[i, j];
                }
                SaveLogin(staffmes, (byte)(i + 104));
                System.Threading.Thread.Sleep(300);
            }
        }

        /// <summary>
        /// Packs up to four F pictures, the consecutive P pictures and the consecutive A pictures
        /// into one buffer: a 16-byte header, a table of four-byte offsets, then each picture
        /// preceded by ten bytes. compressPic first re-encodes each source to a Z-prefixed copy,
        /// and lengths and contents come from those copies. The buffer is padded to whole 128-byte
        /// blocks, written to All.ICL and uploaded with writeIclFileC.
        /// </summary>
        public void buildIclFile()
        {                                   
            string[] Fpath = new string[100];
            string[] Zfpath = new string[4];
            string[] Adv = new string[100];

            string pthn = AppDomain.CurrentDomain.BaseDirectory;
            string pth = pthn + @"downpic\";

            // Running byte total, starting with the 16-byte header.
            uint Calllen = 16;
            uint[] zPresslen = new uint[4];
            uint[] Prelen = new uint[100];
            byte PreNum = 0;
            uint[] Advlen = new uint[100];
            byte AdvNum = 0;
            byte n = 0;
            byte i = 0;
            byte[] bfile;
            uint flen = 0;
            n = 0;
            string[] fname1,fname2;
            FileStream fd;
            string spath,zpath;
            byte[] picdat;
            uint headval, tidx;

            for (; n < 4; n++)
            {
                // These paths are relative, so they resolve against the process's current
                // directory, while the P and A files below use the application's base directory.
                fname1 = new string[] { @"downpic\F00.jpg", @"downpic\F01.jpg", @"downpic\F02.jpg", @"downpic\F03.jpg" };
                fname2 = new string[] { @"downpic\ZF00.jpg", @"downpic\ZF01.jpg", @"downpic\ZF02.jpg", @"downpic\ZF03.jpg" };
                // A missing F file leaves its slot empty and the loop goes on, so F00 and F02 can
                // exist without F01; zPresslen and Zfpath stay zero and null in that slot.
                if (File.Exists(fname1[n])) 
                {
                    compressPic(fname1[n], fname2[n]);
                    fd = new FileStream(fname2[n], FileMode.Open, FileAccess.Read);
                    flen = (uint)fd.Length;
                    fd.Close();
                    Calllen += flen;
                    zPresslen[n] = flen;
                    PreNum++;
                    Zfpath[n] = fname2[n];
                }
            }

            n = 0;
            i = 0;
            for (; n < 100; n++)
            {
                // D2 pads to two digits: n = 7 gives P07.jpg and ZP07.jpg. The loop stops at the
                // first missing number, so with P00, P01 and P03 present only the first two are
                // used.
                spath = pth + "P" + n.ToString("D2") + ".jpg";
                zpath = pth + "ZP" + n.ToString("D2") + ".jpg";
                if (File.Exists(spath))
                {
                    compressPic(spath, zpath);
                    fd = new FileStream(zpath, FileMode.Open, FileAccess.Read);
                    flen = (uint)fd.Length;
                    fd.Close();
                    Calllen += flen;
                    // Because the loop breaks at the first gap, i equals n here, so Prelen and
                    // Fpath line up by index.
                    Prelen[i] = flen;
                    i++;
                    PreNum++;
                    Fpath[n] = zpath;
                }
                else
                    break;
            }

            n = 0;
            AdvNum = 0;
            for (; n < 100; n++)
            {
                spath =  pth+"A" + n.ToString("D2") + ".jpg";
                zpath =  pth+"ZA" + n.ToString("D2") + ".jpg";
                if (File.Exists(spath))
                {
                    compressPic(spath, zpath);
                    fd = new FileStream(zpath, FileMode.Open, FileAccess.Read);
                    flen = (uint)fd.Length;
                    fd.Close();
                    Calllen += flen;
                    // AdvNum likewise equals n, since this loop also breaks at the first gap.
                    Advlen[AdvNum] = flen;
                    AdvNum++;
                    PreNum++;
                    Adv[n] = zpath;
                }
                else
                    break;
            }
            // One four-byte table slot for each of the 100 A positions, the 4 F positions and the
            // i P pictures found; 3 P pictures give 107 slots, 428 bytes.
            Calllen += (uint)(i+104) * 4;
            // Ten-byte prefix per picture: six fixed bytes and a four-byte length.
            Calllen += ((uint)PreNum) * 10;

            // Rounds up to a multiple of 128 and adds a whole block when the total is already
            // aligned: 1000 becomes 1024, and 1024 becomes 1152. writeIclFileC sends only complete
            // 128-byte blocks, so this padding makes every byte go out.
            headval = Calllen / 128;
            Calllen = (headval + 1) * 128;
            picdat = new byte[Calllen];
            // Bytes 0 to 5 are a fixed tag, bytes 6 and 7 are left for the CRC, and bytes 8 to 11
            // hold Calllen - 8 big-endian, so a Calllen of 1152 is stored as 00 00 04 78.
            picdat[0] = (byte)'D';
            picdat[1] = (byte)'G';
            picdat[2] = (byte)'U';
            picdat[3] = (byte)'S';
            picdat[4] = (byte)'_';
            picdat[5] = (byte)('3');
            picdat[8] = (byte)((Calllen - 8) >> 24);
            picdat[9] = (byte)((Calllen - 8) >> 16);
            picdat[10] = (byte)((Calllen - 8) >> 8);
            picdat[11] = (byte)((Calllen - 8));
            picdat[12] = 0x04;
            picdat[13] = 0x00;
            // Total picture count over F, P and A; at most 4 + 100 + 100 = 204, so it fits the
            // byte.
            picdat[14] = PreNum;
            picdat[15] = 0x00;
            // Offset of the first picture, just past the header and the table: with 3 P pictures,
            // 107 * 4 + 16 = 444.
            headval = (uint)(i + 104) * 4 + 16;
            tidx = 16;
            // Table order is the 100 A slots, then the 4 F slots, then the P pictures, matching
            // the order in which the data is appended below. A present picture gets the current
            // offset big-endian and moves it on by its length plus 10, so a 5000-byte A00 at 444
            // puts the next picture at 5454. Absent A and F slots get four zero bytes.
            for (n = 0; n < 100; n++)
            {
                if (Advlen[n] != 0)
                {
                    picdat[tidx] = (byte)(headval >> 24);
                    tidx++;
                    picdat[tidx] = (byte)(headval >> 16);
                    tidx++;
                    picdat[tidx] = (byte)(headval >> 8);
                    tidx++;
                    picdat[tidx] = (byte)(headval);
                    tidx++;
                    headval += (Advlen[n]+10);
                }
                else
                {
                    picdat[tidx] = 0x00;
                    tidx++;
                    picdat[tidx] = 0x00;
                    tidx++;
                    picdat[tidx] = 0x00;
                    tidx++;
                    picdat[tidx] = 0x00;
                    tidx++;
                }
            }

            for (n = 0; n < 4; n++)
            {
                if (zPresslen[n] != 0)
                {
                    picdat[tidx] = (byte)(headval >> 24);
                    tidx++;
                    picdat[tidx] = (byte)(headval >> 16);
                    tidx++;
                    picdat[tidx] = (byte)(headval >> 8);
                    tidx++;
                    picdat[tidx] = (byte)(headval);
                    tidx++;
                    headval += (zPresslen[n] + 10);
                }
                else
                {
                    picdat[tidx] = 0x00;
                    tidx++;
                    picdat[tidx] = 0x00;
                    tidx++;
                    picdat[tidx] = 0x00;
                    tidx++;
                    picdat[tidx] = 0x00;
                    tidx++;
                }
            }

            // P entries stop at the first zero length, so only the i pictures found get a slot, as
            // the size computation assumed.
            for (n = 0; n < 100; n++)
            {
                if (Prelen[n] != 0)
                {
                    picdat[tidx] = (byte)(headval >> 24);
                    tidx++;
                    picdat[tidx] = (byte)(headval >> 16);
                    tidx++;
                    picdat[tidx] = (byte)(headval >> 8);
                    tidx++;
                    picdat[tidx] = (byte)(headval);
                    tidx++;
                    headval += (Prelen[n] + 10);
                }
                else
                    break;
            }

            // Each picture is written as six fixed bytes, then its compressed length minus 623
            // big-endian, then the whole Z-file read back from disk. A pictures stop at the first
            // empty path.
            for (n = 0; n < 100; n++)
            {
                if (Adv[n] != "" && Adv[n] != null)
                {
                    picdat[tidx] = 0x01;
                    tidx++;
                    picdat[tidx] = 0xE0;
                    tidx++;
                    picdat[tidx] = 0x01;
                    tidx++;
                    picdat[tidx] = 0x10;
                    tidx++;
                    picdat[tidx] = 0x02;
                    tidx++;
                    picdat[tidx] = 0x6F;
                    tidx++;

                    picdat[tidx] = (byte)((Advlen[n]-623) >> 24);
                    tidx++;
                    picdat[tidx] = (byte)((Advlen[n] - 623) >> 16);
                    tidx++;
                    picdat[tidx] = (byte)((Advlen[n] - 623) >> 8);
                    tidx++;
                    picdat[tidx] = (byte)(Advlen[n] - 623);
                    tidx++;
                    getFileByte(Adv[n], out bfile);
                    Array.Copy(bfile, 0, picdat, tidx, bfile.Length);
                    tidx += (uint)(bfile.Length);
                }
                else
                    break;
            }

            // All four F slots are checked and empty ones skipped, so their data keeps the same
            // order as their non-zero table entries.
            for (n = 0; n < 4; n++)
            {
                if (Zfpath[n] != "" && Zfpath[n] != null)
                {
                    picdat[tidx] = 0x01;
                    tidx++;
                    picdat[tidx] = 0xE0;
                    tidx++;
                    picdat[tidx] = 0x01;
                    tidx++;
                    picdat[tidx] = 0x10;
                    tidx++;
                    picdat[tidx] = 0x02;
                    tidx++;
                    picdat[tidx] = 0x6F;
                    tidx++;

                    picdat[tidx] = (byte)((zPresslen[n] - 623) >> 24);
                    tidx++;
                    picdat[tidx] = (byte)((zPresslen[n] - 623) >> 16);
                    tidx++;
                    picdat[tidx] = (byte)((zPresslen[n] - 623) >> 8);
                    tidx++;
                    picdat[tidx] = (byte)(zPresslen[n] - 623);
                    tidx++;
                    getFileByte(Zfpath[n], out bfile);
                    Array.Copy(bfile, 0, picdat, tidx, bfile.Length);
                    tidx += (uint)(bfile.Length);
                }

            }

            for (n = 0; n < 100; n++)
            {
                if (Fpath[n] != "" && Fpath[n] != null)
                {
                    picdat[tidx] = 0x01;
                    tidx++;
                    picdat[tidx] = 0xE0;
                    tidx++;
                    picdat[tidx] = 0x01;
                    tidx++;
                    picdat[tidx] = 0x10;
                    tidx++;
                    picdat[tidx] = 0x02;
                    tidx++;
                    picdat[tidx] = 0x6F;
                    tidx++;

                    picdat[tidx] = (byte)((Prelen[n]-623) >> 24);
                    tidx++;
                    picdat[tidx] = (byte)((Prelen[n] - 623) >> 16);
                    tidx++;
                    picdat[tidx] = (byte)((Prelen[n] - 623) >> 8);
                    tidx++;
                    picdat[tidx] = (byte)(Prelen[n] - 623);
                    tidx++;
                    getFileByte(Fpath[n], out bfile);
                    Array.Copy(bfile,0,picdat,tidx,bfile.Length);
                    tidx += (uint)(bfile.Length);
                }
                else
                    break;
            }
            // The CRC covers byte 8 to the end of the padded buffer, zeros included, and leaves
            // out bytes 6 and 7, so storing it there does not change it. It must be computed after
            // every other byte is written and before the upload. The low byte goes to 6 and the
            // high byte to 7.
            byte[] crcdat = GetModbusCrc16(picdat, 8);
            picdat[6] = crcdat[0];
            picdat[7] = crcdat[1];

            // FileMode.Create replaces an earlier All.ICL. Only tidx bytes are written, so the
            // file lacks the zero padding, while writeIclFileC receives the full padded buffer.
            FileStream allpic = new FileStream(pth + "All.ICL", FileMode.Create);
            allpic.Write(picdat, 0, (int)tidx);
            allpic.Close();
            writeIclFileC(picdat, pth);
        }

        /// <summary>
        /// Writes a fixed ASCII text to a fixed path, replacing any existing file.
        /// </summary>
        public void buildBin()
        {
            FileStream fs = new FileStream(@"D:\test.bin", FileMode.Create);
            byte[] tmpd = System.Text.Encoding.ASCII.GetBytes("Hello World!!!");
            fs.Write(tmpd, 0, tmpd.Length);
            fs.Close();
        }

        /// <summary>
        /// Returns the buffer CIF collects after the 0x73 0x60 request, or null. CIF.startEEPROM is
        /// retried up to five times 100 ms apart, and on failure the method returns without
        /// sending. After sending, CIF.getRepeadBuf("buf") is polled up to five times at 100 ms.
        /// Once startEEPROM has succeeded, endEEProm is called on both the success and the timeout
        /// path. A buffer that appears on the third poll returns after about 300 ms.
        /// </summary>
        public byte[] readEERom()
        {
            byte[] EEPROM = null;
            byte[] cmd = { 0x73, 0x60 };
            int tryCnt = 0;

            while (!CIF.startEEPROM())
            {
                Thread.Sleep(100);
                tryCnt++;
                if (tryCnt >= 5)
                {
                    return null;
                }
            }
            uart.Write(cmd, 0, cmd.Length);

            tryCnt = 0;
            while (EEPROM == null)
            {
                EEPROM = CIF.getRepeadBuf("buf");
                Thread.Sleep(100);
                tryCnt++;
                if (EEPROM == null && tryCnt >= 5)
                {
                    CIF.endEEProm();
                    return null;
                }
            }

            CIF.endEEProm();
            return EEPROM;
        }

        /// <summary>
        /// Compares id with five nine-byte records taken from the EEPROM image at 0x33 + 10 * i,
        /// that is offsets 51, 61, 71, 81 and 91, the last ending at byte 99. The length check
        /// keeps those reads inside the buffer; a shorter image leaves the list empty and gives
        /// 0x00. Matching is on the whole ASCII string, so id must be exactly nine bytes to equal a
        /// record. A null read also gives 0x00.
        /// </summary>
        public byte CheckLogin1(byte[] id)
        {
            byte[] strRead;
            List<string> rStaff = new List<string>();
            strRead = readEERom();
            if (strRead != null)
            {
                if (strRead.Length > 100)
                {
                    byte[][] tmpstr = new byte[5][];

                    int iPos1 = 0x33;
                    for (int i = 0; i < 5; i++)
                    {
                        byte[] staffRecord = new byte[9];
                        for (int j = 0; j < 9; j++)
                        {
                            staffRecord[j] = strRead[iPos1 + i * 10 + j];
                        }
                        tmpstr[i] = staffRecord;
                        String sstr = System.Text.Encoding.ASCII.GetString(tmpstr[i]);
                        Console.WriteLine("行" + i.ToString() + ":" + sstr);
                        rStaff.Add(sstr);
                    }
                }
                String str2 = System.Text.Encoding.ASCII.GetString(id);

                if (rStaff.Contains(str2))
                {
                    return 0xff;
                }
                else
                {
                    return 0x00;
                }
            }
            else
                return 0x00;
        }

        /// <summary>
        /// Twelve bytes: 0x73 0x41, the nine record bytes and 0x0d, which is SaveLogin's frame
        /// without the slot index. After 500 ms CIF's "staff" value decides: 0 gives 0x00 and
        /// anything else 0xff. The 0x00 type always gets 0xff without traffic.
        /// </summary>
        public byte CheckLogin(byte[] staffmes)
        {
            if (DeviceType == 0xff)
            {
                byte i = 0;
                byte[] BJXTcmdBuf = new byte[12];
                BJXTcmdBuf[0] = 0x73;
                BJXTcmdBuf[1] = 0x41;
                BJXTcmdBuf[11] = 0x0d;
                for (i = 0; i < 9; i++)
                {
                    BJXTcmdBuf[2 + i] = staffmes[i];
                }

                UartSendSomDat(BJXTcmdBuf, BJXTcmdBuf.Length);
                System.Threading.Thread.Sleep(500);
                int repeat = CIF.getRepeadValue("staff");
                if (repeat == 0)
                    return 0x00;
                else
                    return 0xff;
            }
            else
                return 0xff;
        }





//发送文件部分

        public void writeIclFileC(byte[] icldat, string path)//写文件USB
        {
            int poscnt = 0;
            uint flalen = 0;
            uint flpos = 0;
            UInt16 blockAddr = 0;
            byte[] sicldat = new byte[136];
            // Bytes 7 and 8 of this frame form a counter advanced after each segment: byte 8 runs
            // from 0 to 3 and then carries into byte 7, giving 10 00, 10 01, 10 02, 10 03, 11 00
            // in hex.
            byte[] primask = { 0xaa, 0xc1, 0x0f, 0x55, 0xaa, 0x5a, 0xa5, 0x10, 0x00, 0xcc, 0x33, 0xc3, 0x3c };
            FileStream fd = new FileStream(path+"picdat.bin", FileMode.Create);

            // Opens the transfer and leaves 20 ms before the first frame.
            SendBeginPic();
            System.Threading.Thread.Sleep(20);
            flalen = (uint)icldat.Length;

            sicldat[0] = 0xaa;
            sicldat[1] = 0xc0;
            sicldat[132] = 0xcc;
            sicldat[133] = 0x33;
            sicldat[134] = 0xc3;
            sicldat[135] = 0x3c;
            // buildIclFile always passes a multiple of 128, so the loop ends exactly at the end of
            // the data; a remainder shorter than 128 would not be sent.
            while ((flalen - flpos) >= 128)
            {
                sicldat[2] = (byte)(blockAddr >> 8);
                sicldat[3] = (byte)blockAddr;
                byte j1 = 0;
                for (; j1 < 128; j1++, flpos++)
                {
                    sicldat[j1 + 4] = icldat[flpos];
                }
                UartSendSomDat(sicldat, 136);
                System.Threading.Thread.Sleep(10);
                // Frame 511 uses address 511 * 64 = 32704; adding 64 reaches 32768 and triggers
                // the segment switch below.
                blockAddr += 64;
                poscnt++;
                double shouldprogress = (double)flpos / flalen;
                // Progress is reported as a fraction from 0 to 1, as DownStaffPic reports its start
                // and end, and only after it has grown by more than 2 percent since the last
                // report. jindushow is a field, so DownStaffPic resets it before each upload.
                if (shouldprogress - jindushow > 0.02)
                {
                    jindushow = shouldprogress;
                    ShowDlg(shouldprogress, "");
                }
                if (blockAddr >= 32768)
                {
                    poscnt = 0;
                    blockAddr = 0;
                    Console.WriteLine("准备移动:" + primask[7].ToString() + "-" + primask[8].ToString());
                    UartSendSomDat(primask, primask.Length);

                    // Polls five times at 100 ms; -1 means CIF has no value yet.
                    int j2 = 0;
                    int changeadd=-1;
                    while (changeadd==-1)
                    {
                        System.Threading.Thread.Sleep(100);
                        changeadd = CIF.getRepeadValue("scr");
                        j2++;
                        if (j2 >= 5)
                            break;
                    }
                    if (changeadd != -1)
                    {
                        Console.WriteLine("块移动成功:" + changeadd.ToString());
                    }
                    else
                    {
                        Console.WriteLine("块移动失败");
                    }

                    if (primask[8] == 3)
                    {
                        primask[7]++;
                        primask[8] = 0;
                    }
                    else
                        primask[8]++;
                }
            }

            // poscnt counts frames since the last primask, so a final partial segment gets its own
            // primask. When the data ends exactly at a wrap, the primask sent inside the loop
            // already covered it, and none is sent here.
            if (poscnt > 0)
            {
                fd.Write(primask, 0, primask.Length);

                Console.WriteLine("最后移动:" + primask[7].ToString() + "-" + primask[8].ToString());
                UartSendSomDat(primask, primask.Length);

                int j2 = 0;
                int changeadd = -1;
                while (changeadd == -1)
                {
                    System.Threading.Thread.Sleep(100);
                    changeadd = CIF.getRepeadValue("scr");
                    j2++;
                    if (j2 >= 5)
                        break;
                }
                if (changeadd != -1)
                {
                    Console.WriteLine("最后一块:" + changeadd.ToString());
                }
                else
                {
                    Console.WriteLine("最后一块移动失败");
                }
            }

            // Closing command, then 500 ms before the caller continues.
            SendOverPic();
            fd.Close();
            System.Threading.Thread.Sleep(500);
        }

        /// <summary>
        /// Same framing as writeIclFileC, with these differences: 100 ms after each frame, no wait
        /// for CIF, every frame and primask also copied to picdat.bin, and a primask always sent at
        /// the end, even right after a wrap. At 100 ms per frame a 64 KiB image takes over 51 s.
        /// </summary>
        public void writeIclFile(byte[] icldat, string path)//写文件USB
        {
            UInt32 flalen=0;
            UInt32 flpos=0;
            UInt16 blockAddr = 0;
            byte[] sicldat = new byte[136];
            byte[] primask = { 0xaa, 0xc1, 0x0f, 0x55, 0xaa, 0x5a, 0xa5, 0x10, 0x00, 0xcc, 0x33, 0xc3, 0x3c };
            FileStream fd = new FileStream(path + "picdat.bin", FileMode.Create);

            SendBeginPic();
            System.Threading.Thread.Sleep(20);
            flalen = (uint)icldat.Length;

            sicldat[0] = 0xaa;
            sicldat[1] = 0xc0;
            sicldat[132] = 0xcc;
            sicldat[133] = 0x33;
            sicldat[134] = 0xc3;
            sicldat[135] = 0x3c;
            while ((flalen - flpos) >= 128)
            {
                sicldat[2] = (byte)(blockAddr>>8);
                sicldat[3] = (byte)blockAddr;
                byte j1 = 0;
                for (; j1 < 128; j1++,flpos++)
                {
                    sicldat[j1 + 4] = icldat[flpos];
                }
                UartSendSomDat(sicldat, sicldat.Length);
                System.Threading.Thread.Sleep(100);
                fd.Write(sicldat, 0, sicldat.Length);
                blockAddr+=64;
                if (blockAddr >= 32768)
                {
                    blockAddr = 0;
                    fd.Write(primask, 0, primask.Length);
                    UartSendSomDat(primask, primask.Length);
                    System.Threading.Thread.Sleep(100);
                    if (primask[8] == 3)
                    {
                        primask[7]++;
                        primask[8] = 0;
                    }
                    else
                        primask[8]++;
                 }
            }
            fd.Write(primask, 0, primask.Length);
            UartSendSomDat(primask, primask.Length);
            System.Threading.Thread.Sleep(40);

            SendOverPic();
            fd.Close();
            System.Threading.Thread.Sleep(500);
        }

        /// <summary>
        /// Opens the file read-only and reads the whole file in one Read call into an array sized
        /// from the stream length, with the length cast to int for that call.
        /// </summary>
        public void getFileByte(string filepath,out byte[] content)
        {                   
            FileStream file_picAdd = new FileStream(filepath, FileMode.Open, FileAccess.Read);
            content = new byte[file_picAdd.Length];
            file_picAdd.Read(content, 0, (int)file_picAdd.Length);
            file_picAdd.Close();
        }

        /// <summary>
        /// Standard Modbus CRC-16: it starts at 0xFFFF and uses the reflected polynomial 0xA001,
        /// kept as two bytes. Each bit step shifts the pair right as one 16-bit value, carrying the
        /// high byte's low bit into the low byte's top bit. When the bit shifted out was 1, it XORs
        /// in the polynomial. It covers bytes[begin] to the end and returns {low, high}; the text
        /// "123456789" gives 0x4B37, returned as {0x37, 0x4B}.
        /// </summary>
        public static byte[] GetModbusCrc16(byte[] bytes, int begin)
        {
            byte CRCHigh = 0xFF;
            byte CRCLow = 0xFF;
            byte polyH = 0xA0;
            byte polyL = 0x01;
            for (int i = begin; i < bytes.Length; i++)
            {
                CRCLow ^= bytes[i];
                for (int j = 0; j < 8; j++)
                {
                    byte hightTemp = CRCHigh;
                    byte lowTemp = CRCLow;
                    CRCHigh >>= 1;
                    CRCLow >>= 1;
                    if ((hightTemp & 0x01) == 0x01)
                    {
                        CRCLow |= 0x80;
                    }
                    if ((lowTemp & 0x01) == 0x01)
                    {
                        CRCHigh ^= polyH;
                        CRCLow ^= polyL;
                    }
                }
            }
            return new byte[] { CRCLow, CRCHigh };
        }

        /// <summary>
        /// Re-encodes as JPEG at quality 30 into a separate file, since Image.FromFile keeps the
        /// source locked until Dispose. Falls back to the source format without the quality setting
        /// when no JPEG encoder is found. Save errors reach the caller once the source is released.
        /// </summary>
        private void compressPic(string openpath, string savepath)
        {
            System.Drawing.Image tmpImg = System.Drawing.Image.FromFile(openpath);
            // The format is read before saving so that the fallback keeps the source encoding.
            System.Drawing.Imaging.ImageFormat tFormat = tmpImg.RawFormat;

            System.Drawing.Imaging.EncoderParameters CParam = new System.Drawing.Imaging.EncoderParameters();
            long[] quality = new long[] { 30 };
            System.Drawing.Imaging.EncoderParameter qualityParam = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
            // The parameterless EncoderParameters has exactly one slot, which holds the quality.
            CParam.Param[0] = qualityParam;
            try
            {
                System.Drawing.Imaging.ImageCodecInfo[] ici = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
                System.Drawing.Imaging.ImageCodecInfo ici_jpg = null;

                for (int i = 0; i < ici.Length; i++)
                {
                    // The encoder is matched by its description string; no match leads to the
                    // fallback branch.
                    if (ici[i].FormatDescription.Equals("JPEG"))
                    {
                        ici_jpg = ici[i];
                        break;
                    }
                }
                if (ici_jpg != null)
                {
                    tmpImg.Save(savepath, ici_jpg, CParam);
                }
                else
                {
                    tmpImg.Save(savepath, tFormat);
                }
            }
            catch
            {
                tmpImg.Dispose();
                throw;
            }
            tmpImg.Dispose();
        }

        public void CheckAllPicture()
        {
        }

    }
}
