/*
 * Buffers raw bytes from a radio link in one byte queue and cuts recognised command frames out of
 * it. dataIn appends bytes and caps the queue. getFrame scans for 0x55 or 0xAA headers and removes
 * each matched frame together with the bytes before it. getSimpleFrame instead consumes one byte
 * at a time as an event name. testReceive switches getFrame into a raw mode that returns the whole
 * buffered block once enough bytes arrive, and the synchronized calls on one instance do not
 * interleave. DataRepead turns a returned frame into a type, a value and a receive time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace IXBEROInterFace
{
    /*************************         RF  帧信息         *****************************/
    /* ixbero host:  55 DD Num-0x0f len(2) Data  0x0f 0x65*/
    /* EV Dev: 55 AA Num-0x0f  0x00 de */
    /*
     * EV 帧：	55 CC  len data
     * EV crichton: 55 ff addr len data
     *              55 ee addr len data
     * EV I send:   55 dd addr len data
     */

    /*
     * EDCOM cmd&ack
     */
    public class RFFrames
    {

        /* 
         *  test  read  
         */
        int TestRead=0;
        public void checkedData(byte[] buf)
        {

        }
        /// <summary>
        /// Raw mode is armed only while the queue is empty, so the returned block starts with the
        /// first byte received after arming. A value of l at or below zero leaves raw mode off.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool testReceive(int l)
        {
            if (work.Count == 0)
            {
                TestRead = l;
                return true;
            }
            else return false;
        }
        /// <summary>
        /// Disarms raw mode and leaves buffered bytes in place, so normal frame scanning resumes on
        /// them.
        /// </summary>
        public void noTestReceive()
        {
            TestRead = 0;
        }
        /*
         * 数据接收处理，格式判断，加入工作区
         */
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void dataIn(byte [] buf)
        {
            
            // count keeps the running total of bytes received, including bytes later trimmed.
            int i, len = buf.Length;
            
            for (i = 0; i < len; i++)
                work.Add(buf[i]);

            int cc=work.Count; 
            // Past 2000 bytes the oldest are dropped. With 2500 bytes, 2500 - 2001 = 499 are
            // removed, leaving the newest 2001.
            if (cc > 2000)
            {
                work.RemoveRange(0, cc - 2001);
            }
            count += len;
        }


        /*  
         * 简易指令，帧获取
         */
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string getSimpleFrame()
        {
            // Each call consumes one byte whether or not it matches. An unmatched byte is
            // discarded and gives null, as does an empty queue.
            if (work.Count > 0)                      
            {
                int f = work[0];

                work.RemoveAt(0);
                switch (f)
                {
                    case 0x32: return "hand";
                    case 0x41: case 0x61: return "ev#1";
                    case 0x42: case 0x62: return "ev#2";
                    case 0x43: case 0x63: return "ev#3";
                    case 0x44: case 0x64: return "ev#4";
                    case 0x45: case 0x65: return "ev#5";
                }
            }
            return null;
        }

         /*
         * 获取下一帧
         */
        [MethodImpl(MethodImplOptions.Synchronized)]
        public byte[] getFrame()
        {
            int i=0;

            // In raw mode nothing is parsed. Until TestRead bytes are buffered the call returns
            // null. After that, every buffered byte is returned, possibly more than TestRead, the
            // queue is cleared and raw mode ends.
            if (TestRead > 0)
            {
                if (work.Count < TestRead)
                {
                    return null;
                }
                else
                {
                    List<byte> tr = new List<byte>();
                    i = 0;
                    foreach (byte b in work)
                    {
                        tr.Add(b);
                    }
                    work.Clear();
                    TestRead = 0;
                    return tr.ToArray();
                }
            }

            List<byte> tl = new List<byte>();

    
            i = 0;
            // Scans from the front for the first complete frame. Headers whose frame is incomplete
            // or whose code is not listed are skipped. If nothing completes, the queue is left
            // unchanged and null is returned.
            foreach (byte c in work)
            {
                if (c == 0x55)
                {
                    if ((work.Count - i) < 2)
                    {
                        /* 数据长度太短 */
                    }
                    else
                    {
                        /* 判断*/
                        int cc = work[i + 1];
                        // Codes 0xC0 and 0xC9 make two-byte frames, and 0xC1, 0xC5, 0xC6 and 0xC7
                        // carry one extra byte. Example: queue {0x10,0x55,0xC1,0x07,0x99} matches
                        // at i=1, returns {0x55,0xC1,0x07}, removes four bytes and leaves {0x99}.
                        switch (cc)
                        {
                            case 0xC0://    //  开关命令

                                /* 单字节帧 */
                                if ((work.Count - i) < 2)
                                {
                                    /* 数据长度太短 */
                                    break;
                                }

                                /* 开关 命令/回应 */
                                tl.Add(0x55);
                                tl.Add(work[i + 1]);

                                // Returning right after RemoveRange ends the foreach before the
                                // changed list is enumerated again.
                                work.RemoveRange(0, i + 2);
                                return tl.ToArray();
                            case 0xC1://    //  功能命令

                                /* 双字节帧 */
                                if ((work.Count - i) < 3)
                                {
                                    /* 数据长度太短 */
                                    break;
                                }

                                /* 开关 命令/回应 */
                                tl.Add(0x55);
                                tl.Add(work[i + 1]);
                                tl.Add(work[i + 2]);

                                work.RemoveRange(0, i + 3);
                                return tl.ToArray();
                            case 0xC5://    //  EV 指令
                                /* 双字节帧 */
                                if ((work.Count - i) < 3)
                                {
                                    /* 数据长度太短 */
                                    break;
                                }

                                /* 开关 命令/回应 */
                                tl.Add(0x55);
                                tl.Add(work[i + 1]);
                                tl.Add(work[i + 2]);

                                work.RemoveRange(0, i + 3);
                                return tl.ToArray();
                            case 0xC6://    //  EV 指令
                                /* 双字节帧 */
                                if ((work.Count - i) < 3)
                                {
                                    /* 数据长度太短 */
                                    break;
                                }

                                /* 开关 命令/回应 */
                                tl.Add(0x55);
                                tl.Add(work[i + 1]);
                                tl.Add(work[i + 2]);

                                work.RemoveRange(0, i + 3);
                                return tl.ToArray();
                            case 0xC7://    //  EV 指令
                                /* 双字节帧 */
                                if ((work.Count - i) < 3)
                                {
                                    /* 数据长度太短 */
                                    break;
                                }

                                /* 开关 命令/回应 */
                                tl.Add(0x55);
                                tl.Add(work[i + 1]);
                                tl.Add(work[i + 2]);

                                work.RemoveRange(0, i + 3);
                                return tl.ToArray();
                            case 0xC9://    //  EV 指令
                                /* 单字节帧 */
                                if ((work.Count - i) < 2)
                                {
                                    /* 数据长度太短 */
                                    break;
                                }

                                /* 开关 命令/回应 */
                                tl.Add(0x55);
                                tl.Add(work[i + 1]);

                                work.RemoveRange(0, i + 2);
                                return tl.ToArray();
                        }
                    }
                }
                //  rf L
                else if (c == 0xAA)
                {
                    // An 0xAA frame spans eleven bytes, so it is examined only once eleven bytes
                    // from the header are buffered.
                    if ((work.Count - i) < 11)
                    {
                        /* 数据长度太短 */
                    }
                    else
                    {
                        /* 判断*/
                        int cc = work[i + 1];
                        switch (cc)
                        {
                            case 0xC1://    //  功能命令
                                // Only code 0xC1 is accepted, and only with bytes 2 to 4 equal to
                                // 0x0F 0x4F 0x4B and bytes 7 to 10 equal to 0xCC 0x33 0xC3 0x3C.
                                // Any mismatch falls through to the next header.
                                if (work[i + 2] == 0x0F)
                                if (work[i + 3] == 0x4F)
                                    if (work[i + 4] == 0x4B)
                                        if (work[i + 7] == 0xCC && work[i + 8] == 0x33 && work[i + 9] == 0xC3 && work[i + 10] == 0x3C)
                                        {
                                            /* 双字节帧 */
                                            /* 开关 命令/回应 */
                                            tl.Add(0xAA);
                                            tl.Add(work[i + 5]);
                                            tl.Add(work[i + 6]);

                                            // The whole eleven-byte frame and everything before it
                                            // leave the queue, though only 0xAA and the bytes at
                                            // offsets 5 and 6 are returned.
                                            work.RemoveRange(0, i + 11);
                                            return tl.ToArray();
                                        }
                                break;
                        }
                    }
                }

                i++;
            }
            return null;
        }



        /* 队列 */
        List < byte > work = new List<byte>();
        /*
         * 计数
         */
        public long count = 0;
    }




    #region RF 缓存处理结构
    /*  移除重复次数多余的数据 */
    public class DataRepead
    {
        /// <summary>
        /// Expects a frame as produced by getFrame: two bytes, plus a third for codes 0xC1, 0xC5,
        /// 0xC6 and 0xC7. The type names in strs pair with the rows of ds by index.
        /// </summary>
        public DataRepead(byte[] data)
        {
            int[,] ds = { {0x55,0xC1},
                         {0x55,0xC6},
                         {0x55,0xC7},
                         {0x55,0xC5},
                         {0x55,0xC0},
                         {0x55,0xC9}
                     };
            string[] strs = {"staff",
                             "func",
                             "adv",
                             "ev",
                             "hand",
                             "reset"
                         };
            type = "buf";
            // The first matching row sets the type. If no row matches, type stays "buf" for the
            // checks below.
            for (int i = 0; i < ds.GetLength(0); i++)
            {
                if (data[0] == ds[i, 0] && data[1] == ds[i, 1])
                {
                    type = strs[i];
                    break;
                }
            }
            // The one-byte argument of these four types becomes value, while "hand" and "reset"
            // keep -1.
            if (type == "staff" || type == "func" || type == "adv" || type == "ev")
            {
                value = data[2];
            }
            stamp = getNowTimeStamp();

            /*
             * ave EV
             */
            if (type == "buf")
            {
                // Example: {0xAA, 0x12, 2} gives (18 - 16) * 4 + 2 = 10. A data[1] below 16 or a
                // data[2] above 3 gives -1.
                if (data[0] == 0xAA) //  ave EV
                {
                    type = "scr";
                    if (data[1] >= 16 && data[2] <= 3)
                    {
                        value = (data[1] - 16) * 4 + data[2];
                    }
                    else
                    {



                        value = -1;
                    }
                }

            }

            // Unclassified frames keep a reference to the caller's array, not a copy, so later
            // changes to that array show through buf.
            if (type == "buf")
            {
                buf = data;
            }

            

        }
        public int value = -1;
        public string type = "unknow";
        public byte[] buf = null;
        public long stamp = 0;

        /// <summary>
        /// Gives whole seconds since the fixed reference time, rounded to the nearest by
        /// Convert.ToInt64. It uses DateTime.Now, so it follows the local clock rather than UTC.
        /// </summary>
        public long getNowTimeStamp()
        {
            return Convert.ToInt64(
                (DateTime.Now - new DateTime(1970,1,1,0,0,0,0)).TotalSeconds);
        }
    }
#endregion RF 缓存处理结构

}
