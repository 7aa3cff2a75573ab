/*
 * VideoObjectReader rebuilds tracked objects from ONVIF video analytics metadata. StartAsync
 * resets the search report and a frame cache, and HandleMetadata parses each packet, deserializes
 * every Frame and appends each object's box to that object's list in the cache. After each frame
 * that holds objects, objects not seen for over ten minutes of recording time are completed; in
 * ascending order an ObjectTree delete entry completes an object at once. Completing removes the
 * object's frames, folds them into a VideoObject and raises OnObjectFound, and objects still
 * cached when reading ends are reported last.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata.Analytics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using VideoOS.Platform;


namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    internal class VideoObjectReader : MetadataReader
    {
        /// <summary>
        /// Replaced by a new report at each StartAsync; this empty instance is used only until
        /// then.
        /// </summary>
        private SearchReport searchReport = new SearchReport();
        /// <summary>
        /// Maps each object, keyed by device, object id and frame source, to its frames in reading
        /// order; shared by all the handlers below.
        /// </summary>
        private FrameCache frameCache = new FrameCache();
        /// <summary>
        /// Set once per search; it decides the cleanup direction, whether delete lists are used,
        /// which end of a frame list is born or death, and whether the trail is reversed.
        /// </summary>
        private bool isAscendingOrder;

        public virtual event VideoObjectFoundEventHandler OnObjectFound;

        public async new System.Threading.Tasks.Task<SearchReport> StartAsync(SearchParameters searchParameters,
            System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            // Create a SearchReport with one DeviceReport per device
            searchReport = new SearchReport(searchParameters.DeviceParameters.Select(d => d.Device));
            // The final loop reports cached objects without removing them, so without this Clear
            // they would be reported again by the next search.
            frameCache.Clear();
            isAscendingOrder = searchParameters.AscendingOrder;

            // The loops below run only after the base search has finished.
            DataRangeCollection dataRanges = await base.StartAsync(searchParameters, ct);

            // Report the objects that are still in the cache
            foreach (KeyValuePair<SourceObjectId, List<FrameObject>> item in this.frameCache)
            {
                // Objects still cached here never reached the ten-minute gap or a delete entry;
                // each is counted and reported with the search's cookie.
                searchReport.DeviceReports[item.Key.Device].ObjectCount++;
                VideoObject videoObject = CreateVideoObject(item.Key, item.Value);
                OnObjectFound?.Invoke(this, new VideoObjectFoundEventArgs(videoObject, searchParameters.Cookie));
            }

            foreach (KeyValuePair<Item, TimeRange> item in dataRanges)
            {
                // The indexer requires every returned device to be one of the search's devices,
                // else it throws KeyNotFoundException.
                searchReport.DeviceReports[item.Key].DataRange = item.Value;
            }

            return searchReport;
        }

        /// <summary>
        /// Parses <paramref name="metadata"/>, collects the object frames it contains and invokes
        /// <see cref="OnObjectFound"/> for objects that are complete.
        /// </summary>
        protected override void HandleMetadata(string metadata, DateTime timestamp,
            Item device, object cookie)
        {
            // Every packet is counted, including those that later fail to parse.
            DeviceReport deviceReport = searchReport.DeviceReports[device];
            deviceReport.PacketCount++;
            // These namespaces qualify the element names searched below; elements in any other
            // namespace are not found.
            XNamespace xmlns = "http://docs.oasis-open.org/wsn/b-2";
            XNamespace tns1 = "http://www.onvif.org/ver10/schema";

            try
            {
                StringReader sr = new StringReader(metadata);
                // Malformed XML throws XmlException here, which the catch below counts as one
                // error for the whole packet.
                XElement xmlTree = XElement.Load(sr);

                IEnumerable<XElement> videoAnalytics =
                    from el in xmlTree.Descendants(tns1 + "VideoAnalytics")
                    select el;

                foreach (XElement eventElement in videoAnalytics)
                {
                    // Every Frame of the element is handled; an element without a Frame adds no
                    // object frames.
                    foreach (XElement frameContainer in eventElement.Descendants(tns1 + "Frame"))
                    {
                        // A serializer is created for each frame; the frame's ObjectList, Source
                        // and Transformation feed HandleNewFrame.
                        XmlSerializer frameSerializer = new XmlSerializer(typeof(Frame));
                        Frame frame = (Frame)frameSerializer.Deserialize(frameContainer.CreateReader());

                        // Frames without an Object element, such as ones carrying only an
                        // ObjectTree, add nothing to the cache and trigger no cleanup.
                        if (frameContainer.Descendants(tns1 + "Object").Any())
                        {
                            HandleNewFrame(frame, timestamp, device);

                            deviceReport = searchReport.DeviceReports[device];
                            // FrameCount counts only frames that hold objects.
                            deviceReport.FrameCount++;

                            // HandleNewFrame has just stamped every object of this frame with the
                            // packet timestamp, so the first object's time is the packet time
                            // against which other objects are judged.
                            CleanupOldObjects(frame.ObjectList.First().FrameUtcTime, cookie);
                        }

                        // Only the first ObjectTree of a frame is read, and only after the frame's
                        // objects were cached, so an object added and deleted in the same frame
                        // has its last box stored before it is completed.
                        var objectTreeElement = frameContainer.Descendants(tns1 + "ObjectTree").FirstOrDefault();
                        if (objectTreeElement != null)
                        {
                            XmlSerializer objectTreeSerializer = new XmlSerializer(typeof(ObjectTree));
                            ObjectTree objectTree = (ObjectTree)objectTreeSerializer.Deserialize(objectTreeElement.CreateReader());

                            HandleObjectTree(objectTree, device, cookie);
                        }
                    }

                    deviceReport = searchReport.DeviceReports[device];
                    // Counted once per VideoAnalytics element, so a packet with two such elements
                    // adds 2.
                    deviceReport.AnalyticsCount++;
                }

            }
            catch (XmlException exception)
            {
                deviceReport = searchReport.DeviceReports[device];

                deviceReport.ErrorCount++;
                // Only the first parse error per device is logged, with at most 100 characters of
                // the packet: a 250-character packet shows its first 100 followed by "...".
                if (deviceReport.ErrorCount == 1)
                {
                    Log.Warn("At least one parse error occurred: " + exception.Message + " (data: \"" + metadata.Substring(0, Math.Min(100, metadata.Length)) + "...\")");
                }
            }
        }

        /// <summary>
        /// Adds each object of a frame to its cache list; the time stored is the packet timestamp,
        /// not any time inside the frame, and the frame's Transformation is copied onto each object
        /// so CreateVideoObject can map its boxes later.
        /// </summary>
        void HandleNewFrame(Frame frame, DateTime milestoneTimestamp, Item device)
        {
            foreach (FrameObject frameObject in frame.ObjectList)
            {
                SourceObjectId sourceObjectId = new SourceObjectId(device, frameObject.ObjectId, frame.Source);
                frameObject.FrameUtcTime = milestoneTimestamp;
                frameObject.Transformation = frame.Transformation;

                if (frameCache.ContainsKey(sourceObjectId))
                {
                    // A second frame of the same object at the same timestamp is logged and
                    // dropped, which keeps frame times unique within each list; CreateVideoObject
                    // relies on that when it looks up the highlight frame by time.
                    if (frameCache[sourceObjectId].Any(f => f.FrameUtcTime == frameObject.FrameUtcTime))
                    {
                        Log.Debug($"Duplicate object frame: {sourceObjectId}:{frameObject.FrameUtcTime}");
                    }
                    else
                    {
                        frameCache[sourceObjectId].Add(frameObject);
                    }
                }
                else
                {
                    // Lists grow in reading order: oldest first in ascending searches, newest
                    // first in descending ones.
                    frameCache[sourceObjectId] = new List<FrameObject> { frameObject };
                }
            }
        }

        /// <summary>
        /// Objects unseen for more than 10 minutes of recording time are treated as complete; in
        /// descending order the frame read last, the oldest, is Last too.
        /// </summary>
        void CleanupOldObjects(DateTime timeUtc, object cookie)
        {
            IEnumerable<SourceObjectId> candidateForHandling;

            if (isAscendingOrder)
            {
                // An object is complete when its last frame is more than 10 minutes before
                // timeUtc: a last frame 11 minutes earlier qualifies, one exactly 10 minutes
                // earlier does not.
                candidateForHandling = frameCache
                .Where(f => (timeUtc - f.Value.Last().FrameUtcTime) > TimeSpan.FromMinutes(10))
                .Select(k => k.Key);
            }
            else
            {
                // Times fall as a descending search goes on, so here the last-read frame must lie
                // more than 10 minutes after timeUtc, a difference below minus 10 minutes.
                candidateForHandling = frameCache
                .Where(f => (timeUtc - f.Value.Last().FrameUtcTime) < -TimeSpan.FromMinutes(10))
                .Select(k => k.Key);
            }

            // ToList runs the query over the cache to its end before HandleCompleteObject starts
            // removing entries from it.
            candidateForHandling.ToList().ForEach(id => HandleCompleteObject(id, cookie));
        }

        /// <summary>
        /// Completes each object in the tree's delete list at once, using a key built from the
        /// device and object id with a null source.
        /// </summary>
        private void HandleObjectTree(ObjectTree objectTree, Item device, object cookie)
        {
            // In descending order delete entries are ignored; those objects finish through the
            // time gap or the final flush in StartAsync.
            if (!isAscendingOrder)
                return;

            List<ObjectId> deletedObjectIds = new List<ObjectId>();

            foreach (ObjectId item in objectTree.DeleteList)
            {
                deletedObjectIds.Add(item);
            }

            foreach (ObjectId objectIdToDelete in deletedObjectIds)
            {
                SourceObjectId sourceObjectId = new SourceObjectId(device, objectIdToDelete.Id, null);
                HandleCompleteObject(sourceObjectId, cookie);
            }
        }

        /// <summary>
        /// Reports an object at most once: ids not in the cache, whether never seen or already
        /// completed, are ignored, and TryRemove takes the frames out before the VideoObject is
        /// built.
        /// </summary>
        private void HandleCompleteObject(SourceObjectId sourceObjectId, object cookie)
        {
            if (frameCache.ContainsKey(sourceObjectId))
            {
                searchReport.DeviceReports[sourceObjectId.Device].ObjectCount++;
                if (frameCache.TryRemove(sourceObjectId, out List<FrameObject> completedObjectFrames))
                {
                    VideoObject videoObject = CreateVideoObject(sourceObjectId, completedObjectFrames);
                    OnObjectFound?.Invoke(this, new VideoObjectFoundEventArgs(videoObject, cookie));
                }
            }
        }

        /// <summary>
        /// Folds an object's frames into one VideoObject in a single pass; the list needs at least
        /// one frame, since First throws on an empty list.
        /// </summary>
        VideoObject CreateVideoObject(SourceObjectId id, List<FrameObject> objectFrames)
        {
            DateTime highlightTime;

            MotionMask motionMask = new MotionMask();
            ClassTypeCollection classTypeCollection = new ClassTypeCollection();
            List<Point> trail = new List<Point>();
            double travelDistance = 0;

            // Min starts at the largest double and max at the most negative one, so the first
            // frame sets all four values.
            Size minSize = new Size(double.MaxValue, double.MaxValue);
            Size maxSize = new Size(double.MinValue, double.MinValue);

            // Replaced by the time of the tallest box, since the first frame's height always
            // exceeds double.MinValue.
            highlightTime = default(DateTime);

            // The first frame's transformation is applied to the boxes of every frame of this
            // object.
            Transformation transformation = objectFrames.First().Transformation;

            Rectangle highlightBox = CreateRectangleFromBoundingBox(objectFrames.First().Appearance.Shape.BoundingBox,
                transformation);

            Rectangle innerHabitatNormalized = new Rectangle();

            // The inner habitat starts as a point at the first box's middle and grows to enclose
            // each frame's CenterOfGravity; the outer habitat starts as the first box and grows to
            // enclose each frame's box.
            innerHabitatNormalized.Left = innerHabitatNormalized.Right = highlightBox.Left + highlightBox.Width / 2;
            innerHabitatNormalized.Top = innerHabitatNormalized.Bottom = highlightBox.Top + highlightBox.Height / 2;


            Rectangle outerHabitat = highlightBox;

            foreach (FrameObject frameObject in objectFrames)
            {
                Rectangle rect = CreateRectangleFromBoundingBox(frameObject.Appearance.Shape.BoundingBox, transformation);

                Point imageCenter = rect.CenterOfGravity;

                ClassCandidate classCandidate = frameObject.Appearance?.Class?.ClassCandidate;

                // Frames with no class candidate add nothing to the class collection.
                if (classCandidate != null)
                {
                    classTypeCollection.Add(classCandidate.ClassType,
                        classCandidate?.Likelihood ?? 1.0);
                }

                // Distance is summed over consecutive centers in list order: centers (0,0),
                // (0.3,0.4), (0.3,0.9) give 0.5 + 0.5 = 1.0.
                if (trail.Any())
                {
                    travelDistance += CalculateDistance(trail.Last(), imageCenter);
                }

                trail.Add(imageCenter);
                motionMask.AddMotionArea(rect);
                if (rect.Width < minSize.X)
                {
                    minSize.X = rect.Width;
                }
                if (rect.Height < minSize.Y)
                {
                    minSize.Y = rect.Height;
                }
                if (rect.Width > maxSize.X)
                {
                    maxSize.X = rect.Width;
                }
                // Strict > keeps the earliest-listed frame among equally tall ones as the
                // highlight.
                if (rect.Height > maxSize.Y)
                {
                    highlightTime = frameObject.FrameUtcTime;
                    maxSize.Y = rect.Height;
                }
                if (imageCenter.X < innerHabitatNormalized.Left)
                {
                    innerHabitatNormalized.Left = imageCenter.X;
                }
                if (imageCenter.Y < innerHabitatNormalized.Top)
                {
                    innerHabitatNormalized.Top = imageCenter.Y;
                }
                if (imageCenter.X > innerHabitatNormalized.Right)
                {
                    innerHabitatNormalized.Right = imageCenter.X;
                }
                if (imageCenter.Y > innerHabitatNormalized.Bottom)
                {
                    innerHabitatNormalized.Bottom = imageCenter.Y;
                }
                if (rect.Left < outerHabitat.Left)
                {
                    outerHabitat.Left = rect.Left;
                }
                if (rect.Top < outerHabitat.Top)
                {
                    outerHabitat.Top = rect.Top;
                }
                if (rect.Right > outerHabitat.Right)
                {
                    outerHabitat.Right = rect.Right;
                }
                if (rect.Bottom > outerHabitat.Bottom)
                {
                    outerHabitat.Bottom = rect.Bottom;
                }
            }

            // Frame times are unique within an object's list, so this finds the tallest frame
            // itself; the highlight box is that frame's box, not the first frame's highlightBox.
            Rectangle highlightRect = CreateRectangleFromBoundingBox(
                objectFrames.First(f => f.FrameUtcTime == highlightTime).Appearance.Shape.BoundingBox,
                transformation);

            // In descending order frames arrive newest first, so born and death times swap ends of
            // the list, and the trail is turned to run from born to death.
            if (!isAscendingOrder)
                trail.Reverse();
            // The reversed trail keeps the same travelDistance, since it was summed over the same
            // pairs of points.
            return new VideoObject(
                                    id,  /// ID
                                    isAscendingOrder ? objectFrames.First().FrameUtcTime : objectFrames.Last().FrameUtcTime, /// Born time
                                    isAscendingOrder ? objectFrames.Last().FrameUtcTime : objectFrames.First().FrameUtcTime, /// Death time
                                    highlightTime, /// Highlight time
                                    highlightRect, /// Highlight bounding rectangle
                                    minSize, /// Minimum size
                                    maxSize, /// Maximum size
                                    motionMask, /// Motion mask
                                    innerHabitatNormalized, /// Inner habitat
                                    outerHabitat, /// Outer habitat
                                    travelDistance, /// Travel distance
                                    trail, /// List of points received in Frames
                                    classTypeCollection); /// Names of the class types seen for this object
        }

        /// <summary>
        /// Maps a box from coordinates running -1 to 1 with y pointing up to coordinates running 0
        /// to 1 with y pointing down: x becomes (x + 1) / 2 and y becomes (1 - y) / 2.
        /// </summary>
        Rectangle CreateRectangleFromBoundingBox(Analytics.Rectangle boundingBox, Transformation transformation = null)
        {
            // The transformation first adds Translate and then multiplies by Scale, per axis: Left
            // 3 with Translate.X -1 and Scale.X 0.5 gives 1, which then maps to 1.
            if (transformation != null)
            {
                boundingBox = new Analytics.Rectangle()
                {
                    Left = (boundingBox.Left + transformation.Translate.X) * transformation.Scale.X,
                    Top = (boundingBox.Top + transformation.Translate.Y) * transformation.Scale.Y,
                    Right = (boundingBox.Right + transformation.Translate.X) * transformation.Scale.X,
                    Bottom = (boundingBox.Bottom + transformation.Translate.Y) * transformation.Scale.Y
                };
            }

            // Left -1, Top 1, Right 1, Bottom -1 become 0, 0, 1, 1, so a box covering the whole
            // range maps to the whole unit square.
            return new Rectangle(
                                        (boundingBox.Left + 1) / 2,
                                        (boundingBox.Top - 1) / -2,
                                        (boundingBox.Right + 1) / 2,
                                        (boundingBox.Bottom - 1) / -2);
        }

        /// <summary>
        /// Straight-line distance: points (0,0) and (0.3,0.4) are 0.5 apart.
        /// </summary>
        double CalculateDistance(Point p1, Point p2)
        {
            Analytics.Vector vector = new Analytics.Vector(p2.X - p1.X, p2.Y - p1.Y);
            return Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
        }
    }
}
