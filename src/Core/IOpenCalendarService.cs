/*
 * Contract for opening a calendar from shared code, without arguments.
 */
namespace ZalveTo.Recruitment.Core
{
	public interface IOpenCalendarService
	{
        void OpenCalendar();
    }
}
