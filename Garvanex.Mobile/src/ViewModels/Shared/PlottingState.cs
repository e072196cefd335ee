/*
 * Three plotting states: not yet checked, marked for removal, or kept.
 */
using Prism.Mvvm;

namespace Garvanex.Mobile.ViewModels.Shared
{
    public enum PlottingState
    {
        Unchecked,
        Remove,
        Keep
    }
}
