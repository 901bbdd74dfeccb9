/*
 * Reads or sets one flag bit in an integer, and scales a numeric byte string by 1024 per
 * iteration, rounded to two places.
 */
using System;

namespace VellaLix.Utils
{
    public class TypeConvert
    {

        public static int GetBitValueFromAbility(int ability, int index)
        {
            if (ability == 0)
            {
                return 0;
            }
            if (index < 0)
            {
                return 0;
            }
            // Example: ability 6, index 2 gives mask 4, masked value 4, shifted down to 1.
            int mask = 1 << index;
            int result = ability & (mask);
            result = result >> index;
            return result;
        }

        public static int CalculateAbilityFromBitValue(int bitValue, int index)
        {

            if (bitValue == 0)
            {
                return 0;
            }

            // Example: bitValue 1, index 3 gives 9; a bitValue of 0 returns 0 with no bit set.
            int mask = 1 << index;
            return bitValue | mask;
        }

        public static decimal ConvertBytes(string b, int iteration)
        {
            long divisor = 1;
            for (int i = 0; i < iteration; i++)
                divisor = divisor * 1024;
            return Math.Round(Convert.ToDecimal(b) / Convert.ToDecimal(divisor), 2, MidpointRounding.AwayFromZero);
        }
    }

}
