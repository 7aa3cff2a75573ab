namespace Telvonex.OptimizerCommon.RoleSettings
{
    /// <summary>
    /// The host here has no role settings for the plug-in's features, so every feature is allowed.
    /// </summary>
    internal class RolePermissionService : IRolePermissionService
    {
        public bool IsFeatureEnabled(Features feature) => true;
    }
}
