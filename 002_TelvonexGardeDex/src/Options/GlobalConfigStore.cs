/*
 * Stores GardeDexGlobalConfig through the same base as ConfigStore, passing its own fixed GUID and
 * false instead of true.
 */
using Telvonex.OptimizerCommon.Persistence;
using System;

namespace Telvonex.GardeDex.Options
{
    internal class GlobalConfigStore : MilestoneUserOptionsStore<GardeDexGlobalConfig>
    {
        public GlobalConfigStore() : base(new Guid("A99CAA2E-2CF6-4BF3-B904-24EC3C402AB6"), false)
        {
        }
    }
}
