using System;
using Telvonex.OptimizerCommon.Util;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// A country from the country list: its three-letter Code and display Name. The Id follows
    /// from the Code, so it is the same on every run.
    /// </summary>
    public class Country
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public Guid Id => HashUtil.GetGuid("Country" + Code);

        public override string ToString()
        {
            return Name;
        }
    }
}
