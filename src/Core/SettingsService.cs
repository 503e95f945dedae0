/*
 * Reads and saves the user's notification settings on the server. A setting whose Id is -1 is not
 * on the server yet and is added; the others are updated.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Core
{
    public static class SettingsService
    {
        public static async Task<List<AppSetting>> GetSettings()
        {
            return await new GetSettingsAPICall().Execute();
        }

        public static async Task SaveSettings(List<AppSetting> settings)
        {
            var call = new SendSettingsAPICall();
            foreach (var setting in settings)
            {
                if (setting.Id == -1)
                    await call.AddSetting(setting);
                else
                    await call.UpdateSetting(setting);
            }
        }
    }
}
