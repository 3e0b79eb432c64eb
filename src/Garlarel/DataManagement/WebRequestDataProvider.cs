/*
 * Fetches resources over HTTP with UnityWebRequest and awaits each request in place. ExistsAsync
 * and GetSizeAsync send HEAD requests and read the Content-Length header, and GetStreamAsync
 * downloads the whole body into memory. The settings passed to the constructor decide whether each
 * step is logged.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Garlarel.Utils.Extensions;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace Garlarel.DataManagement
{
    public class WebRequestDataProvider : IDataProvider
    {
        private readonly Settings _settings;

        public WebRequestDataProvider(Settings settings)
        {
            _settings = settings;
        }


        public async Task<bool> ExistsAsync(string uri)
        {
            using (var request = UnityWebRequest.Head(uri))
            {
                if (_settings.ShowDownloadLog)
                {
                    Debug.Log($"Checking {uri}.");
                }

                await request.SendWebRequest();

                // Any status code below 400 counts as found; Content-Length is read only for the
                // log message.
                if (request.responseCode < 400)
                {
                    var sizeString = request.GetResponseHeader("Content-Length");

                    if (_settings.ShowDownloadLog)
                    {
                        if (sizeString != null && long.TryParse(sizeString, out long size))
                        {
                            Debug.Log($"{uri} found. Size: {size}.");
                        }
                        else
                        {
                            Debug.Log(uri + " found.");
                        }
                    }

                    return true;
                }

                if (_settings.ShowDownloadLog)
                {
                    Debug.Log(uri + " not found.");
                }

                return false;
            }
        }

        public async Task<long> GetSizeAsync(string uri)
        {
            using (var request = UnityWebRequest.Head(uri))
            {
                await request.SendWebRequest();

                string sizeString = request.GetResponseHeader("Content-Length");

                // A failed request, or a missing or unparsable Content-Length, ends in a
                // NetworkException that carries the request error text.
                if (!request.isHttpError && !request.isNetworkError && sizeString != null && long.TryParse(sizeString, out long size))
                {
                    return size;
                }

                throw new NetworkException($"Request error \"{request.error}\" on url: \"{uri}\".");
            }
        }

        public async Task<Stream> GetStreamAsync(string uri)
        {
            using (var request = UnityWebRequest.Get(uri))
            {
                var startTime = DateTime.Now;
                if (_settings.ShowDownloadLog)
                {
                    Debug.Log($"Requesting {uri}.");
                }

                await request.SendWebRequest();

                // HTTP and network errors skip this branch and throw NetworkException, which the
                // storage's loaders catch and replace with a fallback.
                if (!request.isHttpError && !request.isNetworkError)
                {
                    if (_settings.ShowDownloadLog)
                    {
                        Debug.Log($"Got {uri} in {DateTime.Now - startTime}. Size: {request.downloadHandler.data.Length}.");
                    }

                    // The downloaded byte array is returned in a MemoryStream, so the caller reads
                    // the body from memory after the request is disposed.
                    return new MemoryStream(request.downloadHandler.data);
                }

                throw new NetworkException($"Request error \"{request.error}\" on url: \"{uri}\".");
            }
        }

    }
}
