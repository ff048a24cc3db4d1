// GameSparks stand-in (client replacement): GameSparks.Api.GSHelper, written from its caller in src
// (ServiceHelper.UploadFile). The returned request, once its answer arrives, posts the file to the
// upload URL it got, as a multipart form with the part "file".
using System;
using System.Net.Http;
using GameSparks.Api.Requests;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.Api
{
    public static class GSHelper
    {
        public static GetUploadUrlRequest GetUploadUrlRequestAndUploadFile(byte[] fileData, string fileName)
        {
            return new UploadingRequest(fileData, fileName);
        }

        private sealed class UploadingRequest : GetUploadUrlRequest
        {
            private readonly byte[] fileData;
            private readonly string fileName;

            public UploadingRequest(byte[] fileData, string fileName)
            {
                this.fileData = fileData;
                this.fileName = fileName;
            }

            protected override GSTypedResponse BuildResponse(GSObject response)
            {
                var typed = (Responses.GetUploadUrlResponse)base.BuildResponse(response);
                if (!typed.HasErrors && !string.IsNullOrEmpty(typed.Url))
                {
                    Post(typed.Url);
                }
                return typed;
            }

            private async void Post(string url)
            {
                try
                {
                    using (var client = new HttpClient())
                    using (var form = new MultipartFormDataContent())
                    {
                        form.Add(new ByteArrayContent(fileData), "file", System.IO.Path.GetFileName(fileName));
                        HttpResponseMessage answer = await client.PostAsync(url, form).ConfigureAwait(false);
                        answer.EnsureSuccessStatusCode();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("GSHelper: upload of " + fileName + " failed: " + e.Message);
                }
            }
        }
    }
}
