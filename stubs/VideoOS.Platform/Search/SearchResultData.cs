// Stand-in for the host SDK (not the real SDK): one search result.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform.Search.Results;

namespace VideoOS.Platform.Search
{
    public abstract class SearchResultData
    {
        private readonly object sync = new object();
        private Task<ICollection<ResultProperty>> properties;
        private Task<ICollection<BoundingShape>> boundingShapes;

        protected SearchResultData(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; }

        public string Title { get; set; }

        public Item Item { get; set; }

        public IEnumerable<Item> RelatedItems { get; set; }

        public DateTime BeginTime { get; set; }

        public DateTime TriggerTime { get; set; }

        public DateTime EndTime { get; set; }

        /// <summary>
        /// The properties, asked of GetPropertiesAsync once (again only after a failed or cancelled try).
        /// </summary>
        public Task<ICollection<ResultProperty>> GetCachedPropertiesAsync(CancellationToken token)
        {
            lock (sync)
            {
                if (properties == null || properties.IsFaulted || properties.IsCanceled)
                {
                    properties = GetPropertiesAsync(token);
                }

                return properties;
            }
        }

        /// <summary>
        /// The host: the shapes to draw on the result's image, asked of GetBoundingShapesAsync once.
        /// </summary>
        public Task<ICollection<BoundingShape>> GetCachedBoundingShapesAsync(CancellationToken token)
        {
            lock (sync)
            {
                if (boundingShapes == null || boundingShapes.IsFaulted || boundingShapes.IsCanceled)
                {
#pragma warning disable CS0618
                    boundingShapes = GetBoundingShapesAsync(token);
#pragma warning restore CS0618
                }

                return boundingShapes;
            }
        }

        protected virtual Task<ICollection<ResultProperty>> GetPropertiesAsync(CancellationToken token)
        {
            return Task.FromResult<ICollection<ResultProperty>>(new List<ResultProperty>());
        }

        [Obsolete("Bounding shapes are asked for through GetCachedBoundingShapesAsync")]
        protected virtual Task<ICollection<BoundingShape>> GetBoundingShapesAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult<ICollection<BoundingShape>>(new List<BoundingShape>());
        }
    }
}
