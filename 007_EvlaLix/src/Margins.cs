namespace EvlaLix
{
    /// <summary>Page margins and the box inside them, in millimetres.</summary>
    public class Margins
    {
        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
    }
}
