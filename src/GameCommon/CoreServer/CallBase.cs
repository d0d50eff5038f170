using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json;
using Zenject;

namespace zaltanix.coreserver.calls {
// A call to the game server: POSTs its parameters, form-encoded, to the server's url + command; the JSON answer fills the call's own fields.
public class CallBase {
	private static readonly HttpClient HTTP = new HttpClient();

	[Inject]
	private CoreServerSettings _coreServerSettings;
	private Dictionary<string, string> _parameters = new Dictionary<string, string>();

	[JsonIgnore]
	public string command;

	public void AddParameter(string key, string value) {
		// A repeated key replaces its earlier value.
		_parameters[key] = value;
	}

	/// <summary>
	/// Blocks on Send, so the callback runs on the calling thread before Call returns.
	/// </summary>
	public void Call(Action<CallBase> onSuccess, Action<CallBase> onError) {
		string answer;
		try {
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, _coreServerSettings.url + command);
			request.Content = new FormUrlEncodedContent(_parameters);
			using(HttpResponseMessage response = HTTP.Send(request))
			using(StreamReader reader = new StreamReader(response.Content.ReadAsStream())) {
				answer = reader.ReadToEnd();
				if(!response.IsSuccessStatusCode) {
					onError(this);
					return;
				}
			}
		} catch(Exception e) when(e is HttpRequestException || e is OperationCanceledException) { // unreachable, or timed out
			onError(this);
			return;
		}
		try {
			// Fills the public members the answer names, e.g. {"prizeGems":4} sets prizeGems;
			// members it leaves out keep their values.
			JsonConvert.PopulateObject(answer, this);
		} catch(JsonException) {
			onError(this);
			return;
		}
		onSuccess(this);
	}
} }
