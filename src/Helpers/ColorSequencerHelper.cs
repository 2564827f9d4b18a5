/*
 * Hands out fill brushes and matching text colors in a rotating sequence driven by two static
 * counters, one per method, both starting at 3. Each GetColor or GetTextColor call returns the
 * entry for its counter's current index and then advances that counter, wrapping back to 3 once it
 * passes the largest SequenceColor value. Text colors are black or white for each index, so
 * calling the two methods in step keeps each text color paired with the brush of the same index.
 * ResetIntex realigns both counters.
 */
using System;
using System.Linq;

namespace ZenvoLix.Helpers
{
    public class ColorSequencerHelper
    {
        /// <summary>
        /// Shared by every caller in the process; the next GetColor returns the brush for this
        /// index.
        /// </summary>
        static int colorId = 3;
        /// <summary>
        /// Kept separate from colorId, so the two stay aligned only if GetColor and GetTextColor
        /// are called equally often between resets.
        /// </summary>
        static int textColorId = 3;

        /// <summary>
        /// Sets both counters to the same index so the next brush and text color pair up; an index
        /// with no switch case makes both methods return null for that call.
        /// </summary>
        public static void ResetIntex(int index = 3)
        {
            textColorId = index;
            colorId = index;
        }

        public static Brush GetColor()
        {
            Brush brush = null;
            // Any index outside 0 to 21 matches no case, leaving brush null.
            switch (colorId)
            {
                case 0:
                    brush = Brush.PaleVioletRed;
                    break;
                case 1:
                    brush = Brush.Red;
                    break;
                case 2:
                    brush = Brush.DarkRed;
                    break;
                case 3:
                    brush = Brush.OrangeRed;
                    break;
                case 4:
                    brush = Brush.Orange;
                    break;
                case 5:
                    brush = Brush.DarkOrange;
                    break;
                case 6:
                    brush = Brush.LightYellow;
                    break;
                case 7:
                    brush = Brush.Yellow;
                    break;
                case 8:
                    brush = Brush.YellowGreen;
                    break;
                case 9:
                    brush = Brush.LightGreen;
                    break;
                case 10:
                    brush = Brush.Green;
                    break;
                case 11:
                    brush = Brush.DarkGreen;
                    break;
                case 12:
                    brush = Brush.LightBlue;
                    break;
                case 13:
                    brush = Brush.Blue;
                    break;
                case 14:
                    brush = Brush.DarkBlue;
                    break;
                case 15:
                    brush = Brush.BlueViolet;
                    break;
                case 16:
                    brush = Brush.Violet;
                    break;
                case 17:
                    brush = Brush.DarkViolet;
                    break;
                case 18:
                    brush = Brush.LightGray;
                    break;
                case 19:
                    brush = Brush.Gray;
                    break;
                case 20:
                    brush = Brush.DarkGray;
                    break;
                case 21:
                    brush = Brush.Black;
                    break;
            }
            // colorId++ yields the old index and increments the field, so the ternary keeps old
            // plus one if old was at most the enum's maximum M, or 3 otherwise. Starting at 3, the
            // sequence runs 3, 4, …, M, M+1 and then back to 3.
            colorId = colorId++ <= Enum.GetValues(typeof(SequenceColor)).Cast<int>().Max() ? colorId : 3;
            return brush;
        }


        public static Microsoft.Maui.Graphics.Color GetTextColor()
        {
            Microsoft.Maui.Graphics.Color color = null;
            // Each case number matches the GetColor case of the same number, the trailing comments
            // name that brush, and the value is either black or white.
            switch (textColorId)
            {
                case 0:
                    color = Color.FromArgb("#000000"); //PaleVioletRed
                    break;
                case 1:
                    color = Color.FromArgb("#FFFFFF"); //Red
                    break;
                case 2:
                    color = Color.FromArgb("#FFFFFF"); //DarkRed
                    break;
                case 3:
                    color = Color.FromArgb("#000000"); //OrangeRed
                    break;
                case 4:
                    color = Color.FromArgb("#000000"); //Orange
                    break;
                case 5:
                    color = Color.FromArgb("#000000"); //DarkOrange
                    break;
                case 6:
                    color = Color.FromArgb("#000000"); //LightYellow
                    break;
                case 7:
                    color = Color.FromArgb("#000000"); //Yellow
                    break;
                case 8:
                    color = Color.FromArgb("#000000"); //YellowGreen
                    break;
                case 9:
                    color = Color.FromArgb("#000000"); //LightGreen
                    break;
                case 10:
                    color = Color.FromArgb("#000000"); //Green
                    break;
                case 11:
                    color = Color.FromArgb("#000000"); //DarkGreen
                    break;
                case 12:
                    color = Color.FromArgb("#000000"); //LightBlue
                    break;
                case 13:
                    color = Color.FromArgb("#FFFFFF"); //Blue
                    break;
                case 14:
                    color = Color.FromArgb("#FFFFFF"); //DarkBlue
                    break;
                case 15:
                    color = Color.FromArgb("#000000"); //BlueViolet
                    break;
                case 16:
                    color = Color.FromArgb("#FFFFFF"); //Violet
                    break;
                case 17:
                    color = Color.FromArgb("#FFFFFF"); //DarkViolet
                    break;
                case 18:
                    color = Color.FromArgb("#000000"); //LightGray
                    break;
                case 19:
                    color = Color.FromArgb("#000000"); //Gray
                    break;
                case 20:
                    color = Color.FromArgb("#FFFFFF"); //DarkGray
                    break;
                case 21:
                    color = Color.FromArgb("#FFFFFF"); //Black
                    break;
            }

            // Advances the same way colorId does in GetColor, wrapping to 3 once the index passes
            // the SequenceColor maximum.
            textColorId = textColorId++ <= Enum.GetValues(typeof(SequenceColor)).Cast<int>().Max() ? textColorId : 3;
            return color;
        }

    }
}
