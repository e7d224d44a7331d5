namespace ValtaNix.UI
{
    /// <summary>
    /// A version number written as its own XML block in the window layout files.
    /// </summary>
    public class SimpleVersion
    {
        public SimpleVersion()
        {
        }

        public SimpleVersion(int value)
        {
            this.Value = value;
        }

        public int Value { get; set; }
    }
}
