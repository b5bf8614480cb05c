/*
 * Bridges a serial port and an EV handler class. Incoming bytes are pushed into an RFFrames buffer
 * through either SP_DataReceived overload. A background loop, started by threadStart, pulls frames
 * back out and handles them according to the device type. For "NORMAL" devices, text frames go
 * straight to EvDat. Otherwise, binary frames are wrapped as DataRepead and either forwarded or
 * queued for the getRepead and checkRepead methods, which consume that shared queue under a lock.
 * The loop also resends keep-alive bytes and reports link up or down through O_Send.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace IXBEROInterFace
{
    public class CEVIF
    {
        private SerialPort SP1;
        private NorreVo.UartPort EVClass = null;

        /// <summary>
        /// Shared between the receive handlers, which append bytes, and loopFrame and getFrame,
        /// which read frames. It is created in the constructor.
        /// </summary>
        RFFrames RFBuf = null;

        /// <summary>
        /// Set by threadStart and cleared by closeThread. The loop checks it once per pass, so a
        /// stop takes effect only when the current pass ends.
        /// </summary>
        bool thread_run = false;

        /// <summary>
        /// Filled only by the loop's non-NORMAL branch. Every read, add and removal locks on the
        /// list itself.
        /// </summary>
        List<DataRepead> repliesQueue = null;

        public bool startEEPROM()
        {
            // Passes the fixed value 0x98 to RFBuf and returns its result. endEEProm calls
            // noTestReceive on the same buffer.
            return RFBuf.testReceive(0x98); 
        }
        public void endEEProm() 
        {
            RFBuf.noTestReceive(); 
        }


        public CEVIF(SerialPort MSP,NorreVo.UartPort evclass)
        {
            SP1 = MSP;
            RFBuf = new RFFrames();
            repliesQueue = new List<DataRepead>();

            EVClass = evclass;
        }

        public void closeThread()
        {
            thread_run = false;
            // Waits so the loop, which sleeps 100 ms or 20 ms per idle pass, normally reaches its
            // next flag check before this returns. The thread is not joined.
            System.Threading.Thread.Sleep(150);
        }

        ~CEVIF()
        {

        }

        public Int64 getNowTimeStamp()
        {
            // Whole seconds since the Unix epoch, computed from local time and rounded to the
            // nearest second. It is compared against DataRepead.stamp to age queued replies.
            return Convert.ToInt64((DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);
        }

        public void threadStart()
        {
            if (thread_run == true) return;
            Thread tt = new Thread(this.loopFrame);
            // The flag is set before Start so the loop's while condition already holds on its
            // first pass.
            thread_run = true;
            tt.Start();
        }


        public int getRepeadValue(string type)
        {
            lock (repliesQueue)
            {
                // Add appends, so Find returns the oldest matching reply. Removing it means each
                // reply is returned once, and -1 is returned when none matches.
                DataRepead dr = repliesQueue.Find(reply => reply.type == type);
                if (dr != null)
                {
                    int retr = dr.value;
                    repliesQueue.Remove(dr);
                    return retr;
                }
                else return -1;
            }
        }

        public byte[] getRepeadBuf(string type)
        {
            lock (repliesQueue)
            {
                // Same lookup as getRepeadValue, but it returns the frame buffer, or null when no
                // reply of that type is queued.
                DataRepead dr = repliesQueue.Find(reply => reply.type == type);
                if (dr != null)
                {
                    byte[] retr = dr.buf;
                    repliesQueue.Remove(dr);
                    return retr;
                }
                else return null;
            }
        }

        public bool checkRepead(string type)
        {

            lock (repliesQueue)
            {
                // The matching entry is removed and its value and buffer are discarded. Only its
                // presence is reported.
                DataRepead dr = repliesQueue.Find(reply => reply.type == type);
                if (dr != null) {
                    repliesQueue.Remove(dr);
                    return true;
                }
                else return false;
            }
        }



        /// <summary>
        /// Polls received frames and tracks the link state in linkState: 0 is disconnected, 1 is
        /// connected. SERCON and SERCLS are each sent once per change, not on every frame or
        /// timeout.
        /// </summary>
        private void loopFrame()
        {
            int tick = 0;
            int tick1 = 0;
            int tick2 = 0;

            int linkState=0;

            //发操作上线指令打开通道
            if (EVClass.GetDeviceType() == "NORMAL")
            {
                // The opening sequence for the device type is sent only if the port is already
                // open. Otherwise no opening write happens and the loop starts anyway.
                if (SP1.IsOpen == true)
                {
                    byte[] op = new byte[] { 0x70, 0x6A, 0x6C, 0x6C, 0x44, 0x45, 0x31, 0x42, 0x42, 0x42, 0x38, 0x35, 0x39, 0x37, 0x44, 0x31, 0x31, 0x46, 0x41, 0x32 };
                    SP1.Write(op, 0, op.Length);
                }
            }
            else
            {
                if (SP1.IsOpen == true)
                {
                    byte[] op = new byte[]{0x73, 0x40};
                    SP1.Write(op, 0, op.Length);
                }
            }

            //等待设备开机准备好，缓冲上线包后再接收

            System.Threading.Thread.Sleep(300);

            while (thread_run == true)
            {
                if (EVClass.GetDeviceType() == "NORMAL")
                {
                    System.Threading.Thread.Sleep(100);
                    // The loop sleeps 100 ms before each read, so at most about ten text frames
                    // are handled per second.
                    string sFrame = RFBuf.getSimpleFrame();
                    if (sFrame != null)             //有东西收到后
                    {
                        if (sFrame == "hand") { }
                        else
                        {
                            // A frame such as "ev#12" splits into two parts and hands "12" to
                            // EvDat. A frame with no '#' or with several is ignored, though it
                            // still marks the link up below.
                            string[] msg = sFrame.Split(new Char[] { '#' });
                            if (msg.Length == 2)
                            {
                                if (msg[0] == "ev")
                                {
                                    EVClass.EvDat(msg[1]);
                                }
                            }
                        }
                        // Any received frame, including "hand", reports SERCON, but only on the
                        // change from down to up.
                        if (linkState == 0)
                        {
                            EVClass.O_Send("SERCON");
                            linkState = 1;
                        }
                        tick1=0;
                    }
                    else { }

                    tick++;
                    // tick counts every pass, with or without a frame, so the opening sequence is
                    // resent about every 5.1 s. tick1 is reset only by a received frame, so six
                    // resends in a row with no frame, roughly 31 s, report SERCLS.
                    if (tick > 50)
                    {
                        tick = 0;
                        if (SP1.IsOpen == true)
                        {
                            byte[] op = new byte[] { 0x70, 0x6A, 0x6C, 0x6C, 0x44, 0x45, 0x31, 0x42, 0x42, 0x42, 0x38, 0x35, 0x39, 0x37, 0x44, 0x31, 0x31, 0x46, 0x41, 0x32 };
                            SP1.Write(op, 0, op.Length);
                        }
                        tick1++;
                        if (tick1 > 5)
                        {
                            tick1 = 0;
                            if (linkState == 1)
                            {
                                EVClass.O_Send("SERCLS");
                                linkState = 0;
                            }
                        }
                    }
                }
                else
                {
                    //获取分析串口中收到的系统帧
                    try
                    {
                        // If getFrame or DataRepead throws, the catch below counts the pass as
                        // idle, the same as no frame.
                        byte[] Frame = RFBuf.getFrame();
                        if (Frame != null)//有东西收到后
                        {
                            // "ev" frames are passed on, "hand" frames are dropped, and every
                            // other type is queued in repliesQueue for the getRepead and checkRepead
                            // methods.
                            DataRepead dr = new DataRepead(Frame);
                            if (dr.type == "ev")
                            {
                                EVClass.EvDat(dr.value.ToString());
                            }
                            else if (dr.type == "hand") { }
                            else lock (repliesQueue) repliesQueue.Add(dr);

                            if (linkState == 0)
                            {
                                // An "scr" frame marks the link up without sending SERCON. Later
                                // frames then send nothing until the link has gone down again.
                                if (dr.type != "scr")
                                {
                                    EVClass.O_Send("SERCON");
                                }
                                linkState = 1;
                            }
                            tick1 = 0;
                        }
                        else
                        {
                            // The loop sleeps only when nothing arrived, so queued frames are
                            // drained back to back. tick therefore counts only idle or failed
                            // passes.
                            System.Threading.Thread.Sleep(20);
                            //计数直到一定时间没有相应的情况
                            tick++;
                        }
                    }
                    catch (Exception a)
                    {
                        System.Threading.Thread.Sleep(20);
                        //处理出错情况，当有多个相同的数据未处理带来的后续数据错误情况
                        //计数直到一定时间没有相应的情况
                        Console.WriteLine("接收分析出错：" + a.Message);
                        tick++;
                    }



                    // Every 51 idle passes, only the head of the queue, its oldest reply, is
                    // checked. It is dropped if older than 3 s, so stale replies are cleared at
                    // most one per round.
                    if (tick > 50)
                    {
                        tick = 0;
                        lock (repliesQueue)
                        {
                            if (repliesQueue != null && repliesQueue.Count > 0)
                            {
                                if (repliesQueue.Count > 0)
                                {
                                    if (getNowTimeStamp() - repliesQueue[0].stamp > 3) //当存在时间超过3秒的帧未处理，将这个帧删除
                                    {
                                        repliesQueue.RemoveAt(0);
                                    }
                                }
                            }
                        }

                        // Every sixth round sends the two-byte query. Six queries with no frame in
                        // between report SERCLS, which takes 36 rounds of 51 idle passes, at least
                        // about 37 s at 20 ms each.
                        tick2++;
                        if (tick2 > 5)
                        {
                            tick2 = 0;
                            //超时到了计数清楚，发送查询保持存在
                            if (SP1.IsOpen == true)
                            {
                                byte[] op = new byte[] { 0x73, 0x40};
                                SP1.Write(op, 0, op.Length);
                            }
                            tick1++;
                            if (tick1 > 5)
                            {
                                tick1 = 0;
                                if (linkState == 1)
                                {

                                    EVClass.O_Send("SERCLS");
                                    linkState = 0;
                                }
                            }
                        }
                    }
                }
            }
        }

        public FrameContent getFrame()
        {
            // Returns null when there is no buffer, no frame ready, or when FrameContent fails to
            // parse the frame. The parse error itself is swallowed.
            if (RFBuf == null) return null;
            byte[] frame = RFBuf.getFrame();
            if (frame != null)
            {
                FrameContent fc = new FrameContent();
                try
                {
                    fc.frameGet(frame);
                }
                catch { return null;}
                return fc; 
            }
            else return null;
        }

        public int openPort(string name)
        {
            // Returns 0 when the port is already open, keeping its current name and settings.
            // Otherwise it returns 1 on success, -2 if Open throws, or -1 if the port is still
            // closed afterwards.
            if (SP1.IsOpen == true) return 0;
            SP1.PortName = name;

            SP1.BaudRate = 115200;
            SP1.WriteTimeout = 3000;
            SP1.ReadTimeout = 3000;

            // DataReceived fires for each single byte. This class never subscribes SP_DataReceived
            // to the event itself.
            SP1.ReceivedBytesThreshold = 1;
            try
            {
                SP1.Open();
            }
            catch
            {
                return -2;
            }
            if (SP1.IsOpen == true)
            {
                return 1;
            }
            else return -1;
        }

        public int closePort()
        {
            // Returns 0 if the port was already closed, 1 once closed, or -1 if it is still open
            // after Close.
            if (SP1.IsOpen == false) return 0;
            SP1.Close();
            if (SP1.IsOpen == false)
            {
                return 1;
            }
            else return -1;
        }

        public bool getSerialPortStatu()
        {
            return SP1.IsOpen;
        }

        public SerialPort getSerialObj()
        {
            return SP1;
        }
        public int setLevel(int n)
        {
            // Returns -1 on a closed port. Otherwise it writes a fixed nine-byte command and
            // returns 0.
            if (SP1.IsOpen==false)return -1 ;
            byte[] op ={ 0x68, 0x03, 0x03, 0x68, 0x01, 0x01, 0x0A, 0x0C, 0x16};
            SP1.Write(op, 0, op.Length);
            return 0;
        }

        public void SP_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            //每次收到串口消息先装进一个缓存里
            try
            {
                int n = SP1.BytesToRead;      //先记录下来，避免某种原因，人为的原因，操作几次之间时间长，缓存不一致 
                // Reads exactly the count captured above. Bytes arriving in the meantime stay in
                // the driver buffer for the next event.
                byte[] buf = new byte[n];
                SP1.Read(buf, 0, n);
                RFBuf.dataIn(buf);
            }
            catch (Exception b)
            {
                Console.WriteLine(b.Message);
            }
        }

        public void SP_DataReceived(byte[] rdat)
        {
            // Lets bytes from another source enter the same buffer the loop and getFrame read
            // from.
            RFBuf.dataIn(rdat);
        }



    }
}
