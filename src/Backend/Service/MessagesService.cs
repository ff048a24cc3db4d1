using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GameSparks.Core;
using Backend.Model;
using UnityEngine;

namespace Backend.Service
{
    /// <summary>
    /// The player's inbox: the "inbox" and "messages" lists sent with LOAD_PLAYER, MSG_MESSAGE and
    /// MESSAGE_CLAIM, and the message images, downloaded once and kept in the downloads folder.
    /// </summary>
    public class MessagesService
    {
        public List<MessageModel> messages = new List<MessageModel>();

        /// <summary>
        /// Set at load when there are unread messages; the UI opens the messages view once and clears it.
        /// </summary>
        public bool showAtStartUp;

        public int UnreadMessageCount
        {
            get { return messages.FindAll(m => !m.claimed && m.type == "messages").Count; }
        }

        public int UnreadInboxCount
        {
            get { return messages.FindAll(m => !m.claimed && m.type == "inbox").Count; }
        }

        public bool haveUnreadMessages
        {
            get { return UnreadMessageCount > 0; }
        }

        public bool haveUnreadInboxMessages
        {
            get { return UnreadInboxCount > 0; }
        }

        /// <summary>
        /// Replaces the list. With loadImages the images of the messages are fetched in the background.
        /// </summary>
        public void SetData(List<GSData> data, bool loadImages = true)
        {
            messages = new List<MessageModel>();
            if (data == null)
            {
                return;
            }

            for (int i = 0; i < data.Count; i++)
            {
                messages.Add(new MessageModel(data[i]));
            }

            if (loadImages)
            {
                foreach (MessageModel message in messages)
                {
                    foreach (MixedContentModel content in message.message)
                    {
                        if (content.type == MixedContentModel.MixedContentType.Image && !HaveMessageImage(content.value))
                        {
                            LoadMessageImages(content.value, null);
                        }
                    }
                }
            }
        }

        private static string ImagePath(string shortCode)
        {
            return Defines.DownloadsFolder + "/" + shortCode;
        }

        public bool HaveMessageImage(string shortCode)
        {
            return File.Exists(ImagePath(shortCode));
        }

        /// <summary>
        /// Downloads the image of that short code into the downloads folder; onDone runs on the main thread
        /// once the download ends, whether it worked or not.
        /// </summary>
        public void LoadMessageImages(string shortCode, Action onDone)
        {
            Directory.CreateDirectory(Defines.DownloadsFolder);
            bool finished = false;
            ServiceHelper.DownloadFile(shortCode, ImagePath(shortCode), (sender, args) =>
            {
                if (args.Error != null)
                {
                    Debug.LogWarning("MessagesService :: Could not download image " + shortCode + ": " + args.Error.Message);
                }
                finished = true;
            });
            GameManager.Coroutine(WaitForDownload(() => finished, onDone));
        }

        private IEnumerator WaitForDownload(Func<bool> finished, Action onDone)
        {
            yield return new WaitUntil(finished);
            if (onDone != null)
            {
                onDone();
            }
        }

        /// <summary>
        /// The downloaded image as a sprite, or null while it is not on the device.
        /// </summary>
        public Sprite GetMessageImage(string shortCode)
        {
            if (!HaveMessageImage(shortCode))
            {
                return null;
            }

            var texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(ImagePath(shortCode)));
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
}
