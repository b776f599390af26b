/*
 * Holds one wheel piece's id, image URL, optional image bytes, piece type and background color.
 * The color is parsed from a hex string in the constructor and exposed as separate 0–255 channel
 * bytes.
 */
using System;
using Xamarin.Forms;

namespace Wallet
{
    public class PieceUrlModel
    {
        int id;
        string url;
        byte[] bytes;
        WheelPieceType type;
        Color colorBg;

        //################################################################
        //
        //		Setter getter.
        //
        //################################################################
        public int ID
        {
            set { id = value; }
            get { return id; }
        }

        public string URL
        {
            set { url = value; }
            get { return url; }
        }

        public byte[] Bytes
        {
            set { bytes = value; }
            get { return bytes; }
        }

        public WheelPieceType Type
        {
            set { type = value; }
            get { return type; }
        }

        public Color ColorBg
        {
            set { colorBg = value; }
            get { return colorBg; }
        }

        /// <summary>
        /// Color channels are doubles from 0 to 1. Multiplying by 255 and casting truncates rather
        /// than rounds, so 1.0 gives 255 and 0.5 gives 127, not 128.
        /// </summary>
        public Byte GetBgRed()
        {
            return (Byte)(colorBg.R * 255);
        }

        public Byte GetBgGreen()
        {
            return (Byte)(colorBg.G * 255);
        }

        public Byte GetBgBlue()
        {
            return (Byte)(colorBg.B * 255);
        }

        public Byte GetBgAlpha()
        {
            return (Byte)(colorBg.A * 255);
        }

        /// <summary>
        /// True for any non-null array, including an empty one. The constructor never sets bytes,
        /// so this stays false until Bytes is assigned.
        /// </summary>
        public bool IsImageBytes()
        {
            if (bytes == null)
            {
                return false;
            }

            return true;
        }

        //################################################################
        //
        //		Constructor.
        //
        //################################################################
        public PieceUrlModel(int _id, string _url, WheelPieceType _type, string _colorBg)
        {
            id = _id;
            url = _url;
            type = _type;
            colorBg = Color.FromHex(_colorBg);
        }
    }
}
