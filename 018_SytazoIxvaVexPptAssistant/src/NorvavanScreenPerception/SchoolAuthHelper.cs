/*
 * Asks ModuleUsageService whether the user's school holds the AI prepare-teaching authorization
 * and caches the response in the helper. A successful response is reused on later calls, while a
 * missing or failed one is fetched again. The school counts as authorized when the response has
 * HasAuth, or when it lacks it but carries code 2, which sets the member-limit flag. In either
 * case the expiry time, if present, is stored as a date.
 */
using Sytazo.IO;
using Sytazo.Net.Http;
using Sytazo.IxvaVex.Foundation;
using Sytazo.IxvaVex.Foundation.Versioning;
using Sytazo.IxvaVex.Foundation.Web;
using Sytazo.IxvaVex.Foundation.Web.PcModuleCheck;
using Taldevan.DocumentPerception.Communication;
using Newtonsoft.Json;

namespace Sytazo.IxvaVex.PptAssistant.NorvavanScreenPerception;
/// <summary>
/// HasAuth is also true when only the member limit was hit, so callers must read the second flag to
/// tell the two cases apart.
/// </summary>
public record SchoolAuthResult(bool HasAuth, bool SchoolNumberOfPeopleLimit = false);

public class SchoolAuthHelper
{
    private bool _schoolNumberOfPeopleLimit = false;
    private DateOnly? _schoolExpiredDate;
    private GetAIPrepareTeachingStatusResponse? _schoolResponseCache;

    public async Task<SchoolAuthResult> CheckIfSchoolHasAuth(ModuleUsageService eduService)
    {
        // Only a successful response is cached; a failed or missing one is requested again on the
        // next call.
        if (_schoolResponseCache is null || !_schoolResponseCache.Success)
        {
            _schoolResponseCache = await eduService.GetAsync<GetAIPrepareTeachingStatusResponse>(new GetAIPrepareTeachingStatusRequest());
        }
        if (_schoolResponseCache.Success)
        {
            // Code 2 sets the limit flag only when HasAuth is false.
            _schoolNumberOfPeopleLimit = !_schoolResponseCache.HasAuth && _schoolResponseCache.Code == 2;
            Log.Info($"[NorvavanScreenPerception] 学校有开通内容感知权限，当前使用成员数是否已满：{_schoolNumberOfPeopleLimit}");
            if (_schoolResponseCache.HasAuth || _schoolNumberOfPeopleLimit)
            {
                if (_schoolResponseCache.ExpireTime is long exp)
                {
                    // ExpireTime is Unix milliseconds; the offset is zero, so the stored date is
                    // the UTC calendar date.
                    _schoolExpiredDate = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(exp).DateTime);
                }
                return new(true, _schoolNumberOfPeopleLimit);
            }
        }
        // Covers both a failed request and a successful one with neither auth nor code 2.
        return new(false);
    }

    [Request("/api/v2/auth/mf/lms/ai-prepare-teaching/status")]
    private class GetAIPrepareTeachingStatusRequest : HttpRequest;

    private class GetAIPrepareTeachingStatusResponse : CloudResponseDataPackageByPopulateBase
    {
        [JsonProperty("code")]
        public int? Code { get; set; }

        [JsonProperty("expireTime")]
        public long? ExpireTime { get; set; }

        [JsonProperty("hasAuth")]
        public bool HasAuth { get; set; }
    }
}
