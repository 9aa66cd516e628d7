/*
 * Packs and unpacks an image message as one flat byte array. The array holds a 140-byte fixed
 * header followed by the raw image bytes. The header fields, in order, are sender id (30),
 * receiver id (30), length (5), message flag (20), file format (50) and trailer (5). String
 * properties write UTF-8 into zero-padded header buffers. msgBytes joins the buffers in that
 * order, and the byte[] constructor splits incoming data in the same order, so msgBytes output
 * parses back into the same fields.
 */
using System;
using System.Collections;


namespace agsXMPP.image
{
    /// <summary>
    /// 图片消息
    /// </summary>
    public class ImageMsg
    {
        /// <summary>
        /// Each header field is a fixed-size buffer; together they add up to 140 bytes and set
        /// every offset used in msgBytes and in the parsing constructor.
        /// </summary>
        private byte[] sendId = new byte[30];
        private byte[] receverId = new byte[30];
        private byte[] msgheader = new byte[20];
        private byte[] msgImage = new byte[1024 * 200];
        private byte[] fileName = new byte[50];
        private byte[] length = new byte[5];
        /// <summary>
        /// The trailer starts as the UTF-8 bytes of a 5-character string; parsing replaces it with
        /// the trailer from the received data.
        /// </summary>
        private byte[] trailer = System.Text.Encoding.UTF8.GetBytes("12345");
        private ArrayList arrayImg = new ArrayList();



        public ImageMsg(byte[] Data)
        {


            // Input shorter than the 140-byte header is ignored, so every field keeps its initial
            // value.
            if (Data.Length < 140)
                return;
            int count = 0;

            System.Buffer.BlockCopy(Data, count, sendId, 0, sendId.Length);
            count += sendId.Length;

            System.Buffer.BlockCopy(Data, count, receverId, 0, receverId.Length);
            count += receverId.Length;
            System.Buffer.BlockCopy(Data, count, length, 0, length.Length);

            count += length.Length;
            System.Buffer.BlockCopy(Data, count, msgheader, 0, msgheader.Length);

            count += msgheader.Length;
            System.Buffer.BlockCopy(Data, count, fileName, 0, fileName.Length);

            count += fileName.Length;
            System.Buffer.BlockCopy(Data, count, trailer, 0, trailer.Length);

            count += trailer.Length;
            // Everything after the header is the image. A 1140-byte array gives count 140 and a
            // 1000-byte msgImage; an array of exactly 140 bytes gives an empty one.
            int totalLength = Data.Length - count;
            msgImage = new byte[totalLength];
            System.Buffer.BlockCopy(Data, count, msgImage, 0, totalLength);

        }
        /// <summary>
        /// 格式：	----------------------------------------------------
        /// |	发送者 id			|	接收者 id				| 					---
        /// ----------------------------------------------------		|
        /// |	图片要发送给接收者的 msg 标志	|						| 					|
        /// ----------------------------------------------------	---Header
        /// |					|		|					|	|
        /// ----------------------------------------------------		|
        /// |							|						| 					|
        /// ----------------------------------------------------		---
        /// |							|		|				body				|
        /// ----------------------------------------------------
        /// </summary>
        public ImageMsg()
        {
        }

        /// <summary>
        /// 发送者 id
        /// </summary>
        public string SendId
        {
            set
            {
                // The fixed 30-byte buffer is cleared, then the encoded bytes are copied in; a
                // value longer than 30 bytes makes CopyTo throw.
                System.Array.Clear(sendId, 0, sendId.Length);
                System.Text.Encoding.UTF8.GetBytes(value).CopyTo(sendId, 0);
            }
            get
            {
                // Trim('\0') removes the zero padding left by the cleared buffer, so a short id
                // reads back without trailing nulls.
                return System.Text.Encoding.UTF8.GetString(sendId).Trim('\0');
            }

        }

        /// <summary>
        /// 接收者 id
        /// </summary>
        public String ReceverId
        {
            set
            {
                // The same 30-byte limit and clearing as SendId apply here.
                System.Array.Clear(receverId, 0, receverId.Length);
                System.Text.Encoding.UTF8.GetBytes(value).CopyTo(receverId, 0);
            }
            get
            {
                return System.Text.Encoding.UTF8.GetString(receverId).Trim('\0');
            }

        }

        public byte[] msgBytes
        {
            get
            {
                // The size comes from getMsgLength, so each buffer is copied at its full fixed
                // length, padding included, and the whole image comes last.
                byte[] packets = new byte[getMsgLength];
                int count = 0;
                System.Buffer.BlockCopy(sendId, 0, packets, count, sendId.Length);
                count += sendId.Length;
                System.Buffer.BlockCopy(receverId, 0, packets, count, receverId.Length);
                count += receverId.Length;
                System.Buffer.BlockCopy(length, 0, packets, count, length.Length);
                count += length.Length;
                System.Buffer.BlockCopy(msgheader, 0, packets, count, msgheader.Length);
                count += msgheader.Length;
                System.Buffer.BlockCopy(fileName, 0, packets, count, fileName.Length);
                count += fileName.Length;
                System.Buffer.BlockCopy(trailer, 0, packets, count, trailer.Length);
                count += trailer.Length;
                System.Buffer.BlockCopy(msgImage, 0, packets, count, msgImage.Length);
                return packets;
            }
        }


        /// <summary>
        /// 发送图片自定义消息标志 msgheader 长度为 20
        /// </summary>
        public String MsgHeader
        {
            set
            {
                System.Array.Clear(msgheader, 0, msgheader.Length);
                // A flag that encodes to more than 20 bytes makes CopyTo throw.
                System.Text.Encoding.UTF8.GetBytes(value).CopyTo(msgheader, 0);
            }
            get
            {
                return System.Text.Encoding.UTF8.GetString(msgheader).Trim('\0');
            }

        }



        /// <summary>
        /// 图片文件格式，例如：png，gif
        /// </summary>
        public String FileName
        {
            set
            {
                System.Array.Clear(fileName, 0, fileName.Length);
                // The format text must fit in 50 UTF-8 bytes, or CopyTo throws.
                System.Text.Encoding.UTF8.GetBytes(value).CopyTo(fileName, 0);
            }
            get
            {
                return System.Text.Encoding.UTF8.GetString(fileName).Trim('\0');
            }

        }

        /// <summary>
        /// 图片数据
        /// </summary>
        public ArrayList ArrayImg
        {
            set
            {
                // The list is kept by reference and is not written into msgBytes.
                arrayImg = value;
            }
            get
            {
                return arrayImg;
            }

        }

        public byte[] MsgImage
        {
            set
            {
                // The setter copies the caller's array, but the getter returns the internal array
                // itself, so edits made through the getter change the serialized image.
                msgImage = new byte[value.Length];
                value.CopyTo(msgImage, 0);
            }
            get
            {
                return msgImage;
            }

        }

        /// <summary>
        /// 获得消息长度
        /// </summary>
        public int getMsgLength
        {
            get
            {
                // The header sizes add up to 140, so a 1000-byte image gives 1140.
                return msgheader.Length + receverId.Length + sendId.Length + msgImage.Length + fileName.Length + length.Length + trailer.Length;
            }
        }

        public int Length
        {
            set
            {
                // BitConverter writes 4 bytes, in the machine's byte order, into the 5-byte field;
                // the fifth byte keeps its previous value.
                System.BitConverter.GetBytes(value).CopyTo(length, 0);
            }
            get
            {
                // Only the first 4 of the 5 bytes are read.
                return System.BitConverter.ToInt32(length, 0);
            }
        }


    }
}
