namespace BranoVex
{
    /// <summary>
    /// A string seen on screen: its ID, its text and its rectangle in pixels, origin top-left.
    /// </summary>
    internal class ALStringPosition
    {
        public string id;
        public string value;
        public int x;
        public int y;
        public int w;
        public int h;

        internal ALStringPosition(string id, string value, int x, int y, int w, int h)
        {
            this.id = id;
            this.value = value;
            this.x = x;
            this.y = y;
            this.w = w;
            this.h = h;
        }

        public override string ToString()
        {
            return "id : " + id + " value : " + value + " x : " + x + " y : " + y + " w : " + w + " h : " + h;
        }
    }
}
