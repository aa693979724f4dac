namespace CaltaDor
{
    /// <summary>
    /// Values shared between the drawing and the mapping of selections
    /// </summary>
    static class Module1
    {
        // The share of the drawn height taken by the caption band, set each time the picture is
        // drawn with its text.
        public static float mPercentText;
    }
}
