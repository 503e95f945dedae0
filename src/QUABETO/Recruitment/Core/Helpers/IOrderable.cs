/*
 * Contract for a list whose items can be moved between positions, with an event raised when the
 * order changes.
 */
using System;

namespace QUABETO.Recruitment.Core.Helpers
{
    public interface IOrderable
    {
        event EventHandler OrderChanged;

        void ChangeOrdinal(int oldIndex, int newIndex);
    }
}
