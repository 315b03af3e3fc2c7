using System;

namespace Remote_Plugin
{
    public static class ByteKonvertierungen
    {
        /// <summary> Gibt einen Int32Wert für <paramref name="werte"/> von <paramref name="startindex"/> - <paramref name="startindex"/> + 4</summary>
        /// <exception cref="ArgumentException"> Index + 4 > Bye-Array </exception>
        /// <param name="werte">Array, welches umgewandelt wird.</param>
        /// <param name="startindex">Einträge in Array, wann ein Int32 beginnt.</param>
        public static int GetInt(byte[] werte, int startindex)
        {
            if ((startindex + 4) > werte.Length)
            {
                throw new ArgumentException("Übertragungsfehler, Index + 4 > Bye-Array");
            }
            int zahl = 0;
            // The bytes are read big-endian. For example, {0x00,0x00,0x01,0x02} gives 258. A
            // leading byte of 0x80 or higher gives a negative result.
            for (int index = startindex; index < startindex + 4; index++)
            {
                zahl = (zahl << 8) | werte[index];
            }
            return zahl;
        }

        /// <summary> Gibt einen UInt32Wert für <paramref name="werte"/> von <paramref name="startindex"/> - <paramref name="startindex"/> + 4</summary>
        /// <exception cref="ArgumentException"> Index + 4 > Bye-Array </exception>
        /// <param name="werte">Array, welches umgewandelt wird.</param>
        /// <param name="startindex">Einträge in Array, wann ein UInt32 beginnt.</param>
        public static uint GetUInt(byte[] werte, int startindex)
        {
            if ((startindex + 4) > werte.Length)
            {
                throw new ArgumentException("Übertragungsfehler, Index + 4 > Bye-Array");
            }
            // Big-endian, the same as GetInt but unsigned.
            return ((uint)werte[startindex] << 24) | ((uint)werte[startindex + 1] << 16) | ((uint)werte[startindex + 2] << 8) | (uint)werte[startindex + 3];
        }

        /// <summary> Gibt einen UShortWert für <paramref name="werte"/> von <paramref name="startindex"/> - <paramref name="startindex"/><paramref name="werte"/>+ 1</summary>
        /// <exception cref="ArgumentException"> Index + 2 > Bye-Array </exception>
        /// <param name="werte">Array, welches umgewandelt wird.</param>
        /// <param name="startindex">Einträge in Array, wann ein UShort beginnt.</param> 
        /// <exception cref="ArgumentException"> Gibt 0 zurück falls index > array oder negativ </exception>
        public static ushort GetUShort(byte[] werte, int startindex)
        {
            // A start outside 0..Length returns 0 instead of throwing. A start of Length-1 passes
            // this check and throws below.
            if (startindex > werte.Length || startindex < 0)
            {
                return 0;
            }

            if ((startindex + 2) > werte.Length)
            {
                throw new ArgumentException("Übertragungsfehler, Index + 2 > Bye-Array");
            }

            // Big-endian. For example, {0x12,0x34} gives 0x1234.
            return (ushort)((werte[startindex] << 8) | werte[(startindex + 1)]);
        }

        /// <summary> Gibt einen String für <paramref name="werte"/> von <paramref name="startindex"/> - <paramref name="startindex"/> + <paramref name="länge"/>-1</summary>
        /// <exception cref="ArgumentException"> Index + Länge > Bye-Array </exception>
        /// <param name="werte">Array, welches umgewandelt wird.</param>
        /// <param name="startindex">Einträge in Array, wann ein String beginnt.</param>
        /// <param name="länge">Anzahl an Einträgen.</param>
        public static string GetString(byte[] werte, int startindex, int länge)
        {
            // The array length must equal länge, otherwise " " is returned. Zero bytes are
            // skipped, not copied.
            if (werte.Length != länge)
            {
                return " ";
            }
            if ((startindex + länge) > werte.Length)
            {
                throw new ArgumentException("Übertragungsfehler, Index + Länge > Bye-Array");
            }
            string zahl = "";
            for (int index = startindex; index < (startindex + länge); index++)
            {
                if (werte[index] > 0)
                {
                    zahl += ((char)werte[index]).ToString();
                }
            }
            return zahl;
        }

        public static byte[] ConvertUintToByte(uint wert)
        {
            // Big-endian order is used, so GetUInt reverses this.
            return new byte[] { (byte)((wert >> 24) & 0xFF), (byte)((wert >> 16) & 0xFF), (byte)((wert >> 8) & 0xFF), (byte)(wert & 0xFF) };
        }

        /// <summary> Gibt 2 Bytes für einen Uint16 zurück.</summary>
        /// <param name="word">2Byte Wert, welcher in 2 Byte zerlegt werden soll.</param>
        public static byte[] Wordconverter(int word)
        {
            byte theBitsDontLie = 8;
            // Returns the high byte first, then the low byte. Only the low 16 bits of word are
            // used.
            return new byte[] { (byte)(word >> theBitsDontLie), (byte)(word & 0xFF) };
        }

        /// <summary> Prüft, ob in <paramref name="eingangsByte"/> das angefragte <paramref name="bitNumber"/></summary>
        /// <param name="eingangsByte">Der zu prüfende Wert.</param>
        /// <param name="bitNumber">Die zu prüfende Bit-Stelle.</param>
        public static bool CheckBit(byte eingangsByte, int bitNumber)
        {
            // bitNumber is zero-based in 0..7, while BitSetzen counts from 1.
            if (bitNumber < 8 && bitNumber > -1)
            {
                return ((eingangsByte & (1 << bitNumber)) > 0);
            }
            else throw new InvalidOperationException("Der Wert für BitNumber " + bitNumber + " war nicht im zulässigen Bereich! (BitNumber = (min)0 - (max)7)");
        }

        /// <summary> Setzt ein Bit in einem Byte.</summary>
        /// <param name="bit">Bit 1-8 zu setzen.</param>
        /// <param name="eingangsByte">0-255 byte, wo ein Bit gesetzt werden soll.</param>
        public static byte BitSetzen(int bit, byte eingangsByte)
        {
            if (bit >= 1 && bit <= 8)
            {
                // The bit is added, not ORed. It must not already be set, or the add carries into
                // the next bit.
                eingangsByte += (byte)(1 << (bit - 1));
            }
            return eingangsByte;
        }
    }
}
