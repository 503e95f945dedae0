/*
 * Segmented control of the forms; ValueChanged is raised whenever SelectedSegment changes.
 */
using System;
using Plugin.Segmented.Control;

namespace ZalveTo.Recruitment.Forms
{
    public class TNSegmentedControl : SegmentedControl
    {
        public event EventHandler ValueChanged;

        public TNSegmentedControl()
        {
            OnSegmentSelected += (s, e) => ValueChanged?.Invoke(this, e);
        }
    }
}
