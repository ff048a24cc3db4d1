// Engine stand-in: UnityEngine.WWWForm, written from its callers in src.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Form data to post: text fields, and file parts. Without file parts it encodes as
    /// application/x-www-form-urlencoded, with them as multipart/form-data.
    /// </summary>
    public class WWWForm
    {
        private sealed class Part
        {
            public string field;
            public byte[] value;
            public string fileName;
            public string mimeType;
        }

        private readonly List<Part> parts = new List<Part>();
        private readonly string boundary = "StandInFormBoundary" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value)
        {
            parts.Add(new Part { field = fieldName, value = Encoding.UTF8.GetBytes(value ?? string.Empty) });
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            parts.Add(new Part
            {
                field = fieldName,
                value = contents ?? new byte[0],
                fileName = fileName ?? "file.dat",
                mimeType = mimeType ?? "application/octet-stream"
            });
        }

        private bool IsMultipart
        {
            get { return parts.Exists(p => p.fileName != null); }
        }

        /// <summary>The header the encoded data needs (Content-Type).</summary>
        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string>
                {
                    ["Content-Type"] = IsMultipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded"
                };
            }
        }

        /// <summary>The encoded form.</summary>
        public byte[] data
        {
            get
            {
                var output = new MemoryStream();
                if (!IsMultipart)
                {
                    var text = new StringBuilder();
                    foreach (Part p in parts)
                    {
                        if (text.Length > 0)
                        {
                            text.Append('&');
                        }
                        text.Append(Uri.EscapeDataString(p.field)).Append('=').Append(Uri.EscapeDataString(Encoding.UTF8.GetString(p.value)));
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(text.ToString());
                    output.Write(bytes, 0, bytes.Length);
                    return output.ToArray();
                }
                foreach (Part p in parts)
                {
                    var head = new StringBuilder();
                    head.Append("--").Append(boundary).Append("\r\n");
                    head.Append("Content-Disposition: form-data; name=\"").Append(p.field).Append('"');
                    if (p.fileName != null)
                    {
                        head.Append("; filename=\"").Append(p.fileName).Append('"');
                    }
                    head.Append("\r\n");
                    head.Append("Content-Type: ").Append(p.mimeType ?? "text/plain; charset=\"utf-8\"").Append("\r\n\r\n");
                    Write(output, head.ToString());
                    output.Write(p.value, 0, p.value.Length);
                    Write(output, "\r\n");
                }
                Write(output, "--" + boundary + "--\r\n");
                return output.ToArray();
            }
        }

        /// <summary>The file parts, by file name, for transfers to a file:// folder.</summary>
        internal List<KeyValuePair<string, byte[]>> Files
        {
            get
            {
                var files = new List<KeyValuePair<string, byte[]>>();
                foreach (Part p in parts)
                {
                    if (p.fileName != null)
                    {
                        files.Add(new KeyValuePair<string, byte[]>(p.fileName, p.value));
                    }
                }
                return files;
            }
        }

        private static void Write(Stream output, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            output.Write(bytes, 0, bytes.Length);
        }
    }
}
