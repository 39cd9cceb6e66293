// Stand-in for AForge.NET's core library (not served by any registry): only the members that
// the program calls.
namespace AForge
{
    /// <summary>
    /// A range of whole numbers, both ends included.
    /// </summary>
    public struct IntRange
    {
        public IntRange(int min, int max)
        {
            this.Min = min;
            this.Max = max;
        }

        public int Min { get; }

        public int Max { get; }
    }
}
