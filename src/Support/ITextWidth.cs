/*
 * Measures the rendered width of a substring for line layout.
 */
namespace PrivoDex.Support
{
    internal interface ITextWidth
    {
        float GetStringWidth(Substring ss);
    }
}
