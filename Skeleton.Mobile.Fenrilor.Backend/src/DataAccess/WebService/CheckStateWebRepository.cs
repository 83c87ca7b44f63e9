/*
 * Asks the selected web service for the app's state in one language by calling its CheckState
 * method. The festival key, app version, device OS and language code are sent as a query string,
 * and information records are logged before the request, as it is sent and after it returns.
 */
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Rest.RestWebRepository;
using Skeleton.Mobile.Framework.Device;
using System;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Framework.Error;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService
{
    class CheckStateWebRepository
    {
        public async Task<CheckStateResult> CheckState(Language language)
        {
            // The four query values are read once here, so the logged text and the request carry
            // the same values.
            var key = BackendConfigurationFactory.FestivalKey;
            var platform = Device.Instance.CurrentDeviceManager.OS;
            var version = Device.Instance.CurrentAppManager.Version;

            ErrorLog.Instance.StartAddRecord(ErrorTypes.Information, $"Key={key}&Version={version}&Platform={platform}&Lang={language.Code}", string.Empty, $"CheckPageWebRepository.CheckPage started");


            // A new RestManager is built on each call, using the URL of the currently selected web
            // service from a new configuration factory.
            var manager = new RestManager<CheckStateResult>(new Configuration.FenrilorConfigurationFactory().AppWebServiceConfiguration.SelectedWebService.URL, "", null);
            ErrorLog.Instance.StartAddRecord(ErrorTypes.Information, $" methodUrl: CheckPage; Key={key}&Version={version}&Platform={platform}&Lang={language.Code}", "CheckPageWebRepository.CheckPage - SendGetRequest", false);
            // For example, key K, version V, platform P and language code en give the query
            // ?Key=K&Version=V&Platform=P&Lang=en.
            var result = await manager.SendGetRequest("CheckState", $"?Key={key}&Version={version}&Platform={platform}&Lang={language.Code}", false);
            // The result is logged in its string form and then returned to the caller unchanged.
            ErrorLog.Instance.StartAddRecord(ErrorTypes.Information, $"{result}", string.Empty, $"CheckPageWebRepository.CheckPage finished");

            return result;
        }
    }
}
