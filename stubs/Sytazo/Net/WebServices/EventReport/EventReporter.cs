// Stand-in for Sytazo.Net.WebServices.EventReport: the analytics client. Events are kept until
// flushed (or sent at once), each with the common properties, as a JSON batch POSTed to ReportUrl;
// CacheDataAsync keeps unsent events in a file that the next flush sends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Sytazo.Net.WebServices.EventReport
{
    public class EventReporter : IEventReporter
    {
        private static readonly HttpClient Client = new() { Timeout = TimeSpan.FromSeconds(30) };

        private readonly string _appId;
        private readonly IEventCommonPropertiesProvider _commonPropertiesProvider;
        private readonly List<Dictionary<string, object?>> _pending = new();
        private readonly SemaphoreSlim _fileLock = new(1, 1);

        public EventReporter(string appId, IEventCommonPropertiesProvider commonPropertiesProvider)
        {
            _appId = appId;
            _commonPropertiesProvider = commonPropertiesProvider;
        }

        /// <summary>
        /// Where event batches are posted.
        /// </summary>
        public static string ReportUrl { get; set; } = string.Empty;

        /// <summary>
        /// Where unsent events are kept between runs.
        /// </summary>
        public static string CacheFolder { get; set; } = Path.Combine(Path.GetTempPath(), "Sytazo", "EventReport");

        public virtual void ReportEvent(string eventId) => Add(eventId, null, null, false);

        public virtual void ReportEvent(string eventId, string eventValue) => Add(eventId, eventValue, null, false);

        public virtual void ReportEvent<T>(string eventId, T eventValue) where T : struct => Add(eventId, eventValue, null, false);

        public virtual void ReportEvent(string eventId, IDictionary<string, object> eventParams) => Add(eventId, null, eventParams, false);

        public virtual void ReportEventImmediately(string eventId) => Add(eventId, null, null, true);

        public virtual void ReportEventImmediately(string eventId, string eventValue) => Add(eventId, eventValue, null, true);

        public virtual void ReportEventImmediately<T>(string eventId, T eventValue) where T : struct => Add(eventId, eventValue, null, true);

        public virtual void ReportEventImmediately(string eventId, IDictionary<string, object> eventParams) => Add(eventId, null, eventParams, true);

        /// <summary>
        /// Sends the cached and pending events; those that fail stay pending.
        /// </summary>
        public async Task FlushCacheDataAsync()
        {
            var batch = new List<Dictionary<string, object?>>();
            await _fileLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var file = CacheFile;
                if (File.Exists(file))
                {
                    batch.AddRange(JsonConvert.DeserializeObject<List<Dictionary<string, object?>>>(await File.ReadAllTextAsync(file).ConfigureAwait(false)) ?? new());
                    File.Delete(file);
                }
            }
            catch (Exception)
            {
                // An unreadable cache is dropped.
            }
            finally
            {
                _fileLock.Release();
            }

            lock (_pending)
            {
                batch.AddRange(_pending);
                _pending.Clear();
            }

            if (batch.Count > 0 && !await SendAsync(batch).ConfigureAwait(false))
            {
                lock (_pending)
                {
                    _pending.InsertRange(0, batch);
                }
            }
        }

        /// <summary>
        /// Writes the pending events to the cache file.
        /// </summary>
        public async Task CacheDataAsync()
        {
            List<Dictionary<string, object?>> batch;
            lock (_pending)
            {
                batch = _pending.ToList();
                _pending.Clear();
            }

            await _fileLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var file = CacheFile;
                if (File.Exists(file))
                {
                    batch.InsertRange(0, JsonConvert.DeserializeObject<List<Dictionary<string, object?>>>(await File.ReadAllTextAsync(file).ConfigureAwait(false)) ?? new());
                }

                Directory.CreateDirectory(CacheFolder);
                await File.WriteAllTextAsync(file, JsonConvert.SerializeObject(batch)).ConfigureAwait(false);
            }
            finally
            {
                _fileLock.Release();
            }
        }

        private string CacheFile => Path.Combine(CacheFolder, _appId + ".json");

        private void Add(string eventId, object? eventValue, IDictionary<string, object>? eventParams, bool immediately)
        {
            var properties = new Dictionary<string, object?>(
                _commonPropertiesProvider.FilterCommonProperties(_commonPropertiesProvider.BuildCommonProperties())!);
            foreach (var pair in eventParams ?? new Dictionary<string, object>())
            {
                properties[pair.Key] = pair.Value;
            }

            var item = new Dictionary<string, object?>
            {
                ["event_id"] = eventId,
                ["event_value"] = eventValue is null ? null : Convert.ToString(eventValue, CultureInfo.InvariantCulture),
                ["time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                ["properties"] = properties,
            };

            if (immediately)
            {
                _ = SendAsync(new List<Dictionary<string, object?>> { item });
            }
            else
            {
                lock (_pending)
                {
                    _pending.Add(item);
                }
            }
        }

        private async Task<bool> SendAsync(List<Dictionary<string, object?>> events)
        {
            try
            {
                var body = JsonConvert.SerializeObject(new Dictionary<string, object> { ["app_id"] = _appId, ["events"] = events });
                using var response = await Client.PostAsync(ReportUrl, new StringContent(body, Encoding.UTF8, "application/json")).ConfigureAwait(false);
                return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
