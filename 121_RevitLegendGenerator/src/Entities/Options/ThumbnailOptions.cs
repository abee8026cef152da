/*
 * Immutable thumbnail size and spacing. The family content writes Width and Height to family
 * parameters and adds Gap to each to get the step between copies.
 */
namespace RevitLegendGenerator.Entities.Options
{
    public class ThumbnailOptions
    {
        private readonly double _width;
        private readonly double _height;
        private readonly double _gap;

        public ThumbnailOptions(double width, double height, double gap)
        {
            _width = width;
            _height = height;
            _gap = gap;
        }

        public double Width => _width;

        public double Height => _height;

        public double Gap => _gap;
    }
}
