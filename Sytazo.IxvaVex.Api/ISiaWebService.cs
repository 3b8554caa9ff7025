using System;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.Net.Http;
using Sytazo.Net.WebServices;

namespace Sytazo.IxvaVex.Api
{
    /// <summary>
    /// The cloud web service with the program's common headers.
    /// </summary>
    public interface ISiaWebService
    {
        string Host { get; set; }

        Task<TResponse> GetAsync<TResponse>(HttpRequest request) where TResponse : HttpResponse, new();

        Task<TResponse> PostAsync<TResponse>(HttpRequest request) where TResponse : HttpResponse, new();

        Task<TResponse> UploadFileAsync<TResponse>(string filePath, HttpRequest request, string fileKey) where TResponse : HttpResponse, new();

        Task<TResponse> UploadFileAsync<TResponse>(string filePath, HttpRequest request, IProgress<UploadProgress> uploadProgress, string fileKey)
            where TResponse : HttpResponse, new();

        Task<TResponse> UploadFileAsync<TResponse>(string filePath, UploadFileRequest uploadFileRequest, IProgress<UploadProgress> uploadProgress,
            CancellationToken cancellationToken, string fileKey) where TResponse : HttpResponse, new();

        Task<long> GetResponseContentLength(HttpRequest request);
    }
}
