/*
 * Parses a received frame into three parts: an address, a type name chosen by its second byte, and
 * payload bytes. It can then read the payload's leading decimal digit bytes as a string. frameGet
 * must run before getNum.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXBEROInterFace
{
    /*
     * 
     * CEV帧内容解析
     * 
     */
    public class FrameContent
    {
        //  src: ctrl2sys,sys2ctrl,evdata ,, 
        string[] typelist = { "未知",
            "ctrl2sys","sys2ctrl","evdata",
            "未使用",
            "未使用",
            "未使用",
            "未使用","未使用","未使用","未使用",
            "未使用","未使用","未使用","未使用",
            "未使用","未使用","未使用","evdata"};
        /*
         *      ctrl2sys:  f f addr len data
         *      sys2ctrl   f d addr len data
         *      ev data    f adv+addr len data
         * 
         */

        /*
         *  ev1 ev1 #1
         *  ..  ..
         *  ev5
         *  hand
         */

        public string type="";
        public int address = -1;
        public List<byte> data = null;
        /*
         *  0x55 0xbb   len  0      设备回复回应包  从设备回复了数据
         *  0x55 0xcc   len  dat    对应的设备回复数据
         * 
         */

        public FrameContent()
        {
            data = new List<byte>();
        }

        /// <summary>
        /// Frames under two bytes leave the fields unchanged. f[1] indexes typelist, so it must be
        /// 0..18. Payload bytes are appended to any earlier data.
        /// </summary>
        public void frameGet(byte[] f)
        {
            if (f.Length < 2) return;
            
            address = f[0];
            type = typelist[f[1]];
            for (int i = 2; i < f.Length; i++)
            {
                data.Add(f[i]);
            }
        }

        public string getNum()
        {
            // Data must be non-empty, as Last throws otherwise. Example: data {1,2,3,0x0F} ends in
            // 0x0F and has more than two bytes, so digits 1, 2 and 3 are collected, 15 stops the
            // loop, and "123" is returned.
            if (data.Last() == 0x0F|| data.Last()==0x14)
            {
                if (data.Count <=2) return null;
                string str="";
                foreach (byte bt in data)
                {
                    int vv = bt;
                    if (vv >= 0 && vv <= 9)
                        str += vv;
                    else break;
                }
                if (str.Length > 0)
                {
                    try
                    {
                        return str;
                    }
                    catch
                    {
                        return null;
                    }

                }
            }
            return null;
            
        }

        
    }
}
