namespace Telvonex.OptimizerCommon.RoleSettings
{
    /// <summary>
    /// Features a user's role can allow or deny.
    /// </summary>
    internal enum Features
    {
        VisitorManagementCallHistory,
    }
}
