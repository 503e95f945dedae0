/*
 * Keeps the last selected index string and raises IndexSelected only when a different index is
 * selected.
 */
using System;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public class IndexBar : StackLayout
    {
        #region Events

        public event Action<string> IndexSelected;

        #endregion

        #region Properties

        public string CurrentIndex { get; private set; }

        #endregion

        #region Public and internal methods

        public void InvokeIndexSelected(string index)
        {
            // Selecting the current index again raises no event.
            if (CurrentIndex != index)
            {
                IndexSelected?.Invoke(index);
            }

            CurrentIndex = index;
        }

        #endregion
    }
}
