// Stand-in for the host SDK (not the real SDK): properties and shapes of a search result.
namespace VideoOS.Platform.Search.Results
{
    public class ResultProperty
    {
        public ResultProperty(string title, string value)
        {
            Title = title;
            Value = value;
        }

        public string Title { get; }

        public string Value { get; }
    }

    /// <summary>
    /// A shape drawn on the result's image.
    /// </summary>
    public abstract class BoundingShape
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }

    public class RectangleBoundingShape : BoundingShape
    {
    }

    public class EllipseBoundingShape : BoundingShape
    {
    }
}
