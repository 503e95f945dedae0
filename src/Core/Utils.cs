/*
 * Shared helpers: parsing configured numbers, the last digits of a number, grouping campaign
 * videos for the grouped lists, and the arguments handed to the next page.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using QUABETO.Recruitment.Core.Helpers.UI;
using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core
{
    public static class Utils
    {
        /// <summary>
        /// Arguments for the page that appears next; BaseViewModel takes them as its InputArgs.
        /// </summary>
        public static object PageArgs { get; set; }

        public static double ParseToDouble(string value)
        {
            return double.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        public static string LastDigits(string value, int count)
        {
            if (string.IsNullOrEmpty(value) || value.Length <= count)
                return value;
            return value.Substring(value.Length - count);
        }

        /// <summary>
        /// Groups the videos by their group; with withVideos false the groups are headers only.
        /// </summary>
        public static ObservableCollection<CampaignGroup> GetGroups(List<CampaignVideo> videos, bool withVideos = true)
        {
            var groups = new ObservableCollection<CampaignGroup>();
            foreach (var byGroup in videos.GroupBy(v => v.GroupId))
            {
                var group = new CampaignGroup(byGroup.Key, byGroup.First().GroupName);
                if (withVideos)
                {
                    foreach (var video in byGroup)
                        group.Add(video);
                }
                groups.Add(group);
            }
            return groups;
        }

        /// <summary>
        /// A display copy of the groups in which only an expanded group shows its videos.
        /// </summary>
        public static ObservableCollection<CampaignGroup> GetExpandedGroups(ObservableCollection<CampaignGroup> groups)
        {
            var expanded = new ObservableCollection<CampaignGroup>();
            foreach (var group in groups)
            {
                var copy = new CampaignGroup(group.GroupId, group.Title) { Expanded = group.Expanded };
                if (group.Expanded)
                {
                    foreach (var video in group)
                        copy.Add(video);
                }
                expanded.Add(copy);
            }
            return expanded;
        }
    }
}
