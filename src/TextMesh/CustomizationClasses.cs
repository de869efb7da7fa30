/*
 * Options for changing letter case and for choosing the span a gradient stretches across,
 * horizontally and vertically.
 */
namespace PrivoDex.TextMesh
{
    public enum ETextTransform
    {
        none = 0,
        lowerCase = 1,
        upperCase = 2,
    }

    public enum EHorizontalGradientTiling
    {
        quad = 0,
        character = 1,
        container = 2,
    }

    public enum EVerticalGradientTiling
    {
        quad = 0,
        line = 1,
        container = 2,
    }
}
