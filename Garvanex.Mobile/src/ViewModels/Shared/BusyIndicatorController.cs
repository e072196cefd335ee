/*
 * Counts nested busy periods, so IsBusy stays true until every AddBusy has been matched by a
 * RemoveBusy.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Prism.Mvvm;

namespace Garvanex.Mobile.ViewModels.Shared
{
    [DebuggerDisplay("Busy count: {busyStack.Count}")]
    public class BusyIndicatorController : BindableBase
    {
        private readonly Stack<bool> busyStack;
        private bool isBusy;

        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        public BusyIndicatorController()
        {
            busyStack = new Stack<bool>();
        }

        public void AddBusy()
        {
            busyStack.Push(true);
            IsBusy = true;
        }

        public void RemoveBusy()
        {
            if (busyStack.Any())
            {
                busyStack.Pop();
            }

            // Add, Add, Remove leaves one entry and IsBusy true. A second Remove makes it false,
            // and further calls on an empty stack do nothing but keep it false.
            IsBusy = busyStack.Any();
        }
    }
}
