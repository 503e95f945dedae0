/*
 * A video that can be sent in a campaign, with its group, its place in the campaign and how much
 * of it the contact watched (0 to 1). IsSelected notifies, because the lists tick it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZalveTo.Recruitment.Core.Domain
{
    public class CampaignVideo : INotifyPropertyChanged
    {
        bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public int VideoId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ThumbNail { get; set; }
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public bool TopVideo { get; set; }
        public bool Favorite { get; set; }
        public double TimeWatched { get; set; }
        public int SortOrder { get; set; }
        public string PercentageLabel { get; set; }
        public bool IsNew { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }
    }
}
