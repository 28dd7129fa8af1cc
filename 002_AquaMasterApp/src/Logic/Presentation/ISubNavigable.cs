/*
 * Declares a single OnNavigated callback, with no arguments or result, for types that implement
 * it.
 */
namespace AquaMaster.App.Logic.Presentation
{
    internal interface ISubNavigable
    {
        void OnNavigated();
    }
}
