/*
 * VideoObject is the finished summary of one tracked object: its UTC lifetime, highlight box, size
 * extremes, motion mask, habitats, trail of center points and class types, with average speed
 * derived from distance and age. Two objects are equal when their SourceObjectId values are equal,
 * so sets and dictionaries treat them by identity of the tracked object. VideoObjectFoundEventArgs
 * pairs one object with the cookie passed through from the search.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// Represents a Video Object
    /// </summary>
    /// <remarks>The values in <see cref="HighlightBoundingRect"/> and <see cref="innerHabitat"/>
    ///  are relative coordinates between 0.0 and 1.0.</remarks>
    internal class VideoObject
	{
        public VideoObject(SourceObjectId id, DateTime bornTime, DateTime deathTime, DateTime highlightTimeUtc,
            Rectangle highlightBoundingRect, Size minSize, Size maxSize, MotionMask motionMask,
            Rectangle innerHabitat, Rectangle outerHabitat, double travelDistance, List<Point> trail,
            ClassTypeCollection classTypeCollection)
        {
            Id = id;
            // ToUniversalTime works by DateTime.Kind: Local and Unspecified values are shifted
            // from local time, and Utc values stay as they are.
            BornTimeUtc = bornTime.ToUniversalTime();
            DeathTimeUtc = deathTime.ToUniversalTime();
            HighlightTimeUtc = highlightTimeUtc.ToUniversalTime();
            HighlightBoundingRect = highlightBoundingRect;
            MinSize = minSize;
            MaxSize = maxSize;
            MotionMask = motionMask;
            this.InnerHabitat = innerHabitat;
            this.OuterHabitat = outerHabitat;
            this.TravelDistance = travelDistance;
            this.Trail = trail;
            this.ClassTypeCollection = classTypeCollection;
            Age = DeathTimeUtc - BornTimeUtc;
            // A zero age, as for an object seen at one timestamp only, leaves AverageSpeed at 0
            // instead of dividing by zero; otherwise 0.5 of travel over 10 seconds gives 0.05 per
            // second.
            if (Age.TotalSeconds != 0)
            {
                AverageSpeed = TravelDistance / Age.TotalSeconds;
            }
        }

        public SourceObjectId Id { get; }
        public DateTime BornTimeUtc { get; }
        public DateTime DeathTimeUtc { get; }
        public DateTime HighlightTimeUtc { get; }
        public Rectangle HighlightBoundingRect { get; }
        public Size MinSize { get; }
        public Size MaxSize { get; }
        public MotionMask MotionMask { get; }
        public Rectangle InnerHabitat { get; }
        public Rectangle OuterHabitat { get; }
        public double TravelDistance { get; }
        public double AverageSpeed { get; }
        public List<Point> Trail { get; }
        public ClassTypeCollection ClassTypeCollection { get; }
        /// <summary>
        /// First and Last throw on an empty list, so these need a trail with at least one point.
        /// </summary>
        public Point BornLocation => Trail.First();
        public Point DeathLocation => Trail.Last();
        public TimeSpan Age { get; }
        public override bool Equals(object obj)
        {
            return obj is VideoObject item ? EqualityComparer<SourceObjectId>.Default.Equals(Id, item.Id) : false;
        }

        public override int GetHashCode()
        {
            // The hash depends on Id alone, which keeps it consistent with Equals.
            return 2108858624 + EqualityComparer<SourceObjectId>.Default.GetHashCode(Id);
        }
    }

    internal class VideoObjectFoundEventArgs : EventArgs
    {
        public VideoObjectFoundEventArgs(VideoObject videoObject, object cookie)
        {
            VideoObject = videoObject;
            Cookie = cookie;
        }

        public VideoObject VideoObject { get; }

        public object Cookie { get; }
    }
}
