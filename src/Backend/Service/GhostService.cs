/*
 * Finds opponents' recorded ghost runs on the server, downloads them and turns each into a pooled
 * ghost object, and also uploads the player's own run with its metadata. Both Matchmaking
 * overloads and LoadGhost send an event whose reply goes to OnMatchmakingComplete, which fills the
 * static ghostData and asks for one download URL per ghost. When the number of URL replies equals
 * the dictionary size, StartGhostThread hands the whole dictionary to DownloadGhostThread, and
 * each finished item is turned into a ghost in OnGhostComplete. Results go through the single
 * stored onGhostsLoaded callback, so starting a new request replaces the previous caller's
 * callback. Uploads run SubmitGhost, then UploadGhost, then the UploadCompleteMessage listener,
 * which finds the model by file name and sends GHOST_SAVE.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using GameSparks.Api.Messages;
using System.IO;
using System.Collections.Generic;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using Lorviro.Recording;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Ionic.Zlib;
using GameSparks.Api.Requests;
using Backend.Model;
using Backend.Service;

namespace Backend.Service
{
	class GhostService
	{
		public delegate void MatchmakingEventHandler(MatchmakingStatus status);

		public delegate void BatchDownloadComplete();

		/// <summary>
		/// Static, so listeners subscribe without an instance; it is raised at each stage from
		/// Started to Completed or Failed.
		/// </summary>
		public static event MatchmakingEventHandler matchmakingEvent;

		/// <summary>
		/// Shared by every instance and reused between runs; StartGhostThread kills it before
		/// adding a new batch.
		/// </summary>
		private static DownloadGhostThread ghostThread;
		private Action<float> onGhostProgress;
		private Action<bool> onGhostsLoaded;
		/// <summary>
		/// Keyed by ghost id and cleared at the start of each successful matchmaking reply, so it
		/// only ever holds the current batch.
		/// </summary>
		private static Dictionary<string, GhostModel> ghostData = new Dictionary<string, GhostModel>();
		/// <summary>
		/// Counts URL replies first, then is reset in StartGhostThread and counts finished
		/// downloads.
		/// </summary>
		private static int processedGhosts = 0;

		private GhostModel ghostToUpload;
		private string lastUploadId;
		/// <summary>
		/// Keyed by the upload file name "&lt;userId&gt;_&lt;levelId&gt;.ghost", so a second submit
		/// for the same level before its upload completes overwrites the first model.
		/// </summary>
		private static Dictionary<string, GhostModel> uploadData = new Dictionary<string, GhostModel>();

		public GhostService()
		{
			// The message listener is static, so every constructed instance adds its own handler
			// and each one runs on every upload message.
			UploadCompleteMessage.Listener += OnUploadComplete;
		}

		public static void MatchmakingEvent(MatchmakingStatus status)
		{
			if (matchmakingEvent != null)
			{
				matchmakingEvent(status);
			}
		}

		public event BatchDownloadComplete onBatchDownloadComplete;

		public void OnBatchDownloadComplete()
		{
			if (onBatchDownloadComplete != null)
			{
				onBatchDownloadComplete();
			}
		}

		/// <summary>
		/// Fetches one ghost by id and reuses the matchmaking reply path, so the ghost goes through
		/// the same URL and download steps as matched ghosts.
		/// </summary>
		public void LoadGhost(string id, Action<bool> callback)
		{
			if (string.IsNullOrEmpty(id))
			{
				Debug.Log("<color=yellow>GhostService.LoadGhost</color> Got empty or null ghost id");
				callback(false);
				return;
			}
			Debug.Log("<color=yellow>GhostService.LoadGhost</color> with id: " + id);

			onGhostsLoaded = callback;

			// Career sends 0 and League sends 1; any other mode also leaves 0.
			int mode = 0;

			if ( GameManager.CurrentGameMode == GameManager.GameModes.Career)
			{
				mode = 0;
			} 
			else if (GameManager.CurrentGameMode == GameManager.GameModes.League)
			{
				mode = 1;
			}

			Dictionary<string, object> data = new Dictionary<string, object> { { "GHOST_ID", id }, { "GAME_MODE", mode } };
			ServiceHelper.SendEventData("GHOST_GET", data, OnMatchmakingComplete);
		}

		/// <summary>
		/// When the current mode loads no ghosts, or ghosts are switched off, OnComplete gets true
		/// at once and no status events are raised.
		/// </summary>
		public void Matchmaking(Action<float> OnProgress, Action<bool> OnComplete)
		{
			if (!GameMode.Current.LoadGhosts || Defines.skipGhosts)
			{
				OnComplete(true);
			}
			else
			{
				onGhostsLoaded = OnComplete;

				MatchmakingEvent(MatchmakingStatus.Started);

				Dictionary<string, object> parameters = GameMode.Current.GetMatchmakingData(new Dictionary<string, object>());

				ServiceHelper.SendEventData("GHOST_MATCH", parameters, OnMatchmakingComplete);
			}
		}

		public void Matchmaking(string arenaId, string levelId, int league, int mode, int limit, bool bossMode, Action<bool> callback)
		{
			// A ticket balance of zero or less is treated as training: the callback reports
			// success with no ghosts loaded.
			if (Services.UserService.User.GetBalance (Currency.Tickets) <= 0)
			{
				Debug.Log ("<color=yellow>GhostService.Matchmaking</color> Training mode detected, skipping ghosts");
				callback (true);
			}
			else
			{
				Debug.Log ("<color=yellow>GhostService.Matchmaking</color> for level \"" + arenaId + "/" + levelId + "\", league: " + league + ", boss mode: " + bossMode);
				DebugDraw.Log ("Matchmaking...", "GhostManager_Loading");

				onGhostsLoaded = callback;

				MatchmakingEvent (MatchmakingStatus.Started);

				
				// LEVEL_VERSION is always 0 and the bool boss flag is sent as 1 or 0.
				Dictionary<string, object> parameters = new Dictionary<string, object> { { "ARENA_SHORT_CODE", arenaId }, { "LEVEL_SHORT_CODE", levelId }, { "LEVEL_VERSION", 0 }, { "LEAGUE", league }, { "GAME_MODE", mode }, { "BOSS_MODE", bossMode ? 1 : 0 }, { "LIMIT", limit } };

				ServiceHelper.SendEventData ("GHOST_MATCH", parameters, OnMatchmakingComplete);	
			}
		}

		private void OnMatchmakingComplete(bool success, LogEventResponse response)
		{
			if (success && response.ScriptData != null)
			{
				

				List<GSData> ghosts = response.ScriptData.GetGSDataList("data");

				if (ghosts.Count > 0)
				{
					if(Defines.VerboseLogging)
					{
						Debug.Log("<color=yellow>GhostService.Matchmaking</color> was successfull, found " + ghosts.Count + " challengers");
						DebugDraw.Log("Matchmaking found " + ghosts.Count + " challengers", "GhostManager_Loading");
					}
			

					// Both resets must happen before the loop, because OnGhostURLResponse compares
					// the counter with the dictionary size to know when every URL is back.
					processedGhosts = 0;
					ghostData.Clear();

					foreach (GSData d in ghosts)
					{
						GhostModel g = new GhostModel();
						GhostModelMapper.UpdateGhostDetails(g, d);
						GhostModelMapper.UpdateCustomization(g, d.GetGSData("customization"));
						GhostModelMapper.UpdateSkills(g, d.GetGSData("skills"));

						if (Defines.VerboseLogging)
						{
							Debug.Log("<color=yellow>Ghost with id :" + g.ghostId + " has data: </color>"+ d.JSON);
						}

						// Add throws if the reply contains the same ghost id twice.
						ghostData.Add(g.ghostId, g);

						// URL requests are sent one after another without waiting, so their
						// replies can arrive in any order; only the counter tracks completion.
						GetGhostURL(g.ghostId);
					}

					MatchmakingEvent(MatchmakingStatus.GettingURLs);
				}
				else
				{
					if (Defines.VerboseLogging)
					{
						Debug.Log("<color=red>GhostService.Matchmaking</color> failed: found 0 ghosts");
						DebugDraw.Log("Matchmaking failed, no challengers found", 5f, "GhostManager_Loading");
					}
		
					onGhostsLoaded(false);
					MatchmakingEvent(MatchmakingStatus.Failed);
				}
			}
			else
			{
				if (Defines.VerboseLogging)
				{
					Debug.Log("<color=red>GhostService.Matchmaking</color> failed: response returned with error: " + response.Errors.JSON);
					DebugDraw.Log("Matchmaking failed, no response from server", 5f, "GhostManager_Loading");
				}
				onGhostsLoaded(false);
				MatchmakingEvent(MatchmakingStatus.Failed);
			}
		}

		private void GetGhostURL(string id)
		{
			GhostModel g;

			if (ghostData.TryGetValue(id, out g))
			{
				Dictionary<string, object> parameters = new Dictionary<string, object> { { "ghostId", id } };

				ServiceHelper.SendUploadRequest(g.uploadId, parameters, OnGhostURLResponse);
			}
		}

		/// <summary>
		/// A failed reply still increments the counter, so one failure cannot stall the batch; that
		/// ghost just keeps no download URL. With three ghosts and one failed reply, the count
		/// still reaches 3 and the download starts.
		/// </summary>
		private void OnGhostURLResponse(bool success, GetUploadedResponse response)
		{
			if (success)
			{
				GhostModel g;

				if (ghostData.TryGetValue(response.ScriptData.GetString("ghostId"), out g))
				{
					g.downloadURL = response.Url;
					g.binSize = (long)response.Size.Value;
				}
			}

			processedGhosts++;

			if (processedGhosts == ghostData.Count)
			{
				StartGhostThread();
			}
		}

		private void StartGhostThread()
		{
			// Guards against a batch that ended up empty; reports failure to both the event and
			// the stored callback.
			if (ghostData == null || ghostData.Count == 0)
			{
				MatchmakingEvent(MatchmakingStatus.Failed);
				onGhostsLoaded(false);
				return;
			}

			DebugDraw.Log("Matchmaking is contacting challengers...", "GhostManager_Loading");

			MatchmakingEvent(MatchmakingStatus.Downloading);


			if (ghostThread != null)
			{
				ghostThread.Kill();
			}
			else ghostThread = new DownloadGhostThread();

			// Reset here so it now counts downloads, which OnGhostProgress and OnGhostComplete use
			// in their log text.
			processedGhosts = 0;
			ghostThread.Add(ghostData);
			ghostThread.OnItemProgress = OnGhostProgress;
			ghostThread.OnItemComplete = OnGhostComplete;
			ghostThread.OnThreadComplete = OnAllGhostsComplete;
			ghostThread.Start();
		}

		private void OnGhostProgress(string id, long bytes, long totalBytes)
		{
			// The raw ratio goes to GhostManager unclamped; only the logged percentage is clamped.
			// For example, 512 of 2048 bytes gives 0.25 and logs 25%.
			float progress = (float)bytes / (float)totalBytes;
			GhostManager.GhostLoadingEvent(id, progress);
			int percentage = Mathf.RoundToInt(Mathf.Clamp(progress * 100f, 0f, 100f));
			if(Defines.VerboseLogging)
			{
				DebugDraw.Log("Challenger " + processedGhosts + " (" + percentage + "%)", "GhostManager_" + id);
			}
		}

		private void OnGhostComplete(System.Object data, string id, int index)
		{
			if (Defines.VerboseLogging)
			{
				DebugDraw.Log("Matchmaking is processing " + (processedGhosts + 1) + "/" + ghostData.Count + " challengers...", "GhostManager_Loading");
				Debug.Log("GhostService.OnGhostComplete: " + id);
			}
			// Items at an index at or past the limit are counted but never spawned; with a limit
			// of 5, indexes 0 to 4 become ghosts.
			if (index >= Defines.maxNumberOfGhosts)
			{
				processedGhosts++;
				return;
			}

			GhostModel g;

			if (ghostData.TryGetValue(id, out g))
			{
				RecordingData rd = null;
				try
				{
					// A payload that is not RecordingData throws here; the exception is logged and
					// the ghost is skipped while the batch continues.
					rd = (RecordingData)data;
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
					if (Defines.VerboseLogging)
					{
						Debug.Log("Ghost with id: \"" + id + "\" is invalid");
						DebugDraw.Log ("Challenger " + g.playerDisplayName + " ERROR", 10f, "GhostManager_" + id);
					}
				}

				if (rd != null)
				{
					if (Defines.VerboseLogging)
					{
						DebugDraw.Log ("Challenger " + g.playerDisplayName + " Ready!", 10f, "GhostManager_" + id);
					}
					// The pooled ghost is placed at the origin, turned 90 degrees about Y, and
					// gets its recording and model before Reset.
					MIMGhost m = ObjectPool.Get<MIMGhost>("Ghost", Vector3.zero, Quaternion.Euler(new Vector3(0, 90, 0)));
					if (m != null)
					{
						m.Recording = rd;
						m.GhostModel = g;
						m.ApplyCustomization(g.customization);
						m.Reset();

						GhostManager.AddGhost(id, m);
						GhostManager.GhostLoadedEvent(m);
					}
				}
			}
			// Counted whether or not a ghost was spawned, so progress text stays in step with the
			// items processed.
			processedGhosts++;
		}

		private void OnAllGhostsComplete()
		{
			// The thread is killed once it reports completion, but the instance is kept for reuse
			// by the next StartGhostThread.
			ghostThread.Kill();

			
			if (Defines.VerboseLogging)
			{
				DebugDraw.Log("Matchmaking finished processing " + ghostData.Count + " challengers...",  5f, "GhostManager_Loading");
			}
		
			MatchmakingEvent(MatchmakingStatus.Completed);


			if (onGhostsLoaded != null)
			{
				// Reports true even if some ghosts failed to download or parse; only
				// matchmaking-level failures report false.
				onGhostsLoaded(true);
			}
		}

		public enum MatchmakingStatus
		{
			Started,
			GettingURLs,
			Downloading,
			Completed,
			Failed
		}

		public void SubmitGhost(GhostModel model, RecordingData recording)
		{
			Debug.Log("GhostService.SaveGhost()");

			// The file name is also the key that OnUploadComplete uses to find this model again.
			string fileName = Services.UserService.User.id + "_" + model.levelId + ".ghost";
			uploadData[fileName] = model;
			

			// Writes the compressed recording to a temp file and uploads the returned bytes.
			byte[] data = IOManager.WriteCompressedTemp(recording, Defines.RecordingFolder + "/" + fileName, true);

			if (Defines.verifyCompressedGhosts)
			{
				ValidateCompressedGhost(data);
			}

			UploadGhost(data, fileName);
		}

		/// <summary>
		/// Decompresses with zlib and deserializes the bytes back into RecordingData; any failure
		/// is only logged, and the upload goes ahead anyway.
		/// </summary>
		private void ValidateCompressedGhost(byte[] data)
		{
			Debug.Log("Validating compressed ghost");

			BinaryFormatter formatter = new BinaryFormatter();

			using (MemoryStream ms = new MemoryStream(data))
			{
				ms.Seek(0, SeekOrigin.Begin);
				using (ZlibStream inStream = new ZlibStream(ms, Ionic.Zlib.CompressionMode.Decompress))
				{
					try
					{
						RecordingData recording = (RecordingData)formatter.Deserialize(inStream);
						Debug.Log("Ghost is valid!");
					}
					catch (System.Exception e)
					{
						Debug.LogException(e);
					}
				}

				ms.Flush();
			}
		}

		private void OnUploadComplete(UploadCompleteMessage message)
		{
			Debug.Log("GhostService.OnUploadComplete");

			// origFileName must equal the key stored by SubmitGhost; messages for unknown files
			// are ignored.
			GSData uploadData = message.BaseData.GetGSData("uploadData");
			string filename = uploadData.GetString("origFileName");

			GhostModel g;

			if (GhostService.uploadData.TryGetValue(filename, out g))
			{
				g.binSize = uploadData.GetInt("fileSize").Value;
				g.uploadId = message.BaseData.GetString("uploadId");
				SubmitMetaData(g);
				// The entry is removed after the metadata request is sent, so a repeated message
				// for the same file does nothing.
				GhostService.uploadData.Remove(filename);
			}
		}

		/// <summary>
		/// Which fields are sent depends on the current mode; a mode other than Career, League or
		/// Events sends only LEVEL_VERSION and GAME_MODE 0.
		/// </summary>
		public void SubmitMetaData(GhostModel model)
		{
			Debug.Log("GhostService.SubmitMetaData");

			Dictionary<string, object> parameters = new Dictionary<string, object>();

			int propGameMode = 0;

			if (GameManager.CurrentGameMode == GameManager.GameModes.Career)
			{
				bool saveAsBoss = false;

				parameters.Add("UPLOAD_ID", model.uploadId);
				parameters.Add("ARENA_SHORT_CODE", model.arenaId);
				parameters.Add("LEVEL_SHORT_CODE", model.levelId);
				parameters.Add("LEAGUE", model.tierId);
				parameters.Add("FINISH_POS", model.finishPos);
				parameters.Add("FINISH_TIME", model.finishTime);
				parameters.Add("SAVE_AS_BOSS", saveAsBoss);
		

				propGameMode = 0;
			}
			else if (GameManager.CurrentGameMode == GameManager.GameModes.League)
			{
				parameters.Add("UPLOAD_ID", model.uploadId);
				parameters.Add("LEVEL_SHORT_CODE", model.levelId);
				parameters.Add("FINISH_POS", model.finishPos);
				parameters.Add("FINISH_TIME", model.finishTime);
	

				propGameMode = 1;
			}
			else if (GameManager.CurrentGameMode == GameManager.GameModes.Events)
			{
				parameters.Add("UPLOAD_ID", model.uploadId);
				parameters.Add("LEVEL_SHORT_CODE", model.levelId);
				parameters.Add("FINISH_POS", model.finishPos);
				parameters.Add("FINISH_TIME", model.finishTime);
				parameters.Add("EVENT_ID", Services.EventsService.CurrentEventId);
				propGameMode = 2;
			}

			parameters.Add("LEVEL_VERSION", "0");
			parameters.Add("GAME_MODE", propGameMode);


			// The reply is only used in League mode, to store the server's id for the player's
			// ghost.
			ServiceHelper.SendEventData("GHOST_SAVE", parameters, (bool success, LogEventResponse response) => {
				if (success && GameManager.CurrentGameMode == GameManager.GameModes.League && response.ScriptData.ContainsKey("ghostId"))
				{
					Services.TournamentService.CurrentPlayerGhostId = response.ScriptData.GetString("ghostId");
				}
			});
		}

		/// <summary>
		/// Asks for an upload URL, then posts the bytes as a multipart form; a failed URL request
		/// is dropped with no callback or retry.
		/// </summary>
		private void UploadGhost(byte[] data, string filename)
		{
			ServiceHelper.SendUploadURLRequest("GHOST_UPLOAD", delegate (bool success, GetUploadUrlResponse response)
			{
				if (success)
				{
					if(Defines.VerboseLogging)
					{
						Debug.Log("GhostService.UploadGhost got response: " + response.JSONString);
					}
						
					
					WWWForm postForm = new WWWForm();

					postForm.AddField("assetType", "ghost");
					postForm.AddBinaryData("file", data, Defines.RecordingFolder + "/" + filename, "application/octet-stream");

					WWW w = new WWW(response.Url, postForm);
					GameManager.UploadFileHack(w);
				}
			});
		}
	}
}
