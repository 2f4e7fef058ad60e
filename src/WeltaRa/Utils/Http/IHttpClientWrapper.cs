using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace WeltaRa.Utils.Http;

/// <summary>
/// Sends HTTP requests through the "proxy" client of the HttpClient factory.
/// </summary>
public interface IHttpClientWrapper
{
    HttpClient GetClient(HttpClientOptions? httpClnOptions = null);
    void SetClientOptions(HttpClient httpClient, HttpClientOptions? httpClnOptions = null);
    Task<HttpResponseMessage> GetAsync(string url, IDictionary<string, string>? headers, CancellationToken token, HttpClientOptions? httpClnOptions = null);
    Task<T?> GetFromJsonAsync<T>(string url, CancellationToken token, HttpClientOptions? httpClnOptions = null);
    Task<HttpResponseMessage> SendFormUrlEncodedDataAsync(HttpMethod httpMethod, string url, IDictionary<string, string>? data, IDictionary<string, string>? headers, CancellationToken token, HttpClientOptions? httpClnOptions = null);
    Task<HttpResponseMessage> SendMultipartFormDataAsync(HttpMethod httpMethod, string url, IDictionary<string, string>? data, IDictionary<string, string>? headers, CancellationToken token, HttpClientOptions? httpClnOptions = null);
    Task<HttpResponseMessage> SendRawDataAsync(HttpMethod httpMethod, string url, string? data, IDictionary<string, string>? headers, CancellationToken token, HttpClientOptions? httpClnOptions = null);
    Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken token, HttpClientOptions? httpClnOptions = null);
    Task<HttpResponseMessage> DeleteAsync(string url, IDictionary<string, string>? headers, CancellationToken token, HttpClientOptions? httpClnOptions = null);
    Task DownloadFileAsync(string url, string filePath, CancellationToken token, HttpClientOptions? httpClnOptions = null);
}
