/*
 * Wraps an HTTP JSON API reached at IPAddress and PortNo, which are the only shared state and must
 * be set before any call. Each public method builds a URL from those two properties, an endpoint
 * path and a query string, then awaits Get for the response text. Most then decode that text with
 * DataContractJsonSerializer into a wrapper type and return its list, first item or result code.
 * Post is a separate blocking helper that sends a form-encoded body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;

namespace CalreNo {
    public class LorrazoHttpIF {
        public string IPAddress { get;  set; }
        public int PortNo { get;  set; }

        /// <summary>
        /// Creates a new HttpClient for each call and reads the whole body as UTF-8 text. Network
        /// failures and non-success status codes surface as exceptions from GetStreamAsync, which
        /// reach the awaiting caller.
        /// </summary>
        async Task<string> Get(string request) {
            using (var httpClient = new HttpClient()) {
                string ResultString = "";
                using (var Stream = await httpClient.GetStreamAsync(request)) {
                    using (StreamReader sr = new StreamReader(Stream, Encoding.GetEncoding("UTF-8"))) {
                        ResultString = sr.ReadToEnd();
                        sr.Close();
                    }
                }
                return ResultString;
            }
        }

        /// <summary>
        /// Sends post_data synchronously as a form-encoded body and returns the whole response
        /// decoded as UTF-8, blocking the thread until the server replies.
        /// </summary>
        string Post(string request , string post_data)
        {
            Encoding enc = Encoding.GetEncoding("UTF-8");
            byte[] content = Encoding.UTF8.GetBytes(post_data);

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(request );
            
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            // The length is the UTF-8 byte count, not the character count: "é" is one character
            // but two bytes, so the header must say 2 to match what is written.
            req.ContentLength = content.Length;

            var reqStream = req.GetRequestStream();
            reqStream.Write(content, 0, content.Length);
            reqStream.Close();

            // GetResponse throws WebException for error status codes, so failures never reach the
            // reading below.
            var res = req.GetResponse();

            var stream = res.GetResponseStream();
            var sr = new StreamReader(stream, enc);
            var ret = sr.ReadToEnd();
            sr.Close();

            return ret;
        }

        /// <summary>
        /// Returns null when the body decodes to null; malformed JSON makes ReadObject throw
        /// instead.
        /// </summary>
        public async Task<List<TunerStatus>> GetDeviceStatus() {
            string response = await Get("http://" + IPAddress + ":" + PortNo + "/get_device_status");
            List<TunerStatus> tuner = null;

            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(response))) {
                var serializer = new DataContractJsonSerializer(typeof(DeviceStatus));
                DeviceStatus deviceStatus = (DeviceStatus)serializer.ReadObject(ms);
                if (deviceStatus != null)
                    tuner = deviceStatus.Tuner;
            }
            return tuner;
        }

        /// <summary>
        /// The type value goes into the query string unchanged, so the server decides which values
        /// are valid.
        /// </summary>
        public async Task<List<ChannelRecord>> GetChannels(int type) {
            string response = await Get("http://" + IPAddress + ":" + PortNo + "/get_channels?type=" + type);
            List<ChannelRecord> channel=null;

            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(response))) {
                var serializer = new DataContractJsonSerializer(typeof(ChannelRecordResult));
                ChannelRecordResult res = (ChannelRecordResult)serializer.ReadObject(ms);
                if (res != null)
                    channel = res.Channel;
            }
            return channel;
        }

        public async Task<List<CurrEventRecord>> GetCurrEvents(int type)
        {
            string response = await Get("http://" + IPAddress + ":" + PortNo + "/get_curr_event?type=" + type);
            List<CurrEventRecord> events = null;

            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(response))) {
                var serializer = new DataContractJsonSerializer(typeof(CurrEventRecordResult));
                CurrEventRecordResult res = (CurrEventRecordResult)serializer.ReadObject(ms);
                if (res != null)
                    events = res.Event;
            }
            return events;
        }

        /// <summary>
        /// Keeps only the first event of the result list. If the list is present but empty,
        /// indexing element 0 throws ArgumentOutOfRangeException.
        /// </summary>
        public async Task<EventRecord> GetEventInfo(int type,int service_id , int event_id)
        {
            string response = await Get("http://" + IPAddress + ":" + PortNo + "/get_event_info?type=" + type + "&service_id="+service_id+"&event_id="+event_id );
            EventRecord events = null;

            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(response))) {
                var serializer = new DataContractJsonSerializer(typeof(EventRecordResult));
                EventRecordResult res = (EventRecordResult)serializer.ReadObject(ms);
                if ((res != null) && (res.Event != null))
                    events = res.Event[0];
            }
            return events;
        }
        public async Task<bool> ChangeChannel(int tuner_id, int type ,int service_id, int channel_no)
        {
            string request_url = "";
            // A service_id of -1 selects the channel by channel_no, and any other value selects it
            // by service_id while ignoring channel_no. For example, (0, 1, -1, 12) sends
            // channel_no=12, and (0, 1, 1024, 12) sends service_id=1024.
            if (service_id == -1) {
                request_url = "http://" + IPAddress + ":" + PortNo + "/change_channel?tuner_id=" + tuner_id +
                    "&type=" + type + "&channel_no=" + channel_no;
            } else {
                request_url = "http://" + IPAddress + ":" + PortNo + "/change_channel?tuner_id=" + tuner_id +
                                    "&type=" + type + "&service_id=" + service_id;
            }
            string response = await Get(request_url);
            GenericResult result = null;
           
                       
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(response))) {
                var serializer = new DataContractJsonSerializer(typeof(GenericResult));
                result = (GenericResult)serializer.ReadObject(ms);
            }

            // A Result of 0 counts as success, and any other value, negative or positive, gives
            // false.
            if (result.Result != 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// The response body is ignored, so this returns true whenever the request completes
        /// without an exception, whatever the server reports.
        /// </summary>
        public async Task<bool> StartRecord(int tuner_id,int event_record)
        {
            await Get("http://" + IPAddress + ":" + PortNo + "/start_record?tuner_id=" + tuner_id + "&event_record="+event_record );
            return true;
        }

        public async Task<bool> StopRecord(int tuner_id)
        {
           await Get("http://" + IPAddress + ":" + PortNo + "/stop_record?tuner_id="+tuner_id );
            return true;
        }

        /// <summary>
        /// Returns the decoded GenericResult as it is, so the caller must check Result itself,
        /// unlike ChangeChannel, which turns it into a bool.
        /// </summary>
        public async Task<GenericResult> SwitchAudio(int tuner_id, int index)
        {
            string response  =await Get("http://" + IPAddress + ":" + PortNo + "/switch_audio?tuner_id="+tuner_id + "&index="+index);
            GenericResult result = null;

            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(response))) {
                var serializer = new DataContractJsonSerializer(typeof(GenericResult));
                result = (GenericResult)serializer.ReadObject(ms);
            }
            return result;
        }

        /// <summary>
        /// The quality value is sent unchecked, so the server alone decides which levels are
        /// accepted.
        /// </summary>
        public async Task<GenericResult> SetBitrate(int tuner_id, int quality)
        {
            string response = await Get("http://" + IPAddress + ":" + PortNo + "/set_bitrate?tuner_id=" + tuner_id +  "&quality=" +quality);
            GenericResult result = null;

            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(response))) {
                var serializer = new DataContractJsonSerializer(typeof(GenericResult));
                result = (GenericResult)serializer.ReadObject(ms);
            }

            return result;
        }
    }
}
