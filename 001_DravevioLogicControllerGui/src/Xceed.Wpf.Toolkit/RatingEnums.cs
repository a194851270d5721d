namespace Xceed.Wpf.Toolkit
{
    public enum RatingFillDirection
    {
        Left,
        Right,
        Up
    }

    public enum RatingOrientation
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// The rating's value: the number of the item chosen, or its share of all items
    /// </summary>
    public enum RatingValueType
    {
        Exact,
        Percentage
    }

    /// <summary>
    /// This enum and the two below have a single member each, which is also their default value.
    /// </summary>
    public enum RatingIconType
    {
        Star
    }

    public enum RatingPrecision
    {
        Full
    }

    public enum RatingLabelPosition
    {
        After
    }
}
