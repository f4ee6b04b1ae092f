/*
 * Hands out document colour brushes. Colours come first from a queue filled once per instance with
 * a 24-colour palette, then from random HSV values once the queue is empty. Returned colours go
 * back to the end of the queue for reuse.
 */
using System.Collections.Generic;
using System.Windows.Media;
using EasyPDF.Interfaces;
using EasyPDF.Helpers;
using System;

namespace EasyPDF.Services
{
    internal class UniqueColorProvider : IColorProvider
    {
        private readonly Queue<Color> _documentColors = new Queue<Color>(Palette);

        public Brush GetNextUniqueColor(string id = null)
        {
            Color nextUniqueColor;

            if (_documentColors.Count > 0)
            {
                nextUniqueColor = _documentColors.Dequeue();
            }
            else
            {
                // After the palette runs out, an id seeds the generator, so the same hash yields
                // the same colour; saturation is 0.22 to 0.62 and value is 0.76 to 0.99.
                var rnd = ((id == null) ? new Random() : new Random(id.GetHashCode()));

                nextUniqueColor = ColorHelper.ColorFromHSVA(      
                    rnd.NextDouble() * 360,
                    rnd.Next(22, 63) / 100.0,
                    rnd.Next(76, 100) / 100.0);
            }

            return new SolidColorBrush(nextUniqueColor);
        }

        public void RequeueUnusedColor(Brush brush)
        {
            // This cast expects a SolidColorBrush, as produced by GetNextUniqueColor.
            _documentColors.Enqueue(((SolidColorBrush) brush).Color);
        }

        private static IEnumerable<Color> Palette
        {
            get
            {
                var hStarts = new[] {0, 60, 30, 90, 15, 75, 45, 105};
                int steps = hStarts.Length - 1;
                double sStep = 27.0 / steps;
                double vStep = 17.0 / steps;

                var rnd = new Random();

                // Builds eight rows of three hues 120° apart, with saturation rising and
                // brightness falling row by row. For example, row 0 uses hues 25, 145 and 265,
                // with saturation 22 to 35% and value 93 to 99%.
                for (var i = 0; i < steps + 1; i++)
                {
                    int s1 = 22 + (int)(i * sStep);
                    int s2 = s1 + 14;
                    int v2 = 100 - (int)(i * vStep);
                    int v1 = v2 - 7;
                    int h1 = hStarts[i];

                    for (int h = h1; h < h1 +360; h += 120)
                    {
                        yield return ColorHelper.ColorFromHSVA(    
                            25 + h, 
                            rnd.Next(s1, s2) / 100.0,
                            rnd.Next(v1, v2) / 100.0);
                    }
                }
            }
        }
    }
}
