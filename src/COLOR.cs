/*
 * Holds an ARGB color as four int channels and converts it to and from a packed 0xAARRGGBB uint.
 * Channels are expected in 0–255, and the constructors without alpha make it opaque.
 */
using UnityEngine;

public class COLOR
{
    public int a, r, g, b;

    public COLOR(int r, int g, int b, int a)
    {
        this.a = a;
        this.r = r;
        this.g = g;
        this.b = b;
    }

    public COLOR(int r, int g, int b)
    {
        this.a = 0xff;
        this.r = r;
        this.g = g;
        this.b = b;
    }

    public COLOR()
    {
        this.a = 0xff;
        this.r = 0;
        this.g = 0;
        this.b = 0;
    }

    public uint GetValue()
    {
        uint ret = 0;
        // Channels go into separate bytes. For example, r = 255, g = 128, b = 0, a = 255 give
        // 0xFFFF8000. Values above 255 would spill into the neighboring byte.
        ret |= (uint)(this.a << 24);
        ret |= (uint)(this.r << 16);
        ret |= (uint)(this.g << 8);
        ret |= (uint)(this.b);

        return (ret);
    }

    public void SetValue(uint rgb)
    {
        // The reverse of GetValue: each byte is masked out, so every channel lands in 0–255.
        this.a = (int)((rgb >> 24) & 0xff);
        this.r = (int)((rgb >> 16) & 0xff);
        this.g = (int)((rgb >> 8) & 0xff);
        this.b = (int)(rgb & 0xff);
    }

    public COLOR Clone()
    {
        // The fields are four ints, so the copy is independent of the original.
        return ((COLOR)MemberwiseClone());
    }

    public bool Equals(COLOR color)
    {
        return ((a == color.a) && (r == color.r) && (g == color.g) && (b == color.b));
    }

    public static uint Value(int r, int g, int b, int a)
    {
        // Same packing as GetValue. unchecked allows an alpha of 128 or more to set the top bit.
        return unchecked((uint)((((b | (g << 8)) | (r << 0x10)) | (a << 0x18))));
    }

    public static uint Value(int r, int g, int b)
    {
        return (Value(r, g, b, 255));
    }

    public static COLOR white()
    {
        COLOR temp = new COLOR(0xff, 0xff, 0xff);

        return temp;
    }

    public static COLOR black()
    {
        COLOR temp = new COLOR(0x00, 0x00, 0x00);

        return temp;
    }
}
