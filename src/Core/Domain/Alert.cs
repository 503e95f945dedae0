/*
 * Display model for one alert row: it carries ids, type, read flag and timestamp, and derives a
 * formatted date string, a chevron flag and a fixed font attribute for the Xamarin.Forms view.
 */
using System;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Core.Domain
{
    public class Alert
    {
        public Alert()
        {
        }

        public string Id { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public int CampaignId { get; set; }
        public int ContactId { get; set; }
        public AlertType Type { get; set; }
        public DateTime Date { get; set; }
        public ContactType ContactType { get; set; }
        public string DateStr
        {
            get
            {
                // Month/day/year with a 24-hour clock; the slashes become the current culture's
                // date separator.
                return Date.ToString("MM/dd/yyyy HH:mm");
            }
        }
        public bool Read { get; set; }
        public bool IsChevronVisible
        {
            get
            {
                // Only campaign alerts show a chevron.
                return Type == AlertType.Campaign ? true : false;
            }
        }
        public Xamarin.Forms.FontAttributes AlertFontAttribute
        {
            get
            {
                return Xamarin.Forms.FontAttributes.None;
            }
        }
    }
}
