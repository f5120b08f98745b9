/*
 * Packs a Color into one int as RGBA bytes, with red in the highest byte, and unpacks it back.
 */
using UnityEngine;

public static class ColorExtensions
{
        public static int PackColor(Color colorToPack) 
        {
                // Converting to Color32 quantises each channel to 0–255, so a round trip can shift
                // values slightly.
                Color32 c = colorToPack;
                int packedColor = 0;
                packedColor |= c.r;
                packedColor <<= 8;
                packedColor |= c.g;
                packedColor <<= 8;
                packedColor |= c.b;
                packedColor <<= 8;
                packedColor |= c.a;
                return packedColor;
        }

        public static Color UnPackColor(int packedColor)
        {
                // Masking with 0xFF discards sign bits, so opaque red packs to 0xFF0000FF, a
                // negative int, and still unpacks to 255,0,0,255.
                byte r = (byte)((packedColor >> 24) & 0xFF);
                byte g = (byte)((packedColor >> 16) & 0xFF);
                byte b = (byte)((packedColor >> 8) & 0xFF);
                byte a = (byte)((packedColor >> 0) & 0xFF);
                return new Color32(r, g, b, a);
        }
}
