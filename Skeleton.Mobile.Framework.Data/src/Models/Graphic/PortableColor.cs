/*
 * Parses a hex colour text into four bytes and writes it back as eight upper-case hex digits.
 */
using System;
using System.Globalization;

namespace Skeleton.Mobile.Framework.Data.Models.Graphic
{
    /// <summary>
    /// A colour independent of the platform; written as "#AARRGGBB".
    /// </summary>
    public class PortableColor
    {
        /// <summary>
        /// Opaque black.
        /// </summary>
        public PortableColor()
        {
            this.Alpha = 0xFF;
        }

        /// <summary>
        /// From "#RRGGBB" or "#AARRGGBB" (the leading # may be left out).
        /// </summary>
        public PortableColor(string hex)
            : this()
        {
            string digits = hex.TrimStart('#');
            // Only six or eight digits pass, and other lengths throw; non-hex characters make
            // uint.Parse throw a FormatException.
            if (digits.Length != 6 && digits.Length != 8)
            {
                throw new FormatException("Color has to be #RRGGBB or #AARRGGBB: " + hex);
            }

            uint value = uint.Parse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (digits.Length == 8)
            {
                // For "#80FF0000" the value is 0x80FF0000, so Alpha becomes 0x80 (128).
                this.Alpha = (byte)(value >> 24);
            }

            // With six digits, Alpha keeps 0xFF from this(). Each byte cast keeps the low eight
            // bits, so "FF8800" gives Red 255, Green 136, Blue 0.
            this.Red = (byte)(value >> 16);
            this.Green = (byte)(value >> 8);
            this.Blue = (byte)value;
        }

        public byte Alpha { get; set; }

        public byte Red { get; set; }

        public byte Green { get; set; }

        public byte Blue { get; set; }

        public override string ToString()
        {
            // Alpha is always written, so "#FF8800" comes back as "#FFFF8800".
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", this.Alpha, this.Red, this.Green, this.Blue);
        }
    }
}
