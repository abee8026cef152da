/*
 * Computes the combined extent of every non-type element with a category that the collector finds
 * for a view, using each element's bounding box in that view. It also records whether the X span
 * or the Y span is larger. The whole scan runs once in the constructor. The properties then expose
 * the result, and callers can overwrite it.
 */
namespace FenriTro.Refactoring.Points
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;

    public class EnvBoundingBox
    {
        /// <summary>
        /// True when the X span is at least the Y span. For X from 0 to 10 and Y from 0 to 20 it
        /// becomes false.
        /// </summary>
        private bool _xAxisSection;
        private double _minX;
        private double _minY;
        private double _maxX;
        private double _maxY;
        private double _minZ;
        private double _maxZ;

        public EnvBoundingBox(Document doc, View viewForSearch)
        {
            _xAxisSection = true;
            // Minimums start at MaxValue and maximums at MinValue, so the first box found sets all
            // six limits.
            _minX = double.MaxValue;
            _minY = double.MaxValue;
            _minZ = double.MaxValue;
            _maxX = double.MinValue;
            _maxY = double.MinValue;
            _maxZ = double.MinValue;

            // Passing the view id limits the collector to elements visible in that view.
            FilteredElementCollector elementCollector =
                new FilteredElementCollector(doc, viewForSearch.Id);
            ICollection<Element> elementsInAreaScheme =
                 elementCollector
            .WhereElementIsNotElementType()
                     .Where(x => x.Category != null)
                     .ToList();

            foreach (Element element in elementsInAreaScheme)
            {
                BoundingBoxXYZ boundingBox = element.get_BoundingBox(viewForSearch);
                // An element with no box in this view adds nothing to the extent.
                if (boundingBox != null)
                {
                    XYZ maxBoundingBox = boundingBox.Max;
                    XYZ minBoundingBox = boundingBox.Min;
                    if (minBoundingBox.X < _minX)
                    {
                        _minX = minBoundingBox.X;
                    }
                    if (minBoundingBox.Y < _minY)
                    {
                        _minY = minBoundingBox.Y;
                    }
                    if (minBoundingBox.Z < _minZ)
                    {
                        _minZ = minBoundingBox.Z;
                    }
        
                    if (maxBoundingBox.X > _maxX)
                    {
                        _maxX = maxBoundingBox.X;
                    }
                    if (maxBoundingBox.Y > _maxY)
                    {
                        _maxY = maxBoundingBox.Y;
                    }
                    if (maxBoundingBox.Z > _maxZ)
                    {
                        _maxZ = maxBoundingBox.Z;
                    }
                }
            }

            // With no boxes at all, the limits keep their start values and both spans become
            // positive infinity. The comparison below is then false, so XAxisSection stays true.
            double xDelta = Math.Abs(_maxX - _minX);
            double yDelta = Math.Abs(_maxY - _minY);
            // Equal spans also keep the X axis.
            if (xDelta < yDelta)
            {
                _xAxisSection = false;
            }
        }

        public double MinX
        {
            get { return _minX; }
            set { _minX = value; }
        }

        public double MinY
        {
            get { return _minY; }
            set { _minY = value; }
        }

        public double MaxX
        {
            get { return _maxX; }
            set { _maxX = value; }
        }

        public double MaxY
        {
            get { return _maxY; }
            set { _maxY = value; }
        }
        public double MinZ
        {
            get { return _minZ; }
            set { _minZ = value; }
        }

        public double MaxZ
        {
            get { return _maxZ; }
            set { _maxZ = value; }
        }

        public bool XAxisSection
        {
            get { return _xAxisSection; }
            set { _xAxisSection = value; }
        }
    }
}
