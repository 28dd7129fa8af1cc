namespace AquaMaster.Core.Interfaces
{
    /// <summary>
    /// Holds the namespace AppUI/Parameters.cs imports; nothing of it is used.
    /// </summary>
    public static class InterfacesNamespace
    {
    }
}
