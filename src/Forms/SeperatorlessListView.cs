/*
 * A ListView subclass that adds no behaviour; its constructor is empty.
 */
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public class SeperatorlessListView : ListView
    {
        public SeperatorlessListView()
        {
        }
    }
}
