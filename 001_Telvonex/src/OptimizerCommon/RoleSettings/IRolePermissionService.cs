namespace Telvonex.OptimizerCommon.RoleSettings
{
    internal interface IRolePermissionService
    {
        /// <summary>
        /// Answers for one feature per call.
        /// </summary>
        bool IsFeatureEnabled(Features feature);
    }
}
