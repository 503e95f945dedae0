/*
 * The Contacts tab's first page: the two contact lists (Prospects, Independent Marketing
 * Directors); a tap opens that list.
 */
using Xamarin.Forms;
using ZalveTo.Recruitment.ViewModels;

namespace ZalveTo.Recruitment.Forms
{
    public partial class CrmPage : TNContentPage
    {
        public CrmPage()
        {
            InitializeComponent();
        }

        void ContactTypesList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (NavigationItem)e.Item;
            ContactTypesList.SelectedItem = null;
            item.TapCommand.Execute(item.CommandParameter);
        }
    }
}
