using System;
using Telvonex.OptimizerCommon.Persistence;

namespace Telvonex.GardeDex.Client.DoorStationConfig
{
    /// <summary>
    /// Keeps the door stations' settings in the host's store under a fixed id.
    /// </summary>
    internal class DoorStationSettingService : MilestoneObjectStoreService<DoorStationConfiguration>
    {
        public DoorStationSettingService() : base(new Guid("6D1C9B2E-4A37-4F0B-9E58-2C7B1A93D4F6"), useComplexName: false)
        {
        }
    }
}
