namespace AquaMaster.Core.Ams.StateMachine
{
    /// <summary>
    /// Holds the namespace DiagViewModel.cs imports; nothing of it is used.
    /// </summary>
    public static class StateMachineNamespace
    {
    }
}
