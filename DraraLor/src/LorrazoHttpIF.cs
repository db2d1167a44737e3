/*
 * Talks to a record server over HTTP at the host and port held in IPAddress and PortNo, so both
 * must be set before any call because every URL is built from them. GetRecordInfo fetches one
 * record's JSON through Get and deserializes it into RecordResult, while UpdateRecordInfo sends a
 * record id and playback position as query parameters and returns the raw reply body.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Windows;
using System.Web;
using System.Threading.Tasks;
using System.Net.Http;
using System.Runtime.Serialization.Json;



namespace DraraLor
{
    public class LorrazoHttpIF
    {
        public string IPAddress { get; set; }
        public int PortNo { get; set; }

        /// <summary>
        /// Downloads the body at the given URL and decodes it as UTF-8; a new HttpClient is created
        /// per call and disposed together with the stream and reader.
        /// </summary>
        async Task<string> Get(string request)
        {
            string webData = "";

            using (var hc = new HttpClient())
            using (var stream = await hc.GetStreamAsync(request))
            using (var reader = new StreamReader(stream, Encoding.GetEncoding("UTF-8")))
            {
                webData = reader.ReadToEnd();
                reader.Close();
            }
            return webData;
        }

        private string Post(string request, string post_data)
        {
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");
            // ContentLength below uses this byte count rather than the string length, so a
            // character such as "あ" counts as 3 bytes and multibyte text is framed correctly.
            byte[] postDataBytes = System.Text.Encoding.UTF8.GetBytes(post_data);

            HttpWebRequest req =
                (HttpWebRequest)WebRequest.Create(request);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            req.ContentLength = postDataBytes.Length;

            // Runs synchronously: the request body is written and closed before the response is
            // requested.
            Stream reqStream = req.GetRequestStream();
            reqStream.Write(postDataBytes, 0, postDataBytes.Length);
            reqStream.Close();

            //POST送信結果をレスポンスとして受信
            WebResponse res = req.GetResponse();
            Stream resStream = res.GetResponseStream();
            StreamReader sr = new StreamReader(resStream, enc);
            string response = sr.ReadToEnd();
            sr.Close();
            return response;
        }


        public async Task<RecordResult> GetRecordInfo(int record_id)
        {
            RecordResult result = null;

            string response = await Get("http://" + IPAddress + ":" + PortNo + "/get_record_info?index=" + record_id );
            // The reply must be JSON matching RecordResult's data contract; the text is turned
            // back into UTF-8 bytes because the serializer reads from a stream.
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(response)))
            {
                DataContractJsonSerializer dcjs = new DataContractJsonSerializer(typeof(RecordResult));
                result = (RecordResult)dcjs.ReadObject(ms);
            }

            return result;
        }



        public async Task<string> UpdateRecordInfo(int record_id, int last_pos)
        {
            return await Get("http://" + IPAddress + ":" + PortNo + "/update_record_play?record_id=" + record_id +
                                                                                    "&last_pos=" + last_pos);
        }
    }
}
