/*
 * Stores a colour as hue, saturation and brightness, each on a 0–255 float scale, plus an 8-bit
 * alpha, and converts it to and from System.Drawing.Color. Hue is kept as degrees scaled by
 * 255/360, so 0 is red, 85 is green and 170 is blue. The constructors clamp every component into
 * range, which keeps FromHSB's results within what Convert.ToByte accepts. FromColor produces
 * values on the same scale, so a colour can be taken through both conversions.
 */
using System;
using System.Drawing;

namespace AltaRix.UI
{
public struct HSBColor
     {
     #region Private methods

    private readonly float h;
    private readonly float s;
    private readonly float b;
    private readonly byte a;

    /// <summary>
    /// colors
    /// </summary>
    /// <param name="h">hue is ( Degrees true hue / 360 ) * 255) degrees = 255</param>
    /// <param name="s">saturation is % * 255</param>
    /// <param name="b">brightness is % * 255</param>
    public HSBColor(float h, float s, float b)
        {
        // Alpha defaults to fully opaque. Each component is then clamped to [0, 255], so a hue of
        // -3 becomes 0 and a brightness of 300 becomes 255.
        a = 0xff;
        this.h = h;
        if (this.h < 0)
            {
            this.h = 0;
            }
        if (this.h > 255)
            {
            this.h = 255;
            }
        this.s = s;
        if (this.s < 0)
            {
            this.s = 0;
            }
        if (this.s > 255)
            {
            this.s = 255;
            }
        this.b = b;
        if (this.b < 0)
            {
            this.b = 0;
            }
        if (this.b > 255)
            {
            this.b = 255;
            }
        }
    /// <summary>
    /// Clamps the same way as the three-argument constructor, but alpha comes from the caller.
    /// </summary>
    public HSBColor(byte a, float h, float s, float b)
        {
        this.a = a;
        this.h = h;
        if (this.h < 0)
            {
            this.h = 0;
            }
        if (this.h > 255)
            {
            this.h = 255;
            }
        this.s = s;
        if (this.s < 0)
            {
            this.s = 0;
            }
        if (this.s > 255)
            {
            this.s = 255;
            }
        this.b = b;
        if (this.b < 0)
            {
            this.b = 0;
            }
        if (this.b > 255)
            {
            this.b = 255;
            }
        }
    /// <summary>
    /// A struct constructor must assign every readonly field, so the result of FromColor is copied
    /// field by field.
    /// </summary>
    public HSBColor(Color color)
        {
        HSBColor hsbc = FromColor(color);
        a = hsbc.a;
        h = hsbc.h;
        s = hsbc.s;
        b = hsbc.b;
        }
    #region Hue, Saturation, Brightness
    public float H
        {
        get { return h; }
        }
    public float S
        {
        get { return s; }
        }
    public float B
        {
        get { return b; }
        }
    #endregion
    public byte A
        {
        get { return a; }
        }
    /// <summary>
    /// Converts through FromHSB on every read; the result is not cached.
    /// </summary>
    public Color Color
        {
        get
            {
            return FromHSB(this);
            }
        }
    #endregion

    #region Public methods
    public static Color FromHSB(HSBColor hsbColor)
        {
        // With zero saturation all three channels equal the brightness, which gives a grey.
        var red = hsbColor.b;
        var green = hsbColor.b;
        var blue = hsbColor.b;
        if (hsbColor.s != 0)
            {
            var max = hsbColor.b;
            // dif is the spread between the largest and smallest channel. Brightness gives the
            // largest, and saturation sets how far the smallest drops below it.
            var dif = hsbColor.b * hsbColor.s / 255f;
            var min = hsbColor.b - dif;

            // Converts the 0–255 hue back to degrees. Each following branch covers one 60-degree
            // sector, where one channel is max, one is min and the third ramps linearly. Example:
            // h=0, s=255, b=255 gives dif=255, min=0 and 0 degrees, so red=255, green=0, blue=0.
            // h=85 gives 120 degrees, the third sector, which is pure green.
            float h = hsbColor.h * 360 / 255f;

            if (h < 60)
                {
                red = max;
                green = (h * dif / 60) + min;
                blue = min;
                }
            else
                if (h < 120)
                    {
                    red = -((h - 120) * dif / 60) + min;
                    green = max;
                    blue = min;
                    }
                else
                    if (h < 180)
                        {
                        red = min;
                        green = max;
                        blue = ((h - 120) * dif / 60) + min;
                        }
                    else
                        if (h < 240)
                            {
                            red = min;
                            green = -((h - 240) * dif / 60) + min;
                            blue = max;
                            }
                        else
                            if (h < 300)
                                {
                                red = ((h - 240) * dif / 60) + min;
                                green = min;
                                blue = max;
                                }
                            else
                                if (h <= 360)
                                    {
                                    red = max;
                                    green = min;
                                    blue = -((h - 360) * dif / 60) + min;
                                    }
                                else
                                    {
                                    red = 0;
                                    green = 0;
                                    blue = 0;
                                    }
            }

        // Convert.ToByte rounds each float channel to the nearest byte. The clamped inputs keep
        // every channel between min and max, so within 0–255.
        return Color.FromArgb(hsbColor.a, Convert.ToByte(red), Convert.ToByte(green), Convert.ToByte(blue));
        }

    public static HSBColor FromColor(Color color)
        {
        float max;

        var red = (float)(color.R);
        var green = (float)(color.G);
        var blue = (float)(color.B);

        // Black (largest channel 0) returns all zeros. This also keeps the divisions by max and
        // dif below away from zero.
        if ((max = Math.Max(red, Math.Max(green, blue))) <= 0)
            {
            return new HSBColor(color.A, 0, 0, 0);
            }
        var min = Math.Min(red, Math.Min(green, blue));
        var dif = max - min;
        float hue;
        // When all channels are equal, dif is 0, so hue is set to 0 instead of dividing.
        if (max > min)
            {
            // The sector is chosen by which channel is largest. Ties go to green first, then blue,
            // so (255,255,0) takes the green branch and yields 60 degrees. When red is largest and
            // blue exceeds green, hue lands between 300 and 360 degrees.
            if (green == max)
                {
                hue = ((blue - red) / dif) * 60f + 120f;
                }
            else
                if (blue == max)
                    {
                    hue = ((red - green) / dif) * 60f + 240f;
                    }
                else
                    if (blue > green)
                        {
                        hue = ((green - blue) / dif) * 60f + 360f;
                        }
                    else
                        {
                        hue = ((green - blue) / dif) * 60f;
                        }

            if (hue < 0)
                {
                hue = hue + 360f;
                }
            }
        else
            {
            hue = 0;
            }
        // Degrees are rescaled to 0–255. Pure green (0,255,0) gives 120 degrees, then 85, with
        // saturation dif/max*255 = 255 and brightness 255.
        hue = hue * 255f / 360f;
        float sat = (dif / max) * 255f;
        float brightness = (max);
        return new HSBColor(color.A, hue, sat, brightness);
        }
    #endregion
    }
}
