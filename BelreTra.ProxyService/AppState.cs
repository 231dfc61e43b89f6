/*
 * An enumeration with two values, Started and Stoped, naming a run state.
 */
namespace BelreTra.ProxyService
{
    public enum AppState
    {
        Started,
        Stoped
    }
}
