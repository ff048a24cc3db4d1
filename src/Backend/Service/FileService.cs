/*
 * Static helpers for text files on local paths, a multipart POST upload of ghost bytes, and a
 * blocking GET download into memory. Both network paths install ValidateCertificate as the
 * process-wide ServicePointManager callback before requesting, so it also applies to later
 * requests made through that manager. The file and upload helpers log errors and rethrow them.
 * Download logs and swallows errors without calling its callback. AsyncRequestState and GhostData
 * are plain data holders.
 */
namespace Backend.Service {
	using System;
	using System.IO;
	using System.Text;
	using System.Net;
	using System.Net.Security;
	using System.Security.Cryptography.X509Certificates;



	#region Classes

	class FileService {
		private const int BUFFER_SIZE = 1024;

		public static void WriteTextFile(string fileName, string text) {
			try {
				// The parent directory is created first, so writing to a new folder does not fail.
				EnsurePathExists(fileName);
				File.WriteAllText(fileName, text);
				UnityEngine.Debug.Log("File " + fileName + " has been written");
			} catch (Exception e) {
				UnityEngine.Debug.LogException(e);
				throw e;
			}
		}


		public static string ReadTextFile(string fileName) {
			// A missing file raises a generic Exception naming the path before any read is
			// attempted.
			if (!File.Exists(fileName)) {
				throw new Exception("No such file (" + fileName + ")");
			}
			try {
				return File.ReadAllText(fileName);
			} catch (Exception e) {
				UnityEngine.Debug.LogException(e);
				throw e;
			}
		}

		public static bool FileExists(string fileName) {
			return File.Exists(fileName);
		}

		public static void EnsurePathExists(string filename) {
			// The path must contain '/'; without one LastIndexOf returns -1 and Substring throws.
			string path = filename.Substring(0, filename.LastIndexOf('/'));
			if (!Directory.Exists(path)) {
				Directory.CreateDirectory(path);
			}
			// The second check turns a directory that still does not exist into an exception
			// naming the path.
			if (!Directory.Exists(path)) {
				throw new Exception("Unable to mkdir " + path);
			}
		}


		/// <summary>
		/// Special part of the upload ghost that handles certificate validation.
		/// </summary>
		public static void UploadGhost(string url, string fileName, byte[] data, System.Action<string> callback) {
			try {
				UnityEngine.Debug.Log("Uploading data to: "+url);

				ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateCertificate);

				HttpWebRequest request = WebRequest.Create(new Uri(url)) as HttpWebRequest;
				// create our boundary key for the request per w3 
				// https://www.w3.org/TR/html401/interact/forms.html#h-17.13.4.2
				var requestBoundry = new byte[40];
				if (request != null)
				{
					// Each boundary byte is an ASCII letter or digit: Range(48, 110) gives 48–109,
					// values above 57 shift by 7 into 65–116, and those above 90 shift by a
					// further 6 into 97–122. For example, 60 becomes 67 ('C'), and 85 becomes 92
					// and then 98 ('b').
					for (int i = 0; i < requestBoundry.Length; i++)
					{
						int keyIn = UnityEngine.Random.Range(48, 110);
						if(keyIn > 57)
							keyIn = keyIn + 7;
						if(keyIn > 90)
							keyIn = keyIn + 6;
						requestBoundry[i] = (byte)keyIn;
					}
					
					request.KeepAlive = false;
					request.Method = "POST";
					request.Timeout = Defines.connectionTimeout * 1000;
					request.ContentType = "application/octet-stream";
					request.ContentType = String.Concat("multipart/form-data; boundary=\"", Encoding.ASCII.GetString(requestBoundry), "\"");
					request.Headers.Add("assetType", "ghost");
					// The server receives the bare file name without directories, both in this
					// header and in the part's Content-Disposition.
					request.Headers.Add("filename", StripFilename(fileName));

					request.AuthenticationLevel = AuthenticationLevel.None;
				
				}

				// write a new request stream on the fly
				using (var rs = request.GetRequestStream())
				{
					UnityEngine.Debug.Log("Got request stream, trying to write");
					// The bytes go in one file part, between the boundary lines the content type
					// declares.
					string boundary = Encoding.ASCII.GetString(requestBoundry);
					byte[] partStart = Encoding.ASCII.GetBytes("--" + boundary + "\r\n" +
						"Content-Disposition: form-data; name=\"file\"; filename=\"" + StripFilename(fileName) + "\"\r\n" +
						"Content-Type: application/octet-stream\r\n\r\n");
					// The closing delimiter ends with "--" to mark the end of the body; the
					// leading CRLF separates the raw data from it.
					byte[] partEnd = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
					rs.Write(partStart, 0, partStart.Length);
					rs.Write(data, 0, data.Length);
					rs.Write(partEnd, 0, partEnd.Length);
				}

				// read the response
				using (var response = request.GetResponse())
				{
					using (var stream = request.GetResponse().GetResponseStream()) 
					{
						using (var sr = new StreamReader(stream)) 
						{
							var res = sr.ReadToEnd();
							UnityEngine.Debug.Log("Upload repsonse: " + res);
							callback(res);
						}
					}
				}
			} catch (Exception e) {
				if(e is WebException)
				{
					throw e as WebException;
				}
				throw e;
			}
		}



		/// <summary>
		/// Blocks the calling thread until the whole body has been read.
		/// </summary>
		public static void Download(string id, string url, System.Action<string, byte[]> callback) {
			try {

				ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateCertificate);

				WebRequest request = WebRequest.Create(url);
				if (request != null)
				{
					request.Method = "GET";
					request.Timeout = Defines.connectionTimeout * 1000;
				}


				using (MemoryStream outputStream = new MemoryStream()) {
					using (WebResponse response = request.GetResponse()) {
						using (Stream stream = response.GetResponseStream()) {
							byte[] bytes = new byte[BUFFER_SIZE];
							int offset = 0;
							int read = 0;
							// Reads in BUFFER_SIZE chunks until Read returns 0. A 2500-byte body
							// typically arrives as 1024, 1024 and 452 bytes, followed by a final
							// 0.
							do {
								read = stream.Read(bytes, 0, BUFFER_SIZE);
								outputStream.Write(bytes, 0, read);
								offset += read;
							} while(read > 0);

							callback(id, outputStream.ToArray());
						}
					}
				}


			} catch (Exception e) {
				// Failures are only logged; the callback is not invoked, so callers get no result
				// for this id.
				UnityEngine.Debug.Log("Downloading failed: "+e.Message);
			}
		}


		private static void DownloadAsync(string id, string url, System.Action<string, byte[]> callback) {
			try {

				ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateCertificate);

				WebRequest request = WebRequest.Create(url);
				if(request != null) {
					request.Method = "GET";
					request.Timeout = Defines.connectionTimeout * 1000;
				}


			} catch (Exception e) {
				UnityEngine.Debug.Log("Downloading failed: "+e.Message);
			}
		}



		private static void HandleDownloadResponse(HttpWebResponse response) {
		}


		private static void DownloadCallback(IAsyncResult ar) {
		}

	
		/// <summary>
		/// Returns the text after the last '/', e.g. "ghosts/run1.bin" gives "run1.bin". A name
		/// without '/' is returned whole, and null or empty gives null.
		/// </summary>
		public static string StripFilename(string filename) {
			if (!String.IsNullOrEmpty(filename)) {
				string[] pathContents = filename.Split('/');
				return pathContents[pathContents.Length-1];
			}
			return null;
		}

		// validate server certs when connecting with POST, tolerating unknown revocation status
		public static bool ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
            bool result = true;

            // Any error other than chain errors, or a missing chain, rejects the certificate.
            // Otherwise every chain status must be NoError or RevocationStatusUnknown. For
            // example, a chain whose only problem is RevocationStatusUnknown passes, while one
            // with UntrustedRoot fails.
            if (sslPolicyErrors != SslPolicyErrors.None) {
                if ((sslPolicyErrors & ~SslPolicyErrors.RemoteCertificateChainErrors) != SslPolicyErrors.None || chain == null) {
                    return false;
                }
                // Ignore only chain errors of the type RevokationStatusUnknown
                for (int index = 0; index < chain.ChainStatus.Length; index++) {
                    X509ChainStatusFlags status = chain.ChainStatus[index].Status;
                    if (status != X509ChainStatusFlags.NoError && status != X509ChainStatusFlags.RevocationStatusUnknown) {
                        result = false;
					}
				}
            }
			
			return result;
		}

	}


	public class AsyncRequestState
	{
		//Bytes used in Read operation
		private const int bufferSize = 1024;

		//Contains the data read from the server
		public StringBuilder requestData;

		//The buffer containing the bytes
		public byte[] bufferRead;

	}

	class GhostData {
		string url;
		object data;
	}

	#endregion // Classes


}
