namespace EvlaLix
{
    /// <summary>Page margins and the box inside them, in millimetres.</summary>
    public class Margins
    {
        private float left;
        private float top;
        private float right;
        private float bottom;
        /// <summary>
        /// Width and Height describe the box inside the margins. They are set on their own and do
        /// not follow changes to the four margins.
        /// </summary>
        private float width;
        private float height;

        public float Left
        {
            get { return left; }
            set { left = value; }
        }
        public float Top
        {
            get { return top; }
            set { top = value; }
        }
        public float Right
        {
            get { return right; }
            set { right = value; }
        }
        public float Bottom
        {
            get { return bottom; }
            set { bottom = value; }
        }
        public float Width
        {
            get { return width; }
            set { width = value; }
        }
        public float Height
        {
            get { return height; }
            set { height = value; }
        }
    }
}
