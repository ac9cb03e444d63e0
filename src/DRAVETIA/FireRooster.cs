using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using DRAVETIA.Event;

namespace DRAVETIA
{
    /// <summary>
    /// The analytics SDK: once started, each recorded event is written as JSON (wire name, version,
    /// environment, parameters) and posted to the collector in its own request, one after another
    /// in recording order on a background task, so the game never waits for the network. Send
    /// errors are logged, never thrown into the game.
    /// </summary>
    public class FireRooster : SingletonUnity<FireRooster>
    {
        private const string LOG_TAG = "FireRooster";
        /// <summary>
        /// The collector is always the one the FIREROOSTER_URL setting names, by default a
        /// collector on this machine, whatever address the caller gives.
        /// </summary>
        private const string COLLECTOR_URL_SETTING = "FIREROOSTER_URL";
        private const string DEFAULT_COLLECTOR_URL = "http://127.0.0.1:6001/";
        private const int STOP_WAIT_MILLISECONDS = 5000;

        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        private readonly Settings settings = new Settings();
        private Task sending = Task.CompletedTask;
        private ILogger logger = Debug.logger;
        private string appSecret;
        private Environment environment;
        private string collectorUrl;
        private bool started;

        public Settings Settings { get { return settings; } }

        public void SetLogHandler(ILogger logHandler)
        {
            logger = logHandler;
        }

        /// <summary>
        /// Starts sending. Calls after the first are ignored, as the menu scene starts it on every load.
        /// </summary>
        public void StartSDK(string appSecret, Environment environment, string url)
        {
            if (started)
                return;
            this.appSecret = appSecret;
            this.environment = environment;
            SetCollectorUrl(url);
            started = true;
            logger.Log(LOG_TAG, "started in " + environment + ", collector " + collectorUrl);
        }

        public void SetCollectorUrl(string url)
        {
            string setting = System.Environment.GetEnvironmentVariable(COLLECTOR_URL_SETTING);
            collectorUrl = string.IsNullOrEmpty(setting) ? DEFAULT_COLLECTOR_URL : setting;
        }

        public void RecordEvent<T>(T evt) where T : EventEntity<T>
        {
            Send(evt.Name, evt.WireVersion, evt.Parameters);
        }

        /// <summary>
        /// A custom event: a name and its parameters, with no version.
        /// </summary>
        public void RecordEvent(string name, Dictionary<string, object> parameters)
        {
            Send(name, null, parameters);
        }

        /// <summary>
        /// Stops recording and waits a little for the events still on their way.
        /// </summary>
        public void StopSDK()
        {
            started = false;
            sending.Wait(STOP_WAIT_MILLISECONDS);
        }

        private void Send(string name, int? version, Dictionary<string, object> parameters)
        {
            if (!started)
            {
                logger.LogWarning(LOG_TAG, "not started, event " + name + " dropped");
                return;
            }
            Dictionary<string, object> body = new Dictionary<string, object>();
            body["name"] = name;
            if (version.HasValue)
                body["version"] = version.Value;
            body["environment"] = environment.ToString();
            body["params"] = parameters;
            string json = JsonConvert.SerializeObject(body);
            if (settings.DebugMode)
                logger.Log(LOG_TAG, "sending " + json);
            string url = collectorUrl;
            string secret = appSecret;
            sending = sending.ContinueWith(previous => Post(url, secret, json), TaskScheduler.Default).Unwrap();
        }

        private async Task Post(string url, string secret, string json)
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url))
                {
                    request.Headers.Add("X-App-Secret", secret);
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await client.SendAsync(request))
                    {
                        if (!response.IsSuccessStatusCode)
                            logger.LogWarning(LOG_TAG, "collector answered " + (int)response.StatusCode + " to " + json);
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogWarning(LOG_TAG, "could not send to " + url + ": " + e.Message);
            }
        }
    }
}
