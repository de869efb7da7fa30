/*
 * Read-only metrics of one glyph: where it sits in the atlas as UV fractions, and its layout size,
 * offsets and advance.
 */
namespace PrivoDex.Font
{
    public interface ICharInfo
    {
        float TextureTilingX { get; }

        float TextureTilingY { get; }

        float TextureOffsetX { get; }

        float TextureOffsetY { get; }

        float Border { get; }

        float BorderOffset { get; }

        float BearingX { get; }

        float OffsetY { get; }

        float Advance { get; }

        float Width { get; }

        float Height { get; }
    }
}
