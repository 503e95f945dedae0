/*
 * Contract for loading a Point result for one center, identified by a string id.
 */
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Core.Services
{
    public interface IPointsService
    {
        Task<Point> LoadPoints(string centerId);


    }
}
