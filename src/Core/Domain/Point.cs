/*
 * Weekly points record: left and right values for head count, carry-over, previous and current
 * points, stored as doubles, with the previous and current week endings kept as strings.
 */
using Newtonsoft.Json;

namespace ZalveTo.Recruitment.Core
{
    public class Point
    {
        public double HeadCountLeft { get; set; }

        public double HeadCountRight { get; set; }

        public double CarryOverPointsLeft { get; set; }

        public double CarryOverPointsRight { get; set; }

        public double PrevPointsLeft { get; set; }

        public double PrevPointsRight { get; set; }

        public double CurrentPointsLeft { get; set; }

        public double CurrentPointsRight { get; set; }

        public string PrevWeekEnding { get; set; }

        public string CurrentWeekEnding { get; set; }

        public Point()
        {
        }
    }
}
