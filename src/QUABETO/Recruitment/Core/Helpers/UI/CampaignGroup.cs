/*
 * A group of campaign videos shown under one header in the grouped video lists; Expanded says
 * whether the group's videos are shown.
 */
using System.Collections.ObjectModel;
using ZalveTo.Recruitment.Core.Domain;

namespace QUABETO.Recruitment.Core.Helpers.UI
{
    public class CampaignGroup : ObservableCollection<CampaignVideo>
    {
        public CampaignGroup(int groupId, string title)
        {
            GroupId = groupId;
            Title = title;
        }

        public int GroupId { get; }
        public string Title { get; }
        public bool Expanded { get; set; }
    }
}
