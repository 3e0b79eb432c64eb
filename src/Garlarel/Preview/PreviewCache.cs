/*
 * Keeps preview textures per single GameObject and per set of GameObjects, exposed through the
 * static Instance. Both dictionaries share one CacheSizeLimit, and inserting into a full one first
 * removes one entry from it, if it holds any.
 */
using System.Linq;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

namespace Garlarel.Preview
{
	public class PreviewCache : MonoBehaviour
	{
		/// <summary>
		/// The limit counts both dictionaries together: with a limit of 10 and 4 multi-object
		/// entries, the single-object dictionary evicts at 6.
		/// </summary>
		[Range(0,32767)]
		public int CacheSizeLimit;
		
		public static PreviewCache Instance;
		
		Dictionary<GameObject,Texture2D> _cache;
		Dictionary<string,Texture2D> _multiobjectCache;
		
		void Awake()
		{
			Instance = this;
			
			_cache = new Dictionary<GameObject,Texture2D>();
			_multiobjectCache = new Dictionary<string,Texture2D>();
		}
		
		public void PutPreview(GameObject gameObject, Texture2D texture)
		{
			if (_cache.Count > 0 && _cache.Count >= CacheSizeLimit - _multiobjectCache.Count)
			{
				// Removes whichever key the dictionary enumerates first.
				_cache.Remove(_cache.Keys.First());
			}
			_cache[gameObject] = texture;
		}

		public bool TryGetPreview(GameObject gameObject, out Texture2D texture)
		{
			return _cache.TryGetValue(gameObject, out texture);
		}
		
		public void PutPreview(GameObject[] gameObjects, Texture2D texture)
		{
			if (_multiobjectCache.Count > 0 && _multiobjectCache.Count >= CacheSizeLimit - _cache.Count)
			{
				_multiobjectCache.Remove(_multiobjectCache.Keys.First());
			}
			var id = GetObjectsId(gameObjects);
			_multiobjectCache[id] = texture;
		}
		
		public bool TryGetPreview(GameObject[] gameObjects, out Texture2D texture)
		{
			var id = GetObjectsId(gameObjects);
			return _multiobjectCache.TryGetValue(id, out texture);
		}
		
		/// <summary>
		/// The id joins instance IDs in array order, so the same objects in another order get a
		/// different cache entry.
		/// </summary>
		string GetObjectsId(GameObject[] gameObjects)
		{
			var sb = new StringBuilder();
			foreach (var gameObj in gameObjects)
			{
				sb.Append('_');
				sb.Append(gameObj.GetInstanceID());
			}
			return sb.ToString();
		}
	}
}
