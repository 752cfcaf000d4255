using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Signals;

namespace Alsanor.DiamondDash.Services.ImageCache
{
    /// <summary>
    /// Keeps downloaded images (profile pictures and the like) as sprites by id, and their bytes in a
    /// folder under the cache path, so they survive a restart.
    /// </summary>
    public class ImageCacheService : IImageCacheService
    {
        private readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
        private readonly Signal<string> _cacheUpdatedForIdSignal = new Signal<string>();
        private string _folder;

        public Signal<string> CacheUpdatedForIdSignal
        {
            get { return _cacheUpdatedForIdSignal; }
        }

        public void Initialize()
        {
            _folder = Path.Combine(UnityEngine.Application.temporaryCachePath, "ImageCache");
            Directory.CreateDirectory(_folder);
            foreach (string file in Directory.GetFiles(_folder))
            {
                _sprites[Path.GetFileName(file)] = CreateSprite(File.ReadAllBytes(file));
            }
        }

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
            Sprite sprite = CreateSprite(data);
            if (sprite == null)
            {
                return;
            }
            _sprites[id] = sprite;
            if (_folder != null)
            {
                File.WriteAllBytes(Path.Combine(_folder, id), data);
            }
            _cacheUpdatedForIdSignal.Dispatch(id);
        }

        private static Sprite CreateSprite(byte[] data)
        {
            var texture = new Texture2D(2, 2);
            if (!texture.LoadImage(data))
            {
                return null;
            }
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
}
