namespace AquaMaster.Core.Services.OrientationService
{
    public enum Orientation
    {
        Undefined,
        Portrait,
        Landscape
    }

    /// <summary>
    /// Limits the screen orientations the app may take.
    /// </summary>
    public interface IOrientationService
    {
        void SetPossibleOrientations(Orientation orientation);
    }
}
