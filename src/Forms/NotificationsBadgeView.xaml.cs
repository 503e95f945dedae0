/*
 * Shows a count in a badge label and hides the badge when the count is zero or less. Setting Badge
 * stores the value and redraws at once.
 */
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public partial class NotificationsBadgeView : ContentView
    {
        int _badge;
        public NotificationsBadgeView()
        {
            InitializeComponent();
            // This runs after InitializeComponent so LblBadge and Frame exist; with the default
            // count of zero, the badge starts hidden.
            RefreshBadge();
        }

        void RefreshBadge()
        {
            LblBadge.Text = Badge.ToString();
            Frame.IsVisible = Badge > 0;
            LblBadge.IsVisible = Frame.IsVisible;
        }

        public int Badge
        {
            get
            {
                return _badge;
            }
            set
            {
                _badge = value;
                RefreshBadge();
            }
        }
    }
}
