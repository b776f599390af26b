/*
 * Turns Aztec pixel data from the shared core into an Android ARGB bitmap, reordering each pixel's
 * bytes and forcing one byte to 255.
 */
using System;
using Android.Graphics;
using Java.Nio;
using Wallet.Core;
using Wallet.Core.Interfaces;
using Wallet.Droid.Utilities;

namespace Wallet.Droid.Utilities
{
	public static class BarcodeUtils
	{
	    const int BitsPerComponent = 8;
        const int Components = 4;

		public static Bitmap GenerateAztec(int aWidth, int aHeight, string aText)
		{
		    Byte[] pixelData = new Shared().GenerateAztecCode(aWidth, aHeight, aText);
            // Height is derived from the data at 4 bytes per pixel, not taken from aHeight. For
            // example, 40,000 bytes at width 100 give 100 rows.
            int aHeight2 = (pixelData.Length / Components) / aWidth;

		    Bitmap bitmap = Bitmap.CreateBitmap(aWidth, aHeight2, Bitmap.Config.Argb8888);
            bitmap.CopyPixelsFromBuffer(MakeBuffer(pixelData, pixelData.Length));

            return bitmap;
		}

        /// <summary>
        /// Rewrites src in place, so the caller's array is changed. In each 4-byte pixel, bytes 1
        /// to 3 are written in reverse order into positions 0 to 2, and position 3 becomes 255. For
        /// example, [x,10,20,30] becomes [30,20,10,255].
        /// </summary>
        private static ByteBuffer MakeBuffer(byte[] src, int n)
        {
            ByteBuffer buffer = ByteBuffer.Allocate(n);
            for(int i = 0; i < src.Length/4; i++)
            {
                int j = 4 * i;
                byte k = src[j + 1];
                byte l = src[j + 2];
                byte i1 = src[j + 3];
                src[j] = i1;
                src[j + 1] = l;
                src[j + 2] = k;
                src[j + 3] = 255;
             }
            buffer.Put(src);
            // Rewinds so CopyPixelsFromBuffer reads from the start rather than from the end of the
            // written data.
            buffer.Rewind();
            return buffer; 
        }  
    }
}
