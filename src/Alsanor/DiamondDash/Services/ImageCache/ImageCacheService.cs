/*
 * Keeps a sprite per id in memory and saves each added image's bytes to an id-named .img file.
 * Initialize reloads those files from an earlier run, and AddImageData replaces the sprite, writes
 * the file and then announces the id on CacheUpdatedForIdSignal.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Signals;

namespace Alsanor.DiamondDash.Services.ImageCache
{
    /// <summary>
    /// Keeps images as sprites by id, and their bytes in a folder under the persistent data path so
    /// that they are there again at the next start.
    /// </summary>
    public class ImageCacheService : IImageCacheService
    {
        /// <summary>
        /// Sprites by id, filled from disk by Initialize and overwritten by AddImageData.
        /// </summary>
        private readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
        private readonly Signal<string> _cacheUpdatedForIdSignal = new Signal<string>();

        public Signal<string> CacheUpdatedForIdSignal
        {
            get { return _cacheUpdatedForIdSignal; }
        }

        /// <summary>
        /// The folder is only created when the first image is written, so until then Initialize
        /// finds no folder and loads nothing.
        /// </summary>
        private static string Folder
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, "ImageCache"); }
        }

        public void Initialize()
        {
            if (!Directory.Exists(Folder))
            {
                return;
            }
            // The file name is the id plus .img, so id "abc" is saved as abc.img and read back as
            // "abc".
            foreach (string file in Directory.GetFiles(Folder, "*.img"))
            {
                string id = Path.GetFileNameWithoutExtension(file);
                // An id already in memory keeps its sprite, so data added before Initialize is not
                // replaced by the older file.
                if (!_sprites.ContainsKey(id))
                {
                    _sprites[id] = CreateSprite(id, File.ReadAllBytes(file));
                }
            }
        }

        /// <summary>
        /// A null id gives false here, and null in GetSprite, instead of reaching the dictionary,
        /// which takes no null keys.
        /// </summary>
        public bool HasSprite(string id)
        {
            return id != null && _sprites.ContainsKey(id);
        }

        public Sprite GetSprite(string id)
        {
            Sprite sprite;
            return id != null && _sprites.TryGetValue(id, out sprite) ? sprite : null;
        }

        public void AddImageData(string id, byte[] data)
        {
            // The sprite is replaced before the signal goes out, so a listener calling GetSprite
            // on it gets the new image.
            _sprites[id] = CreateSprite(id, data);
            Directory.CreateDirectory(Folder);
            // Null data is saved as an empty file.
            File.WriteAllBytes(Path.Combine(Folder, id + ".img"), data ?? new byte[0]);
            _cacheUpdatedForIdSignal.Dispatch(id);
        }

        private static Sprite CreateSprite(string id, byte[] data)
        {
            // The 2x2 size is only a start, because LoadImage resizes the texture. A 128x64 image
            // then gives Rect(0,0,128,64), pivoted at its centre.
            var texture = new Texture2D(2, 2);
            texture.LoadImage(data);
            texture.name = id;
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
}
