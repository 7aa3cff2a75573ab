using System;
using System.Collections;
using System.Linq;

using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// Represents the detected motions in an object
    /// </summary>
    /// <remarks>
    /// Works under the assumption that the bit mask representing the region selection from the device
    /// has not been rotated
    /// </remarks>
    internal class MotionMask
    {
        /// <summary>
        /// 32 by 32 cells over normalized coordinates. The static dimension is initialized before
        /// any instance exists, so this field is already 1024 bits.
        /// </summary>
        private readonly BitArray mask = new BitArray(dimension * dimension);
        private static readonly int dimension = 32;

        public void AddMotionArea(Rectangle boundingBox)
        {
            // Coordinates are expected in 0 to 1; values outside that range give indexes that make
            // BitArray.Set throw.
            for (int y = (int)(dimension * boundingBox.Top); y < dimension * boundingBox.Bottom; y++)
            {
                for (int x = (int)(dimension * boundingBox.Left); x < dimension * boundingBox.Right; x++)
                {
                    // Row-major cell index, for example x 3 and y 2 gives 67.
                    var index = dimension * y + x;
                    mask.Set((index), true);
                }
            }
        }

        public bool IsMatchingRegionSelection(RegionSelection selection)
        {
            // Throws when the width or the height differs from 32.
            if(selection.Size.Width != dimension || selection.Size.Height != dimension)
            {
                throw new ArgumentException("Selection size don't match");
            }

            var selectionMask = new BitArray(dimension * dimension);
            var index = 0;
            //Need to go from char to boolean - the char is formatted as "1" or "0"
            //The expression is true it's a "0" - the cell is enabled
            foreach (var c in selection.Mask.ToCharArray())
            {
                // A mask string longer than 1024 characters makes Set throw, while a shorter one
                // leaves the remaining cells unselected.
                selectionMask.Set(index++, c == '0');
            }

            // And changes selectionMask in place, not the stored motion mask, so the mask can be
            // matched again.
            return selectionMask.And(mask).Cast<bool>().Any(x => x);
        }
    }
}
