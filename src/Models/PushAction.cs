/*
 * Names the two push actions, ActionA and ActionB.
 */
namespace FenleRen.Models
{
    public enum PushAction
    {
        ActionA,
        ActionB
    }
}
