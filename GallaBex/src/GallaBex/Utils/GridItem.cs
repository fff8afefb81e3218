namespace GallaBex.Utils
{
    /// <summary>
    /// One button of a menu grid: its text and the tag its click reads.
    /// </summary>
    public class GridItem
    {
        public int Tag { get; set; }
        public string Text { get; set; }

        public GridItem(int pTag, string pText)
        {
            Tag = pTag;
            Text = pText;
        }
    }
}
