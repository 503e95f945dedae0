/*
 * Loads the points record for a center from the API and keeps the last one loaded in Points.
 */
using System;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Rest;
using QUABETO.Recruitment.Core.Helpers;

namespace ZalveTo.Recruitment.Core.Services
{
    public class PointsService : IPointsService
    {
        public Point Points { get; set; }

        public PointsService()
        {
        }
        public async Task<Point> LoadPoints(string centerId)
        {
            // A null response returns null, and so does any logged error, leaving Points
            // unchanged. UnauthorizedAccessException is not caught and reaches the caller.
            try
            {
                var restApiCaller = new GetPointsAPICall();
                var response = await restApiCaller.Execute(centerId);
                if (response != null)
                {
                    Points = response.Content;
                    return Points;
                }
            }
            catch (Exception e) when (!(e is UnauthorizedAccessException)) { Logger.Error(e, "LoadPoints", null); }
            return null;
        }
    }
}
