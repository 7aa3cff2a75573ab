/*
 * Wraps one found VideoObject as a search result. The constructor fixes the title, camera and time
 * span from the object. The property and bounding-shape overrides compute their display values
 * from the same stored object on demand.
 */
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Results;

namespace Telvonex.SearchAgents.ForensicSearch
{
    public class ForensicSearchResultData : SearchResultData
    {
        private VideoObject videoObject;

        internal ForensicSearchResultData(Guid id, VideoObject videoObject) : base(id)
        {
            this.videoObject = videoObject;

            // The title is the best-guess classification, or "Object" when there is none, followed
            // by the object id, giving for example "<guess> (#42)".
            Title = (videoObject.ClassTypeCollection.Any()) ? string.Join(", ", new[] { videoObject.ClassTypeCollection.GetBestGuess() }) : "Object";
            Title += $" (#{videoObject.Id.ObjectId})";

            // The result is attached to the first camera related to the object's device.
            Item = DeviceItem.GetFirstRelatedCamera(videoObject.Id.Device);
            RelatedItems = null;

            BeginTime = videoObject.BornTimeUtc;
            TriggerTime = videoObject.HighlightTimeUtc;
            // The result span runs from the object's first appearance to two seconds after its
            // last.
            EndTime = videoObject.DeathTimeUtc + TimeSpan.FromSeconds(2);
        }

        protected override Task<ICollection<ResultProperty>> GetPropertiesAsync(CancellationToken token)
        {
            // Distance, speed and size are scaled by 100 and shown with one decimal, so a
            // TravelDistance of 0.256 appears as "25.6".
            var properties = new List<ResultProperty>
            {
                new ResultProperty("Object classification",     videoObject.ClassTypeCollection.ToString()),
                new ResultProperty("Travel distance (%)",       $"{(100 * videoObject.TravelDistance):0.0}"),
                new ResultProperty("Average speed (%/s)",       $"{(100 * videoObject.AverageSpeed):0.0}"),
                new ResultProperty("Max size (%)",              $"{(100 * videoObject.MaxSize.X):0.0} x {(100 * videoObject.MaxSize.Y):0.0}")
            };

            return Task.FromResult<ICollection<ResultProperty>>(properties);
        }

        [Obsolete]
        protected override Task<ICollection<BoundingShape>> GetBoundingShapesAsync(CancellationToken cancellationToken)
        {
            ICollection<BoundingShape> boundingShapes = new List<BoundingShape>();
            // Trail points inside the slightly enlarged highlight rectangle are left out, so only
            // the path outside the box is drawn, as 0.003-sized dots. The enlarged rectangle
            // itself is added last.
            var inflatedHighlightRectangle = videoObject.HighlightBoundingRect.Inflate(0.02);

            // Add centroid dots
            foreach (var point in videoObject.Trail.Where(p => !inflatedHighlightRectangle.IsPointInside(p)))
            {
                boundingShapes.Add(new EllipseBoundingShape
                {
                    X = point.X,
                    Y = point.Y,
                    Width = 0.003,
                    Height = 0.003
                });
            }

            // Add bounding rect
            boundingShapes.Add(new RectangleBoundingShape
            {
                X = inflatedHighlightRectangle.Left,
                Y = inflatedHighlightRectangle.Top,
                Width = inflatedHighlightRectangle.Width,
                Height = inflatedHighlightRectangle.Height
            });

            return Task.FromResult(boundingShapes);
        }
    }
}
