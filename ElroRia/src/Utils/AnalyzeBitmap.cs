/*
 * Measures condensation in rendered facade bitmaps by locking a cloned copy and sorting each pixel
 * that isn't near-white by its red channel. ResultsForSurface samples only a surface's coordinates
 * and returns a percentage. The other two methods scan every pixel and reduce the counts to a
 * brightness state.
 */
using DorneVex.Extensions;
using DorneVex.Utils;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using System;
using System.Linq;
using System.Drawing;
using System.Windows;

namespace ElroRia.Utils
{
    public class AnalyzeBitmap
    {
        public double ResultsForSurface(Bitmap bmp, BitmapSurfaceMapObject surface)
        {
            // The clone is what gets locked, so the caller's bitmap is left untouched.
            Bitmap clone = bmp.Clone() as Bitmap;
            LockBitmap localbmp = new LockBitmap(clone);
            localbmp.LockBits();

            int condensedDiv = 0;
            int total = 0;

            foreach (System.Windows.Point p in surface.Indexes)
            {
                Color pixel = localbmp.GetPixel((int)p.X, (int)p.Y);
                // Pixels whose channel average exceeds 250 count as background and leave both
                // totals unchanged.
                if (pixel.AverageRGB() > 250)
                    continue;
                total++;

                // Only red decides condensation, so (150, 255, 255) counts despite being pale.
                if (pixel.R < 200)
                    condensedDiv++;
            }
            localbmp.UnlockBits();
            clone.Dispose();
            // A surface listing one or no points returns 0 even when that point is non-white.
            if (surface.Indexes.Count <= 1 || total == 0)
                return 0;
            // For example, 10 points with 2 near-white give total 8; if 2 have red below 200 the
            // result is 2 / 8 × 100 = 25.
            return ((double)condensedDiv / (double)total) * 100;
        }
        public BitmapBrightnessStateEnum BitmapSurfaceResultState(Bitmap bmp)
        {
            Bitmap clone = bmp.Clone() as Bitmap;
            LockBitmap localbmp = new LockBitmap(clone);
            localbmp.LockBits();

            int nonWhite = 0;
            int darkCondensed = 0;
            int brightCondensed = 0;
            for (int w = 0; w < localbmp.Width; w++)
            {
                for (int h = 0; h < localbmp.Height; h++)
                {
                    Color pixel = localbmp.GetPixel(w,h);
                    if (pixel.AverageRGB() > 250)
                        continue;
                    nonWhite++;

                    if (pixel.R < 200)
                        darkCondensed++;
                    else
                        brightCondensed++;
                }
            }
            localbmp.UnlockBits();
            clone.Dispose();

            // Fewer than five non-white pixels are too few to rate.
            if (nonWhite < 5)
                return BitmapBrightnessStateEnum.NotSpecified;

            // Dark needs the dark count to match nonWhite within AlmostEqual's tolerance of 3;
            // Bright applies the same test to the rest, and anything between is Mixed.
            if (darkCondensed.AlmostEqual(nonWhite, 3))
                return BitmapBrightnessStateEnum.Dark;
            else if (brightCondensed.AlmostEqual(nonWhite, 3))
                return BitmapBrightnessStateEnum.Bright;
            else
                return BitmapBrightnessStateEnum.Mixed;
        }

        public BitmapBrightnessStateEnum FacadeResultState(int facadeId, Bitmap bmp)
        {
            Bitmap clone = bmp.Clone() as Bitmap;
            LockBitmap localbmp = new LockBitmap(clone);
            localbmp.LockBits();

            int nonWhite = 0;
            int darkCondensed = 0;
            int brightCondensed = 0;
            for (int w = 0; w < localbmp.Width; w++)
            {
                for (int h = 0; h < localbmp.Height; h++)
                {
                    Color pixel = localbmp.GetPixel(w, h);
                    if (pixel.AverageRGB() > 250)
                        continue;
                    nonWhite++;

                    if (pixel.R < 200)
                        darkCondensed++;
                    else
                        brightCondensed++;
                }
            }
            localbmp.UnlockBits();
            clone.Dispose();

            if (nonWhite < 5)
                return BitmapBrightnessStateEnum.NotSpecified;

            if (darkCondensed.AlmostEqual(nonWhite, 3))
                return BitmapBrightnessStateEnum.Dark;
            else if (brightCondensed.AlmostEqual(nonWhite, 3))
                return BitmapBrightnessStateEnum.Bright;
            else
                return BitmapBrightnessStateEnum.Mixed;
        }
    }
}
