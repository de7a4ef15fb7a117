/*
 * Fetches images over HTTP with UnityWebRequest and turns them into Texture2D or Sprite objects,
 * optionally caching them under Application.persistentDataPath. Two PlayerPrefs key spaces back
 * the cache: the Base64 of the file name holds the IV followed by the ciphertext saved by
 * LoadTextureOnCache, and the plain file name holds the content hash saved by PreLoadTexture.
 * Downloads are polled once per frame with Observable.EveryUpdate until done. Each URL in flight
 * sits in loadingList until its sequence completes, which is what IsLoading reports. Results and
 * errors arrive only through the optional callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.IO;
using UniRx;

using System;


namespace VELBEVEX
{
    public class TextureLoader : SingletonClass<TextureLoader>
    {
        private const int BlockByteSize = 16;
        /// <summary>
        /// Shared by all loaders. A URL fetched twice at once appears twice, and each completion
        /// removes one occurrence.
        /// </summary>
        private static List<string> loadingList = new List<string>();

        public static bool IsLoading
        {
            get { return loadingList.Count > 0; }
        }

        /// <summary>
        /// キャッシュ済みなら復元、未キャッシュならダウンロードして保存
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileName"></param>
        /// <param name="hash"></param>
        /// <param name="completeEvent"></param>
        /// <param name="errorEvent"></param>
        public static void LoadTextureOnCache(string filePath, string fileName, string hash = null, Action<Texture2D> completeEvent = null, Action<string> errorEvent = null)
        {
            var localPath = string.Format("{0}/{1}", Application.persistentDataPath, fileName);
            // The Base64 of the UTF-8 file name is the PlayerPrefs key for the stored
            // IV-plus-ciphertext bundle; the same key is rebuilt below as encryptIvKey for reading
            // and writing.
            var currentKeyString = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(fileName));
            // Without a hash, a stored bundle is the only thing marking the entry as cached.
            var keyString = PlayerPrefs.GetString(currentKeyString, string.Empty);

            //本当はIVを復号して、Ciphertextるのが面倒なので、IVもくっつけて保存してる

            var needDownload = string.IsNullOrEmpty(keyString);
            //勝手にハッシュを生成させないように受動的に対応する
            var currentHash = string.Empty;
            // A hash replaces the bundle check entirely: the entry counts as cached only if the
            // hash stored under the plain file name matches. This method never writes that key, so
            // only PreLoadTexture can make a hashed call hit the cache.
            if (hash != null)
            {
                currentHash = PlayerPrefs.GetString(fileName, string.Empty);

                //ハッシュが取得できないか、不一致ならキャッシュしているものは古い
                needDownload = string.IsNullOrEmpty(currentHash) || currentHash != hash;
            }

            //キャッシュされていれば通信しない
            //但し、サーバー側にハッシュが無くて強制キャッシュクリアしてぇという時は通信する
            if (needDownload == false && File.Exists(localPath))
            {
                // Anything thrown inside goes to errorEvent as the exception's message. That
                // includes failures in reading, Base64 decoding, decryption and image loading, and
                // in the completeEvent callback itself.
                try
                {
                    using (FileStream stream = new FileStream(localPath, FileMode.Open, FileAccess.Read))
                    using (BinaryReader reader = new BinaryReader(stream))
                    {
                        //復号して読み込み

                        //とりあえずIV込みの暗号文
                        //復号鍵で復号
                        //暗号文の上位16バイトは暗号生成時のIVで残りは暗号文

                        var encryptIvKey = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(fileName));
                        // The decrypted bytes come from this PlayerPrefs string; the file opened
                        // above is read directly only when no such string was stored.
                        var encryptString = PlayerPrefs.GetString(encryptIvKey, null);
                        // Reached only with a hash and no stored bundle, which is the state
                        // PreLoadTexture leaves; the file holds plain image bytes then.
                        if (string.IsNullOrEmpty(encryptString))
                        {
                            var plainTexture = GetTexture(reader.ReadBytes((int)stream.Length));
                            if (completeEvent != null)
                            {
                                completeEvent(plainTexture);
                            }
                            return;
                        }
                        var encrypt = Convert.FromBase64String(encryptString);
                        var currentIV = new byte[BlockByteSize];
                        // The bundle is IV first, then ciphertext; for example, a 1040-byte bundle
                        // splits into a 16-byte IV and 1024 bytes of ciphertext. A bundle under 16
                        // bytes makes this length negative, so the allocation throws into the
                        // catch below.
                        var currentCiphertext = new byte[encrypt.Length - BlockByteSize];

                        //暗号文にくっついているIVに分割する
                        Array.Copy(encrypt, currentIV, BlockByteSize);
                        Array.Copy(encrypt, BlockByteSize, currentCiphertext, 0, currentCiphertext.Length);

                        //復号
                        var decrypt = Encrypter.Decrypt(currentCiphertext, BasicConfig.Instance.EncryptHashKey.Substring(0, BlockByteSize), currentIV);
                        reader.Close();

                        var successTexture = GetTexture(decrypt);
                        if (completeEvent != null)
                        {
                            completeEvent(successTexture);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (errorEvent != null)
                    {
                        errorEvent(ex.Message);
                    }
                }
            }
            else
            {
                // Handles a cache miss, a stale hash, or a bundle whose file is gone by
                // downloading and re-caching.
                UnityWebRequest req = UnityWebRequestTexture.GetTexture(filePath);
                req.SendWebRequest();
                loadingList.Add(filePath);

                // Takes the first frame in which the request is done, so the callbacks run in a
                // later frame on Unity's update loop. Errors from this sequence are ignored, and
                // its completion removes the URL so IsLoading can become false.
                Observable.EveryUpdate()
                    .First(_ => req.isDone)
                    .Subscribe(_ =>
                            {
                                // Network and HTTP errors both skip the save path.
                                if (!req.isNetworkError && !req.isHttpError)
                                {
                                    //セーブ
                                    var directory = Path.GetDirectoryName(localPath);
                                    Directory.CreateDirectory(directory); //ディレクトリ無いとFileStreamエラー
                                    if (File.Exists(localPath))
                                    {
                                        File.Delete(localPath);
                                    }

                                    using (var file = File.Create(localPath))
                                    using (var writer = new BinaryWriter(file))
                                    {
                                        //暗号化してセーブ
                                        var iv = Encrypter.GetIV();
                                        var encrypt = Encrypter.Encrypt(req.downloadHandler.data, BasicConfig.Instance.EncryptHashKey.Substring(0, BlockByteSize), iv);
                                        // The file receives the ciphertext alone, without the IV.
                                        // The cache-hit path decrypts the PlayerPrefs bundle
                                        // instead, and needs the file only for its File.Exists
                                        // check.
                                        writer.Write(encrypt);

                                        var encryptIvKey = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(fileName));
                                        // Prepending the IV gives exactly the layout that the
                                        // cache-hit path splits apart.
                                        var bundle = iv.Concat(encrypt).ToArray();
                                        var bundleString = Convert.ToBase64String(bundle);
                                        //本当はIVを復号して、Ciphertextるのが面倒なので、IVもくっつけて保存してる
                                        PlayerPrefs.SetString(encryptIvKey, bundleString);

                                        // No hash is stored here, so a later call that passes a
                                        // hash still downloads until PreLoadTexture records one.
                                        PlayerPrefs.Save();
                                    }


                                    // Decodes the image through Unity's texture download handler
                                    // rather than through GetTexture.
                                    var texture = DownloadHandlerTexture.GetContent(req);
                                    if (completeEvent != null)
                                    {
                                        completeEvent(texture);
                                    }
                                }
                                else if (errorEvent != null)
                                {
                                    errorEvent(req.error);
                                }
                            },
                            ex => { },
                            () => { loadingList.Remove(filePath); });
            }
        }

        /// <summary>
        /// キャッシュ済みなら復元、未キャッシュならダウンロードして保存
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileName"></param>
        /// <param name="hash"></param>
        /// <param name="completeEvent"></param>
        /// <param name="errorEvent"></param>
        public static void LoadSpriteOnCache(string filePath, string fileName, string hash = null, Action<Sprite> completeEvent = null, Action<string> errorEvent = null)
        {
            // Wraps the texture in a Sprite that covers the whole texture with a centered pivot;
            // errors pass through unchanged.
            LoadTextureOnCache(filePath, fileName, hash, (tex) =>
            {
                if (completeEvent != null)
                {
                    completeEvent(Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)));
                }
            }, errorEvent);
        }

        /// <summary>
        /// Always downloads, with no caching, and the raw response bytes go through GetTexture.
        /// </summary>
        public static void LoadTexture(string filePath, Action<Texture2D> completeEvent = null, Action<string> errorEvent = null)
        {
            UnityWebRequest req = UnityWebRequestTexture.GetTexture(filePath);
            req.SendWebRequest();
            loadingList.Add(filePath);

            Observable.EveryUpdate()
                .First(_ => req.isDone)
                .Subscribe(_ =>
                        {
                            if (!req.isNetworkError && !req.isHttpError)
                            {
                                var texture = GetTexture(req.downloadHandler.data);
                                if (completeEvent != null)
                                {
                                    completeEvent(texture);
                                }
                            }
                            else if (errorEvent != null)
                            {
                                errorEvent(req.error);
                            }
                        },
                        () => { loadingList.Remove(filePath); });
        }

        /// <summary>
        /// ダウンロードしてSpriteを生成
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="completeEvent"></param>
        /// <param name="errorEvent"></param>
        public static void LoadSprite(string filePath, Action<Sprite> completeEvent = null, Action<string> errorEvent = null)
        {
            // Applies the same Sprite wrapping as LoadSpriteOnCache, over an uncached download.
            LoadTexture(filePath, (tex) =>
            {
                if (completeEvent != null)
                {
                    completeEvent(Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)));
                }
            }, errorEvent);
        }

        /// <summary>
        /// Downloads only to fill the cache, comparing the hash with the one stored under the plain
        /// file name. On a match with the file present it returns without calling completeEvent.
        /// </summary>
        public static void PreLoadTexture(string filePath, string fileName, string hash, Action completeEvent = null, Action<string> errorEvent = null)
        {
            var localPath = string.Format("{0}/{1}", Application.persistentDataPath, fileName);
            var currentHash = PlayerPrefs.GetString(fileName, string.Empty);
            var needDownload = string.IsNullOrEmpty(currentHash) || currentHash != hash;

            //キャッシュされていれば通信しない
            if (needDownload == false && File.Exists(localPath))
            {
                return;
            }

            UnityWebRequest req = UnityWebRequestTexture.GetTexture(filePath);
            req.SendWebRequest();
            loadingList.Add(filePath);

            Observable.EveryUpdate()
                .First(_ => req.isDone)
                .Subscribe(_ =>
                        {
                            if (!req.isNetworkError && !req.isHttpError)
                            {
                                //セーブ
                                var directory = Path.GetDirectoryName(localPath);
                                Directory.CreateDirectory(directory); //ディレクトリ無いとFileStreamエラー
                                if (File.Exists(localPath))
                                {
                                    File.Delete(localPath);
                                }

                                using (var file = File.Create(localPath))
                                using (var writer = new BinaryWriter(file))
                                {
                                    // The bytes are saved unencrypted with no bundle, which sends
                                    // a later LoadTextureOnCache with the same hash down its
                                    // plain-file branch.
                                    writer.Write(req.downloadHandler.data);

                                    // Recording the hash after the bytes are written is what lets
                                    // later hashed loads treat this file as current.
                                    PlayerPrefs.SetString(fileName, hash);
                                    PlayerPrefs.Save();
                                }

                                if (completeEvent != null)
                                {
                                    completeEvent();
                                }
                            }
                            else if (errorEvent != null)
                            {
                                errorEvent(req.error);
                            }
                        },
                        () => { loadingList.Remove(filePath); });
        }

        private static Texture2D GetTexture(byte[] bytes )
        {
            var width = 0;
            var iw = BlockByteSize;
            width = 0;
            for (var n = 0; n < 4; n++)
            {
                width = width * 256 + bytes[iw++];
            }

            var height = 0;
            for (var n = 0; n < 4; n++)
            {
                height = height * 256 + bytes[iw++];
            }

            Texture2D texture = new Texture2D(1, 1);
            // LoadImage decodes PNG or JPEG bytes and resizes the 1x1 placeholder to the image's
            // own dimensions.
            texture.LoadImage(bytes);

            return texture;
        }
    }
}
