// Stand-in for the tuner device: its HTTP API (shared/api.md) and its search answer, for the
// three programs to talk to on this machine. It holds the device's state, read from a data file
// at start, answers every path from that state and changes it as the call asks. It has no tuner:
// a scan walks the services that the data file puts on air, and live and recording only move a
// tuner's state.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;

namespace DeviceStub
{
	public class Service
	{
		public int Type { get; set; }
		public int ServiceID { get; set; }
		public string ChannelNo { get; set; }
		public int RemokonNo { get; set; }
		public int Frequency { get; set; }
		public string ServiceName { get; set; }
		public double SignalLevel { get; set; }
		public int SignalPower { get; set; }
		public int EventID { get; set; }
		public string Title { get; set; }
		public string Detail { get; set; }
	}

	public class Channel
	{
		public int Type { get; set; }
		public int ServiceID { get; set; }
		public string ChannelNo { get; set; }
		public string ServiceName { get; set; }
		public int RemokonNo { get; set; }
		public int View { get; set; }
		public int Keyword { get; set; }
		public double MaxSignalLevel { get; set; }
	}

	public class Tuner
	{
		public int DoRecord { get; set; }
		public int DoLive { get; set; }
		public int DoEpg { get; set; }
		public int Type { get; set; }
		public int ServiceID { get; set; }
	}

	public class Recording
	{
		public int Id { get; set; }
		public string FileName { get; set; }
		public string FilePath { get; set; }
		public string Title { get; set; }
		public int LastPos { get; set; }
	}

	public class Hdd
	{
		public int Id { get; set; }
		public string HddId { get; set; }
		public string Path { get; set; }
		public int AutoDelete { get; set; }
	}

	public class KeywordEntry
	{
		public int KeywordID { get; set; }
		public string Keyword { get; set; }
		public int Priority { get; set; }
		public int OnlyOne { get; set; }
	}

	/// <summary>
	/// Everything the device knows; the data file is this object as JSON.
	/// </summary>
	public class DeviceState
	{
		public string DeviceName { get; set; }
		public string MacAddress { get; set; }
		public List<Service> Services { get; set; } = new List<Service>();
		public List<Channel> Channels { get; set; } = new List<Channel>();
		public List<Tuner> Tuners { get; set; } = new List<Tuner>();
		public List<Recording> Recordings { get; set; } = new List<Recording>();
		public List<Hdd> Hdds { get; set; } = new List<Hdd>();
		public int CurrentHddId { get; set; }
		public Dictionary<string, string> Env { get; set; } = new Dictionary<string, string>();
		public string BcasNo { get; set; }
		public List<KeywordEntry> Keywords { get; set; } = new List<KeywordEntry>();
		public int MaintenanceMode { get; set; }
	}

	public class Device
	{
		private readonly JavaScriptSerializer json = new JavaScriptSerializer();
		private readonly DeviceState state;
		private HttpListener listener;
		private UdpClient search;

		// The running channel scan: its band, how far it has walked and what it has found.
		private int scanType;
		private int scanIndex = -1;
		private readonly List<Service> scanFound = new List<Service>();
		// The frequency a manual scan is tuned to, or -1.
		private int manualType;
		private int manualFrequency = -1;

		public Device(string dataFile)
		{
			this.state = this.json.Deserialize<DeviceState>(File.ReadAllText(dataFile, Encoding.UTF8));
		}

		/// <summary>
		/// Serves HTTP on 127.0.0.1:httpPort and, when searchPort is not 0, the search answer on
		/// 127.0.0.1:searchPort.
		/// </summary>
		public void Start(int httpPort, int searchPort)
		{
			this.listener = new HttpListener();
			this.listener.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
			this.listener.Start();
			new Thread(() => this.Serve(httpPort)) { IsBackground = true }.Start();
			if (searchPort != 0)
			{
				this.search = new UdpClient(new IPEndPoint(IPAddress.Loopback, searchPort));
				new Thread(() => this.AnswerSearch(httpPort)) { IsBackground = true }.Start();
			}
		}

		public void Stop()
		{
			this.listener.Close();
			if (this.search != null)
			{
				this.search.Close();
			}
		}

		private void AnswerSearch(int httpPort)
		{
			while (true)
			{
				IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
				byte[] request;
				try
				{
					request = this.search.Receive(ref sender);
				}
				catch (Exception)
				{
					return;
				}
				if (Encoding.UTF8.GetString(request) != "SEARCH")
				{
					continue;
				}
				byte[] answer = Encoding.UTF8.GetBytes(this.state.DeviceName + "\t" + httpPort + "\t" + this.state.MacAddress);
				this.search.Send(answer, answer.Length, sender);
			}
		}

		private void Serve(int httpPort)
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = this.listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				int status = 200;
				string body;
				string contentType = "application/json";
				try
				{
					NameValueCollection query = context.Request.QueryString;
					if (context.Request.HttpMethod == "POST")
					{
						using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
						{
							query = HttpUtility.ParseQueryString(reader.ReadToEnd(), Encoding.UTF8);
						}
					}
					string path = context.Request.Url.AbsolutePath.TrimStart('/');
					lock (this.state)
					{
						if (path.EndsWith(".html"))
						{
							contentType = "text/html; charset=utf-8";
							body = this.Page(path);
						}
						else
						{
							object answer = this.Answer(path, query);
							body = answer == null ? null : this.json.Serialize(answer);
						}
					}
					if (body == null)
					{
						status = 404;
						body = "";
					}
				}
				catch (Exception e) when (e is FormatException || e is ArgumentNullException)
				{
					status = 400;
					body = "";
				}
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				context.Response.StatusCode = status;
				context.Response.ContentType = contentType;
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}

		private static object Result(int result)
		{
			return new { Result = result };
		}

		private Service OnAir(int type, int serviceId)
		{
			return this.state.Services.FirstOrDefault(s => s.Type == type && s.ServiceID == serviceId);
		}

		private Tuner TunerAt(NameValueCollection query)
		{
			int id = int.Parse(query["tuner_id"]);
			return id >= 0 && id < this.state.Tuners.Count ? this.state.Tuners[id] : null;
		}

		private int NextId<T>(List<T> list, Func<T, int> id)
		{
			return list.Count == 0 ? 1 : list.Max(id) + 1;
		}

		/// <summary>
		/// The answer of one API path, or null for an unknown path or record (HTTP 404).
		/// </summary>
		private object Answer(string path, NameValueCollection q)
		{
			Func<string, int> Int = key => int.Parse(q[key]);
			Tuner tuner;
			Channel channel;
			Hdd hdd;
			switch (path)
			{
				case "get_record_info":
					Recording recording = this.state.Recordings.FirstOrDefault(r => r.Id == Int("index"));
					if (recording == null)
					{
						return null;
					}
					return new { Result = 0, recording.FileName, recording.FilePath, recording.Title, recording.LastPos };
				case "update_record_play":
					recording = this.state.Recordings.FirstOrDefault(r => r.Id == Int("record_id"));
					if (recording == null)
					{
						return Result(-1);
					}
					recording.LastPos = Int("last_pos");
					return Result(0);
				case "get_device_status":
					return new
					{
						Result = this.state.Channels.Count == 0 ? 2 : 0,
						Tuner = this.state.Tuners.Select(t =>
						{
							Service service = this.OnAir(t.Type, t.ServiceID);
							return new
							{
								t.DoRecord, t.DoLive, t.DoEpg, t.Type, t.ServiceID,
								ServiceName = service == null ? "" : service.ServiceName,
								Title = service == null ? "" : service.Title
							};
						}).ToList()
					};
				case "set_maintenance_mode":
					this.state.MaintenanceMode = Int("mode");
					return Result(0);
				case "start_scan":
					this.scanType = Int("type");
					this.scanIndex = 0;
					this.scanFound.Clear();
					return Result(0);
				case "stop_scan":
					this.scanIndex = -1;
					return Result(0);
				case "start_manual_scan":
					this.manualType = Int("type");
					this.manualFrequency = Int("freq");
					return Result(0);
				case "stop_manual_scan":
					this.manualFrequency = -1;
					return Result(0);
				case "get_scan_status":
					return this.ScanStatus();
				case "get_channels":
					bool all = q["all"] == "1";
					return new { Channel = this.state.Channels.Where(c => c.Type == Int("type") && (all || c.View != 0)).ToList() };
				case "update_channel":
					channel = this.state.Channels.FirstOrDefault(c => c.Type == Int("type") && c.ServiceID == Int("service_id"));
					if (channel == null)
					{
						return Result(-1);
					}
					channel.RemokonNo = Int("remokon_no");
					channel.View = Int("view");
					channel.Keyword = Int("keyword");
					return Result(0);
				case "get_keywords":
					return new { Keyword = this.state.Keywords };
				case "add_keyword":
					if (string.IsNullOrEmpty(q["keyword"]))
					{
						return Result(-1);
					}
					var keyword = new KeywordEntry { KeywordID = this.NextId(this.state.Keywords, k => k.KeywordID), Keyword = q["keyword"], Priority = Int("priority"), OnlyOne = Int("only_one") };
					this.state.Keywords.Add(keyword);
					return Result(keyword.KeywordID);
				case "remove_keyword":
					return Result(this.state.Keywords.RemoveAll(k => k.KeywordID == Int("keyword_id")) == 1 ? 0 : -1);
				case "start_local_live":
				case "start_remote_live":
					// A channel of -1 (none known to the menu yet) is the first one shown.
					tuner = this.TunerAt(q);
					channel = Int("service_id") == -1
						? this.state.Channels.FirstOrDefault(c => c.View != 0)
						: this.state.Channels.FirstOrDefault(c => c.Type == Int("type") && c.ServiceID == Int("service_id"));
					if (tuner == null || channel == null)
					{
						return Result(-1);
					}
					tuner.DoLive = 1;
					tuner.Type = channel.Type;
					tuner.ServiceID = channel.ServiceID;
					return Result(0);
				case "stop_local_live":
				case "stop_remote_live":
					tuner = this.TunerAt(q);
					if (tuner == null)
					{
						return Result(-1);
					}
					tuner.DoLive = 0;
					return Result(0);
				case "set_env_value":
					if (q["key"] == null || !this.state.Env.ContainsKey(q["key"]))
					{
						return Result(-1);
					}
					this.state.Env[q["key"]] = q["value"] ?? "";
					return Result(0);
				case "get_env_value":
					string value;
					if (q["key"] == null || !this.state.Env.TryGetValue(q["key"], out value))
					{
						return new { Result = -1, Value = "" };
					}
					return new { Result = 0, Value = value };
				case "get_bcas_no":
					return new { Result = 0, this.state.BcasNo };
				case "get_hdd":
					return new { Result = 0, this.state.CurrentHddId, Hdd = this.state.Hdds };
				case "add_hdd":
				case "import_hdd":
					if (string.IsNullOrEmpty(q["hdd_id"]) || string.IsNullOrEmpty(q["path"]) || (path == "import_hdd" && !Directory.Exists(q["path"])))
					{
						return Result(-1);
					}
					hdd = new Hdd { Id = this.NextId(this.state.Hdds, h => h.Id), HddId = q["hdd_id"], Path = q["path"], AutoDelete = Int("auto_delete") };
					this.state.Hdds.Add(hdd);
					return Result(hdd.Id);
				case "update_hdd":
					hdd = this.state.Hdds.FirstOrDefault(h => h.Id == Int("id"));
					if (hdd == null)
					{
						return Result(-1);
					}
					hdd.HddId = q["hdd_id"];
					hdd.AutoDelete = Int("auto_delete");
					return Result(0);
				case "remove_hdd":
					return Result(this.state.Hdds.RemoveAll(h => h.Id == Int("id")) == 1 ? 0 : -1);
				case "select_hdd":
					if (!this.state.Hdds.Any(h => h.Id == Int("id")))
					{
						return Result(-1);
					}
					this.state.CurrentHddId = Int("id");
					return Result(0);
				case "get_curr_event":
					return new
					{
						Event = this.state.Services.Where(s => s.Type == Int("type"))
							.Select(s => new { s.Type, s.ServiceID, s.EventID, s.ServiceName, s.Title }).ToList()
					};
				case "get_event_info":
					Service onAir = this.OnAir(Int("type"), Int("service_id"));
					if (onAir == null || onAir.EventID != Int("event_id"))
					{
						return new { };
					}
					return new { Event = new[] { new { onAir.Type, onAir.ServiceID, onAir.EventID, onAir.Title, onAir.Detail } } };
				case "change_channel":
					tuner = this.TunerAt(q);
					channel = q["service_id"] == null || Int("service_id") == -1
						? this.state.Channels.FirstOrDefault(c => c.Type == Int("type") && c.RemokonNo == Int("channel_no"))
						: this.state.Channels.FirstOrDefault(c => c.Type == Int("type") && c.ServiceID == Int("service_id"));
					if (tuner == null || channel == null)
					{
						return Result(-1);
					}
					tuner.Type = channel.Type;
					tuner.ServiceID = channel.ServiceID;
					return Result(0);
				case "start_record":
					tuner = this.TunerAt(q);
					if (tuner == null)
					{
						return Result(-1);
					}
					tuner.DoRecord = 1;
					Service programme = this.OnAir(tuner.Type, tuner.ServiceID);
					Hdd folder = this.state.Hdds.FirstOrDefault(h => h.Id == this.state.CurrentHddId);
					int id = this.NextId(this.state.Recordings, r => r.Id);
					this.state.Recordings.Add(new Recording
					{
						Id = id,
						FileName = "rec" + id + ".ts",
						FilePath = folder == null ? "" : folder.Path,
						Title = programme == null ? "" : programme.Title,
						LastPos = -1
					});
					return Result(0);
				case "stop_record":
					tuner = this.TunerAt(q);
					if (tuner == null)
					{
						return Result(-1);
					}
					tuner.DoRecord = 0;
					return Result(0);
				case "switch_audio":
				case "set_bitrate":
					return Result(this.TunerAt(q) == null ? -1 : 0);
			}
			return null;
		}

		/// <summary>
		/// A channel scan walks one more service of its band on each call and ends, storing what
		/// it found as the band's channels; a manual scan reports the signal of its frequency.
		/// </summary>
		private object ScanStatus()
		{
			if (this.scanIndex >= 0)
			{
				List<Service> band = this.state.Services.Where(s => s.Type == this.scanType).ToList();
				if (this.scanIndex < band.Count)
				{
					this.scanFound.Add(band[this.scanIndex]);
				}
				this.scanIndex++;
				bool done = this.scanIndex >= band.Count;
				int progress = done ? 100 : this.scanIndex * 100 / band.Count;
				if (done)
				{
					this.scanIndex = -1;
					this.state.Channels.RemoveAll(c => c.Type == this.scanType);
					this.state.Channels.AddRange(this.scanFound.Select(s => new Channel
					{
						Type = s.Type, ServiceID = s.ServiceID, ChannelNo = s.ChannelNo, ServiceName = s.ServiceName,
						RemokonNo = s.RemokonNo, View = 1, Keyword = 0, MaxSignalLevel = s.SignalLevel
					}));
				}
				return new
				{
					Result = done ? 0 : 1,
					Progress = progress,
					SignalLevel = 0.0, SignalPower = 0, SignalLock = 0,
					Channel = this.scanFound.Select(s => new
					{
						s.ChannelNo, s.Frequency, s.ServiceID, s.ServiceName,
						MaxSignalLevel = s.SignalLevel, MaxSignalPower = s.SignalPower
					}).ToList()
				};
			}
			if (this.manualFrequency >= 0)
			{
				Service tuned = this.state.Services.FirstOrDefault(s => s.Type == this.manualType && s.Frequency == this.manualFrequency);
				return new
				{
					Result = 1, Progress = 0,
					SignalLevel = tuned == null ? 0.0 : tuned.SignalLevel,
					SignalPower = tuned == null ? -100 : tuned.SignalPower,
					SignalLock = tuned == null ? 0 : 1
				};
			}
			return new { Result = 0, Progress = 0 };
		}

		/// <summary>
		/// The pages the menu opens in a browser, or null for an unknown page.
		/// </summary>
		private string Page(string path)
		{
			var html = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>");
			Func<string, string> E = HttpUtility.HtmlEncode;
			switch (path)
			{
				case "epg.html":
					html.Append("番組表</title></head><body><h1>番組表</h1><table>\n");
					foreach (Service s in this.state.Services)
					{
						html.Append("<tr><td>" + E(s.ServiceName) + "</td><td>" + E(s.Title) + "</td><td>" + E(s.Detail) + "</td></tr>\n");
					}
					break;
				case "schedule.html":
					html.Append("予約一覧</title></head><body><h1>予約一覧</h1><table>\n");
					for (int i = 0; i < this.state.Tuners.Count; i++)
					{
						Tuner t = this.state.Tuners[i];
						Service s = this.OnAir(t.Type, t.ServiceID);
						if (t.DoRecord == 1)
						{
							html.Append("<tr><td>チューナー" + (i + 1) + "</td><td>" + E(s == null ? "" : s.ServiceName) + "</td><td>" + E(s == null ? "" : s.Title) + "</td></tr>\n");
						}
					}
					break;
				case "rokuga.html":
					html.Append("録画一覧</title></head><body><h1>録画一覧</h1><table>\n");
					foreach (Recording r in this.state.Recordings)
					{
						html.Append("<tr><td>" + r.Id + "</td><td>" + E(r.Title) + "</td><td>" + E(r.FileName) + "</td></tr>\n");
					}
					break;
				default:
					return null;
			}
			return html.Append("</table></body></html>\n").ToString();
		}
	}

	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.WriteLine("usage: DeviceStub.exe HTTPPORT DATAFILE [SEARCHPORT]");
				return 1;
			}
			var device = new Device(args[1]);
			device.Start(int.Parse(args[0]), args.Length > 2 ? int.Parse(args[2]) : 0);
			Console.WriteLine("device stand-in on http://127.0.0.1:" + args[0] + "/");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
