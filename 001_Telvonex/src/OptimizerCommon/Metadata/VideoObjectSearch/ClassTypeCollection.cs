/*
 * Tallies classification guesses for one object. Each Add sums the likelihood for its class type
 * and counts the call, so the best guess is the class with the highest summed likelihood.
 */
using System.Linq;

using System.Collections.Generic;
using Telvonex.OptimizerCommon.Metadata.Analytics;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    internal class ClassTypeCollection
    {
        private readonly Dictionary<ClassType, double> classTypeMap = new Dictionary<ClassType, double>();
        private int classificationCount;

        public void Add(ClassType value, double likelihood)
        {
            if(!classTypeMap.ContainsKey(value))
            {
                classTypeMap[value] = 0;
            }

            classTypeMap[value] += likelihood;
            classificationCount++;
        }

        public bool Any()
        {
            return classTypeMap.Any();
        }

        /// <summary>
        /// On an empty map FirstOrDefault yields a default pair, so default(ClassType) is returned.
        /// </summary>
        public ClassType GetBestGuess()
        {
            return classTypeMap.OrderByDescending(c => c.Value).FirstOrDefault().Key;
        }

        public override string ToString()
        {
            // Each share is the summed likelihood divided by the count of Add calls. For example,
            // Car 0.9 and 0.7 plus Person 0.5 print "Car (53%), Person (17%)".
            return string.Join(", ", classTypeMap.OrderByDescending(c => c.Value).Select(c => $"{c.Key} ({c.Value * 100 / classificationCount:0}%)"));
        }
    }
}
